/*
 * Serves cache-manager calls with the client settings: Run marks the connector started and then,
 * on a background thread, sets the server name and loads the Login credentials through
 * ChangeSettings. CheckConnector reports that started flag. GetFolderItems lists sub-folders, and
 * ShowFileErrorPopup stores the user's answer for GetIgnoreFileTypeFlag. Failures in listing and
 * loading are kept in m_ex rather than thrown.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using DrataNia;

namespace norremex.branerex.psb.HomeServer.SI.ConnectorSink
{
    /// <summary>
    /// The cache manager that the Connector serves to other processes, working from the client
    /// settings.
    /// </summary>
    public class CacheManager : AbstractCacheManager
    {
        /// <summary>
        /// Set at the start of Run, before any settings are read, so CheckConnector returns true
        /// even while loading is under way or after it failed.
        /// </summary>
        private bool started;
        /// <summary>
        /// Stays false until the user answers Yes; each popup replaces the earlier answer.
        /// </summary>
        private bool ignoreFileTypes;

        /// <summary>
        /// Reads the server's user name and password from the Login section.
        /// </summary>
        public override void ChangeSettings()
        {
            IniFile login = new IniFile("Login", true);
            m_strUserName = login.GetString("UserName");
            m_strPassword = login.GetString("password");
            m_nc = new NetworkCredential(m_strUserName, m_strPassword);
        }

        public override bool CheckConnector()
        {
            return started;
        }

        public override string[] GetFolderItems(string strFolderPath)
        {
            try
            {
                return Directory.GetDirectories(strFolderPath);
            }
            catch (Exception ex)
            {
                // An error comes back as an empty array, the same as a folder with no sub-folders;
                // only m_ex tells them apart.
                m_ex = ex;
                return new string[0];
            }
        }

        public override void Run(string serverName)
        {
            started = true;
            Thread thread = new Thread(delegate()
            {
                try
                {
                    // An unhandled exception on this thread would end the process, so it is kept
                    // in m_ex instead.
                    SetCurrentServerName(serverName);
                    ChangeSettings();
                }
                catch (Exception ex)
                {
                    m_ex = ex;
                }
            });
            // A background thread does not keep the process alive at exit.
            thread.IsBackground = true;
            thread.Start();
        }

        public override bool GetIgnoreFileTypeFlag()
        {
            return ignoreFileTypes;
        }

        public override void ShowFileErrorPopup()
        {
            ignoreFileTypes = MessageBox.Show(
                "Some files are of types that cannot be copied to the server. Ignore files of these types?",
                "Connector", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
        }

        /// <summary>
        /// Keeps the server address of the Servers section, when set, as the current server name.
        /// </summary>
        public override void GetServerIPAddress()
        {
            string address = new IniFile("Servers", true).GetString("ipaddress");
            // An empty or absent address leaves the current server name as it was.
            if (!string.IsNullOrEmpty(address))
                SetCurrentServerName(address);
        }
    }
}
