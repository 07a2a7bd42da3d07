using System;
using System.IO;
using System.Net.Sockets;

using System.Web;

namespace DrataNia
{
    public class URLs
    {
        /// <summary>
        /// Both end in "?" so callers can append the query, and they always target localhost.
        /// </summary>
        public const string SEND_TEST_EMAIL = "http://localhost/Webshare/servlet/Email?";
        public const string NOTIFY_WHS_USER = "http://localhost/Webshare/servlet/NotifyQuser?";

        string m_host = "localhost";

        public URLs()
            : this("localhost")
        {

        }

        public URLs(string host)
        {
            m_host = host;
        }

        public string HOST
        {
            get { return m_host; }
        }

        
        /// <summary>
        /// Reloads the Webshare section on every read and appends "/Webshare" to its DomainUrl
        /// value.
        /// </summary>
        public string WEBSHARE
        {
            get 
            {
                //  Get server url from CONFIG.
                IniFile iniFile = new IniFile();
                iniFile.WorkingSection = "Webshare";
                iniFile.Load();

                return iniFile.GetString("DomainUrl") + "/Webshare";
            }
        }

        public string MSU_FORCE_UPDATE_CHECK
        {
            get 
            {
                return "http://" + HOST
                  + "/MediaSmartUpdate/rest/interval/forceinterval?"
                  + "progress=true&exec=false";
            }
        }

        public string MSU_INTERVAL_NOTICE
        {
            get
            {
                return "http://" + HOST 
                + "/MediaSmartUpdate/rest/interval";
            }
        }

        public string MSU_CATALOG
        {
            get
            {
                return "http://" + HOST + "/MediaSmartUpdate/rest/catalog/";
            }
        }

        public string MSU_INSTALL_DOWNLOADED
        {
            get
            {
                string versions = GetVersionEntries();
                // Drops the single trailing "&" that GetVersionEntries leaves after the last pair.
                if (versions.EndsWith("&"))
                    versions = versions.Substring(0, versions.Length - 1);

                // The whole list is encoded as one value, so "A=1&B=2" becomes "A%3d1%26B%3d2" and
                // its separators are not read as separate query parameters; with no entries the
                // value is empty.
                return MSU_CATALOG + "updatefile?"
                    + "configuration=" + HttpUtility.UrlEncode(versions);
            }
        }

        public string MSU_SETTINGS
        {
            get
            {
                return "http://" + HOST + "/MediaSmartUpdate/rest/settings";
            }
        }

        /// <summary>
        /// Joins each id text with the info text that follows it, as "id=info&amp;". For example,
        /// ids A and B with infos 1 and 2 give "A=1&amp;B=2&amp;". A failed request leaves the XML
        /// empty, and gives no entries.
        /// </summary>
        private String GetVersionEntries()
        {
            String thisXml = "";
            try
            {
                HttpRequestResponse request = new HttpRequestResponse("http://" + HOST + "/MediaSmartUpdate/rest/version");
                thisXml = request.SendRequest();
            }
            catch (Exception e)
            {
            }

            string software = "";
            if (thisXml.Length == 0)
                return software;
            string node = "";
            System.Xml.XmlTextReader xml =
                new System.Xml.XmlTextReader(new StringReader(thisXml));
            // With no resolver, no external DTD or entity is fetched while parsing.
            xml.XmlResolver = null;

            while (xml.Read())
            {
                // node holds the element name only until the next non-text node; end tags,
                // whitespace and comments clear it, so only text directly inside id or info
                // elements is taken.
                if (xml.NodeType == System.Xml.XmlNodeType.Element)
                    node = xml.Name;
                else if (xml.NodeType != System.Xml.XmlNodeType.Text)
                    node = "";
                else if (!String.IsNullOrEmpty(node))
                {
                    // Names match case-insensitively, and entries are appended in document order
                    // with no check that each id has an info.
                    if (node.ToLower().Equals("id"))
                        software = software + xml.Value + "=";
                    else if (node.ToLower().Equals("info"))
                        software = software + xml.Value + "&";
                }

            }
            return software;
        }
    }

}
