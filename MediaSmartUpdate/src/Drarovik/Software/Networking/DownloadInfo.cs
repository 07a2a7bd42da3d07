using System;
using System.Net;
using System.IO;
using System.Globalization;
using System.Threading;
using MediaSmartUpdate.Properties;

namespace Drarovik.Software.Networking
{
    /// <summary>
    /// Holds the response and stream for one download. Call Initialize before reading Response or
    /// DownloadStream. Closing releases both.
    /// </summary>
    sealed class DownloadInfo : IDisposable
    {
        ICredentials credentials;
        bool disposed;
        long length = 0;
        IWebProxy proxy;
        WebResponse response;
        long start = 0;
        Stream stream;
        string destFilename;

        public DownloadInfo()
        {
            proxy = WebRequest.DefaultWebProxy;
        }

        private void CheckDisposed()
        {
            if (Disposed) throw new ObjectDisposedException(GetType().FullName);
        }

        private void Dispose(bool disposing)
        {
            if (!disposed) {
                if (disposing) {
                    if (stream != null && stream != Stream.Null) stream.Close();
                    if (response != null) response.Close();
                }
            }
            disposed = true;
        }

        private WebRequest GetRequest(Uri url)
        {
            WebRequest request = WebRequest.Create(url);
            if (request is HttpWebRequest) {
                request.Credentials = Credentials;
                // Sent only on HTTP requests, so the server can return content for the user's UI
                // language.
                request.Headers.Add("Accept-Language:" + Thread.CurrentThread.CurrentUICulture.Name);
            }
            // The proxy is assigned only when it does not bypass this address; otherwise the
            // request keeps its own default.
            if (!Proxy.IsBypassed(url)) {
                request.Proxy = Proxy;
            }
            return request;
        }

        private static void ValidateResponse(WebResponse response, Uri url)
        {
            // Exact type checks, so subclasses of these response types are not validated.
            if (response.GetType() == typeof(HttpWebResponse)) {
                HttpWebResponse httpResponse = (response as HttpWebResponse);
                // An HTML or XML body means the server returned a page, not the update file.
                if ((httpResponse.ContentType.Contains("text/html") ||
                      httpResponse.ContentType.Contains("application/xml")) ||
                      httpResponse.StatusCode == HttpStatusCode.NotFound) {
                    throw new ArgumentException(String.Format(CultureInfo.CurrentUICulture, Resources.DownloadInfoInvalidResponseReceived, url));
                }
            } else if (response.GetType() == typeof(FtpWebResponse)) {
                FtpWebResponse ftpResponse = (response as FtpWebResponse);
                if (ftpResponse.StatusCode == FtpStatusCode.ConnectionClosed) {
                    throw new ArgumentException(String.Format(CultureInfo.CurrentUICulture, Resources.DownloadInfoConnectionClosed, url));
                }
            }
        }

        public ICredentials Credentials
        {
            get
            {
                CheckDisposed();
                return credentials;
            }
            set
            {
                CheckDisposed();
                credentials = value;
            }
        }

        public bool Disposed
        {
            get
            {
                lock (this) {
                    return disposed;
                }
            }
        }

        public Stream DownloadStream
        {
            get
            {
                CheckDisposed();
                // Nothing is left to read, either because the local file already holds every byte
                // or because the length is zero. Dispose never closes Stream.Null.
                if (start == length) {
                    return Stream.Null;
                }
                if (stream == null) {
                    stream = response.GetResponseStream();
                }
                return stream;
            }
        }

        public bool IsProgressKnown
        {
            get
            {
                CheckDisposed();
                // ContentLength is -1 when the server sends no length.
                return length > -1;
            }
        }

        public long Length
        {
            get
            {
                CheckDisposed();
                return length;
            }
        }

        public IWebProxy Proxy
        {
            get
            {
                CheckDisposed();
                return proxy;
            }
            set
            {
                CheckDisposed();
                proxy = value;
            }
        }

        public WebResponse Response
        {
            get
            {
                CheckDisposed();
                return response;
            }
        }

        public string DestFilename
        {
            get
            {
                CheckDisposed();
                return destFilename;
            }
        }

        public long StartPoint
        {
            get
            {
                CheckDisposed();
                return start;
            }
        }

        public void Close()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose()
        {
            Close();
        }

        public void Initialize(Uri url, string destintationFolder, FileDownloader downloader)
        {
            CheckDisposed();
            // get the content length
            WebRequest request = GetRequest(url);
            response = request.GetResponse();
            length = response.ContentLength;
            // Kept because the resume check must compare against the original address's length.
            long initialContentLength = length;           // save content length
            // Frees the connection for the requests below.
            response.Close();
            // get the destination filename based on the response url
            request = GetRequest(response.ResponseUri);
            // A second request to the final response address, so that a redirected download is
            // named after where it ended up.
            response = request.GetResponse();
            ValidateResponse(response, url);
            // remove any query part
            string responseUri = response.ResponseUri.ToString();
            // Strips the query so that "update.exe?v=2" gives "update.exe".
            if (responseUri.IndexOf('?') > 0) {

                responseUri = responseUri.Split('?')[0];
            }
            destFilename = Path.GetFileName(responseUri);
            // set the partial progress
            string destination = Path.Combine(destintationFolder, destFilename);
            // With no known total, a partial file can't be checked, so it is deleted and the
            // download starts over.
            if (!IsProgressKnown && File.Exists(destination)) {
                // if the total is unknown, and file exists, delete it
                File.Delete(destination);
            }
            if (IsProgressKnown && File.Exists(destination)) {
                // if the total is known, and file exists, try resumable download
                if (Response is HttpWebResponse) {
                    // Find out how much has been downloaded so far.
                    start = new FileInfo(destination).Length;
                    // Check that local file is smaller than remote; if it can't
                    // then this is a different file; delete it.
                    if (start > initialContentLength) {
                        File.Delete(destination);
                        start = 0;
                        // Returns with start at 0 and the full response still open, so the
                        // download restarts from the first byte.
                        return;
                    }
                    // If we get to this point then this is a file we're resuming.
                    if (start < initialContentLength) {
                        // Need to get rid of the original request.
                        response.Close();
                        request = GetRequest(url);
                        ((HttpWebRequest)request).AddRange(start);
                        response = request.GetResponse();
                        // This returns a 206 if it successfully resumed.
                        if (((HttpWebResponse)Response).StatusCode != HttpStatusCode.PartialContent) {
                            // A code != 206 indicates server doesn't support 
                            // resumable downloads, or we're trying an out-of-range
                            // resume, so delete the existing file and restart,
                            // StatusCode 416 indicates a resume out of range
                            File.Delete(destination);
                            // The response now carries the full content, so counting restarts at
                            // zero. When start equals the total, no new request is made and
                            // DownloadStream returns Stream.Null.
                            start = 0;
                        }
                    }
                } else {
                    // not an http response, resumable download not supported, so delete the file
                    File.Delete(destination);
                }
            }
        }
    }
}
