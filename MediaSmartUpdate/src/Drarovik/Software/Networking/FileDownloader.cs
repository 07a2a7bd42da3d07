/*
 * Download streams the response into the destination file on the calling thread, so the call
 * blocks and every event is raised on that thread. The file is opened for append when DownloadInfo
 * reports a start point above zero, otherwise created anew, and the byte count starts at that
 * point. Completion is reported only when the stream ends. A cancel raises a status event instead
 * and returns, leaving the partial file on disk.
 */
using System;
using System.IO;
using MediaSmartUpdate.Properties;

namespace Drarovik.Software.Networking
{
    /// <summary>
    /// Downloads one file into a folder through DownloadInfo, which resumes a partial file, and
    /// reports progress, status and completion through events. Setting Cancel stops the download.
    /// </summary>
    public class FileDownloader
    {
        private const int BufferSize = 8192;

        /// <summary>
        /// Volatile so another thread, such as a Cancel button handler, can set it while Download
        /// runs.
        /// </summary>
        private volatile bool cancel;

        public event EventHandler<FileDownloadProgressChangedEventArgs> DownloadProgressChanged;
        public event EventHandler<FileDownloadStatusChangedEventArgs> DownloadStatusChanged;
        public event EventHandler<FileDownloadCompletedEventArgs> DownloadCompleted;

        public FileDownloader()
        {
        }

        public bool Cancel
        {
            get { return cancel; }
            set { cancel = value; }
        }

        public void Download(string url, string destinationFolder)
        {
            using (DownloadInfo info = new DownloadInfo())
            {
                // DestFilename, StartPoint, DownloadStream and Length are read only after this
                // call.
                info.Initialize(new Uri(url), destinationFolder, this);
                string destination = Path.Combine(destinationFolder, info.DestFilename);
                // received begins at the resumed offset, so progress counts bytes of the whole
                // file, not just this session: resuming at 4,000 and then reading 8,192 reports
                // 12,192.
                long received = info.StartPoint;
                using (FileStream file = new FileStream(destination, received > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write))
                {
                    Stream stream = info.DownloadStream;
                    byte[] buffer = new byte[BufferSize];
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // Checked after a read but before writing it, so the chunk in hand is
                        // discarded and DownloadCompleted is not raised.
                        if (Cancel)
                        {
                            if (DownloadStatusChanged != null)
                                DownloadStatusChanged(this, new FileDownloadStatusChangedEventArgs(Resources.FileDownloaderCancelled));
                            return;
                        }
                        file.Write(buffer, 0, read);
                        received += read;
                        if (DownloadProgressChanged != null)
                            DownloadProgressChanged(this, new FileDownloadProgressChangedEventArgs(received, info.Length));
                    }
                }
                FileDownloadCompletedEventArgs completed = new FileDownloadCompletedEventArgs();
                completed.Filename = Path.GetFullPath(destination);
                if (DownloadCompleted != null)
                    DownloadCompleted(this, completed);
            }
        }
    }
}
