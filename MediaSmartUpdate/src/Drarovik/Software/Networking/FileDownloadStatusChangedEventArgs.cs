 using System;

namespace Drarovik.Software.Networking
{
    /// <summary>
    /// Contains information about a file download status change.
    /// </summary>
    public class FileDownloadStatusChangedEventArgs : EventArgs
    {
        private string message;

        /// <summary>
        /// The message is stored as given, which may include null. It cannot change after
        /// construction.
        /// </summary>
        internal FileDownloadStatusChangedEventArgs(string message)
        {
            this.message = message;
        }

        /// <summary>
        /// Gets the file download status message.
        /// </summary>
        /// <value>The file download status message.</value>
        public string Message
        {
            get { return message; }
        }
    }
}
