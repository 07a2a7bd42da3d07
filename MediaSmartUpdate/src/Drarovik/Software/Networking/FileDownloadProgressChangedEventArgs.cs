using System;

namespace Drarovik.Software.Networking
{
    /// <summary>
    /// Contains information about the progress of a file download.
    /// </summary>
    public class FileDownloadProgressChangedEventArgs : EventArgs
    {
        private long bytesReceived;
        private long totalBytesToReceive;
        private int progressPercentage;

        internal FileDownloadProgressChangedEventArgs(long bytesReceived, long totalBytesToReceive)
        {
            this.bytesReceived = bytesReceived;
            this.totalBytesToReceive = totalBytesToReceive;
            // The result is truncated toward zero. For example, 512 of 2048 gives 25, and 1023 of
            // 1024 gives 99. An unknown total of -1 yields a negative value.
            this.progressPercentage = (int)(((double)bytesReceived / (double)totalBytesToReceive) * 100);
        }

        /// <summary>
        /// Gets the number of bytes received.
        /// </summary>
        /// <value>The number of bytes received.</value>
        public long BytesReceived
        {
            get { return bytesReceived; }
        }

        /// <summary>
        /// Gets the total number of bytes that will be received.
        /// </summary>
        /// <value>The total number of bytes that will be received.</value>
        public long TotalBytesToReceive
        {
            get { return totalBytesToReceive; }
        }

        /// <summary>
        /// Gets the percentage of bytes that is received.
        /// </summary>
        /// <value>The percentage of bytes that is received.</value>
        public int ProgressPercentage
        {
            get { return progressPercentage; }
        }
    }
}
