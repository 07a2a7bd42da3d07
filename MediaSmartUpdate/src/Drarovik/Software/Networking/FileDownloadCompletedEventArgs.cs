using System;

namespace Drarovik.Software.Networking
{
    /// <summary>
    /// Contains information about a completed file download.
    /// </summary>
    public class FileDownloadCompletedEventArgs : EventArgs
    {
        private string filename = string.Empty;

        /// <summary>
        /// Only code in this assembly can create instances; the file name is set afterwards through
        /// the Filename setter.
        /// </summary>
        internal FileDownloadCompletedEventArgs()
        {
        }

        /// <summary>
        /// Gets the name of the downloaded file.
        /// </summary>
        /// <value>The name of the downloaded file.</value>
        public string Filename
        {
            get { return filename; }
            set { filename = value; }
        }
    }
}
