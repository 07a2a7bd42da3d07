/*
 * Holds a single request URL, method, body and content type for one HTTP call, passing null user,
 * password and proxy to HttpBase. SendRequest always asks for Basic credentials and returns the
 * response text.
 */
namespace DrataNia
{
    using System;
    using System.Net;
    using System.Collections.Specialized;

    /// <summary>
    /// Symmary description for HttpRequestResponse.
    /// </summary>
    public class HttpRequestResponse : HttpBase
    {
        private string Request;
        private string Method;
        private string Content;
        private string ContentType;

        public HttpRequestResponse(string request):base(null,null,null,0)
        {
            Request = request;
        }

        public HttpRequestResponse(string request, string method):base(null,null,null,0)
        {
            Request = request;
            Method = method;
        }

        /// <summary>
        /// The argument order is content, type, request, unlike the other constructors.
        /// </summary>
        public HttpRequestResponse(string content, string type, string request)
            : base(null, null, null, 0)
        {
            Request = request;
            Content = content;
            ContentType = type;
        }

        public string SendRequest()
        {
            string retStr = "";
            try 
            {
                NameValueCollection col=new NameValueCollection();
                // A new collection is needed because CreateWebRequest clears the one it receives.
                retStr =  GetWebResponse(Request, Method, col,Content, ContentType, true);
            }
            catch (WebException ex)
            {
                retStr = ex.Message;
                throw ex;
            }
            catch (Exception ex) 
            {
                // Any exception other than WebException is replaced by a plain Exception with the
                // same message.
                throw new Exception(retStr = ex.Message);
            }
            return retStr;
        }
    }
}
