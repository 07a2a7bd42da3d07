/*
 * Builds and sends HTTP requests from a URL, an optional method, headers, body and content type.
 * The stored user name, password, proxy server and port are applied each time a request is built.
 * GetWebResponse builds a request through the seven-argument CreateWebRequest, writes the body
 * with BuildReqStream, then reads the whole response as code page 1252 text and closes it.
 */
namespace DrataNia
{
    using System;
    using System.Net;
    using System.IO;
    using System.Text;
    using System.Collections.Specialized;
    using System.Threading;

    /// <summary>
    /// Symmary description for HttpBase.
    /// </summary>
    public class HttpBase
    {
        protected string UserName;
        protected string UserPwd;
        protected string ProxyServer;
        protected int ProxyPort;

        /// <summary>Initializes a new instance of the HttpBase class.</summary>
        public HttpBase(string HttpUserName, string HttpUserPwd, string HttpProxyServer, int HttpProxyPort)
        {
            UserName = HttpUserName;
            UserPwd = HttpUserPwd;
            ProxyServer = HttpProxyServer;
            ProxyPort = HttpProxyPort;
        }

        /// <summary>
        /// Passes no method and no content, so the request is always a GET.
        /// </summary>
        public virtual HttpWebRequest CreateWebRequest(string request, bool NwCred, bool AllowAutoRedirect)
        {
            return CreateWebRequest(request, null, null, null, null, NwCred, AllowAutoRedirect);
        }

        /// <summary>
        /// Auto-redirect is always off in this overload.
        /// </summary>
        public virtual HttpWebRequest CreateWebRequest(string request, string method, NameValueCollection collHeader, string content, string contentType, bool NwCred)
        {
            return CreateWebRequest(request, method, collHeader, content, contentType, NwCred, false);
        }

        public virtual HttpWebRequest CreateWebRequest(string request, string method, NameValueCollection collHeader, string content, string contentType, bool NwCred, bool AllowAutoRedirect)
        {
            HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(request);
            // KeepAlive false closes the connection after each request instead of reusing it.
            webrequest.KeepAlive = false;
            webrequest.AllowAutoRedirect = AllowAutoRedirect;

            // Let default be GET unless we know this is a setting
            if (null == method)
                webrequest.Method = (null == content) ? "GET" : "POST";
            else
                webrequest.Method = method;

            // A null header collection gives a count of zero, so no custom headers are added.
            int count = (collHeader == null) ? 0 : collHeader.Count;
            string key;
            string val;
            string type;
            for (int i = 0; i < count; i ++)
            {
                key = collHeader.Keys[i];
                val = collHeader[i];
                webrequest.Headers.Add(key, val);
            }

            // Sends the UI culture name, for example "en-US", as the Accept-Language value.
            webrequest.Headers.Add("Accept-Language:" + Thread.CurrentThread.CurrentUICulture.Name);

            {
                // An explicit contentType wins; otherwise GET gets "text/html" and any other
                // method gets "application/x-www-form-urlencoded".
                type = ("GET" == webrequest.Method) ? "text/html" : "application/x-www-form-urlencoded";
                webrequest.ContentType = (null == contentType) ? type : contentType;
            }

            // A proxy is set only for a non-null, non-empty server name.
            if ((null != ProxyServer)&&(ProxyServer.Length > 0))
                webrequest.Proxy = new WebProxy(ProxyServer, ProxyPort);

            if (NwCred)
            {
                CredentialCache wrCache = new CredentialCache();
                // The credential is tied to this exact URI and the Basic scheme only; new Uri
                // throws if request is not an absolute URI.
                wrCache.Add(new Uri(request), "Basic", new NetworkCredential(UserName, this.UserPwd));
                webrequest.Credentials = wrCache;
            }

            // The caller's header collection is emptied after its entries are copied, so it cannot
            // be reused for the next request as is.
            if (collHeader != null)
                collHeader.Clear();

            return webrequest;
        }

        public virtual string GetWebResponse(string request, string method,
            NameValueCollection collHeader, string content, string contentType, bool NwCred) 
        {
            HttpWebRequest webrequest = CreateWebRequest(request, method, collHeader, content, contentType, NwCred);

            // The body has to be written before GetResponse, which sends the request.
            BuildReqStream(ref webrequest, content);

            // For a non-success status code GetResponse throws WebException, so nothing below
            // runs.
            HttpWebResponse webResponse = (HttpWebResponse) webrequest.GetResponse();

            // The response is always decoded as code page 1252, whatever charset the server
            // declares.
            Encoding responseEncoding = Encoding.GetEncoding(1252);
            StreamReader sr = new StreamReader(webResponse.GetResponseStream(), responseEncoding);
            string data;
            try
            {
                data = sr.ReadToEnd();
            }
            finally
            {
                sr.Close();
                webResponse.Close();
            }

            return data;
        }



        private void BuildReqStream(ref HttpWebRequest webrequest, string content)
        {
            // With no content, no body is written and ContentLength stays unset.
            if (String.IsNullOrEmpty(content))
            {
                return;
            }

            // ASCII encoding turns each character outside 0–127 into '?', so ContentLength counts
            // one byte per character.
            byte[] bytes = Encoding.ASCII.GetBytes(content);
            webrequest.ContentLength = bytes.Length;
            Stream requestStream = webrequest.GetRequestStream();
            requestStream.Write(bytes, 0, bytes.Length);
            requestStream.Close();
        }

        /// <summary>
        /// These setters change the fields read by the next CreateWebRequest call.
        /// </summary>
        public string HTTP_USER_NAME
        {
            get { return this.UserName; }
            set { this.UserName = value; }
        }

        public string HTTP_USER_PASSWORD
        {
            get { return this.UserPwd; }
            set { this.UserPwd = value; }
        }

        public string PROXY_SERVER
        {
            get { return this.ProxyServer; }
            set { this.ProxyServer = value; }
        }

        public int PROXY_PORT
        {
            get { return this.ProxyPort; }
            set { this.ProxyPort = value; }
        }
    }
}
