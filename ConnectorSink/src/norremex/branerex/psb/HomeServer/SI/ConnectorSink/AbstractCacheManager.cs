using System;
using System.Text;
using System.Net;


namespace norremex.branerex.psb.HomeServer.SI.ConnectorSink
{
    /// <summary>
    /// Abstract class for Cache Manager. 
    /// Contains common code for Internal and External.
    /// </summary>
    public abstract class AbstractCacheManager : MarshalByRefObject
    {
        /// <summary>
        /// Username of the server.
        /// </summary>
        protected string m_strUserName;
        /// <summary>
        /// Password of the server.
        /// </summary>
        protected string m_strPassword;
        /// <summary>
        /// Network credentials for the external installation
        /// </summary>
        protected NetworkCredential m_nc;
        /// <summary>
        /// The exception object if an exception has occured.
        /// </summary>
        protected Exception m_ex = null;
        /// <summary>
        /// Returns username of the server/
        /// </summary>
        public string UserName
        {
            // Gives remote callers access to the stored credentials, since the class derives from
            // MarshalByRefObject.
            get
            {
                return m_strUserName;
            }
        }
        /// <summary>
        /// The Server's Password.
        /// </summary>
        public string Password
        {
            get
            {
                return m_strPassword;
            }
        }
        /// <summary>
        /// DDNS URL of the server.
        /// </summary>
        public string DDNSURL
        {
            get
            {
                return m_ddnsUrl;
            }
        }
        /// <summary>
        /// Starts as an empty string rather than null until a derived class sets it.
        /// </summary>
        protected string m_ddnsUrl ="";

        /// <summary>
        /// Function to Change settings of WBSI.
        /// </summary>
        public abstract void ChangeSettings();

        /// <summary>
        /// Function to Check if WBSI is started through a Connector launched
        /// on a client
        /// </summary>
        /// <returns>TRUE: if an online Client connector has started WBSI.</returns>
        public abstract bool CheckConnector();

        /// <summary>
        /// Function to return the exception object if any has been set. 
        /// This function will reset the exception object after returning it.
        /// </summary>
        /// <returns>The exception object last set during the operation.</returns>
        public System.Exception LastException()
        {
            // Reading the exception clears it, so a second call returns null until a new one is
            // stored, and each error is reported only once.
            System.Exception exReturn = m_ex;
            m_ex = null;
            return exReturn;
        }

        /// <summary>
        /// Function to get folder Items. 
        /// </summary>
        /// <param name="strFolderPath">The folder's path.</param>
        /// <returns>An array of strings containing folder paths.</returns>
        public abstract string[] GetFolderItems(string strFolderPath);

        /// <summary>
        /// Returns the server name that was saved previously to the configuration file
        /// </summary>
        /// <returns>The last server name connected to if any</returns>
        public  string GetCurrentServerName()
        {
            // The server name is stored under the "LocalDomainUrl" key in the "Webshare" settings,
            // so it remains after the process exits.
            DrataNia.IniFile iniFile = new DrataNia.IniFile("Webshare", true);
            string strCurrentServerName = iniFile.GetString("LocalDomainUrl");
            iniFile.Dispose();
            return strCurrentServerName;
        }

        /// <summary>
        /// Saves the name that GetCurrentServerName reads back, and uses the same "Webshare" file
        /// and key.
        /// </summary>
        public void SetCurrentServerName(string name)
        {
            DrataNia.IniFile iniFile = new DrataNia.IniFile("Webshare", true);
            // Writes the name without checking it, so a null or empty name is stored just as
            // given.
            iniFile.SetString("LocalDomainUrl", name);
            iniFile.Save();
            iniFile.Dispose();
        }

        /// <summary>
        /// Start Connector Sink Process in a seperate thread.
        /// </summary>
        public abstract void Run(string serverName);

        public abstract bool GetIgnoreFileTypeFlag();

        public abstract void ShowFileErrorPopup();

        /// <summary>
        /// Gets (from config file) the IP address of the server to contact
        /// </summary>
        public abstract void GetServerIPAddress();
    }
}
