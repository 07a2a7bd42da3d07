/*
 * Runs as a hidden, disabled form that hosts the connector's .NET Remoting services in this
 * process. The constructor reads the UI culture from the Language ini file, loads the form's
 * resources and builds the path of the remoting config file next to the executable. When the form
 * loads, it hides itself, applies that config on a worker thread and waits for it, hooks
 * session-end and application-exit, then asks the cache manager at the ipc endpoint for its last
 * error. The config path must be set in the constructor before Load runs, and Load must finish
 * configuring before the ipc lookup.
 */
#region USING_DIRECTIVES

using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Collections;
using System.Globalization;
using System.Resources;
using System.Runtime.Serialization.Formatters;

using Microsoft.Win32;

using MediaSmartUpdate;

using DrataNia;

using norremex.branerex.psb.HomeServer.SI.ConnectorSink;

// Suppressed StyleCop messages in this block of code.
#pragma warning disable

#endregion USING_DIRECTIVES

namespace norremex.branerex.psb.HomeServer.SI.HPHSConnector
{
    /// <summary>
    /// This class host the remote object.
    /// </summary>
    public class frmClsService : Form
    {
        /// <summary>
        /// Object for Config containing all other configurations.
        /// </summary>
        private IniFile cnfg;

        /// <summary>
        /// Full path for Connector Service Configuration File.
        /// </summary>
        private string m_strExeConfigFile;

        /// <summary>
        ///  Log object.
        /// </summary>
        private HpAppLog log;

        /// <summary>
        /// Culture information.
        /// </summary>
        private CultureInfo ci;

        /// <summary>
        /// Resource file object which is initialized in constructor.
        /// </summary>
        private ResourceManager RM;

        /// <summary>
        /// Designer components container.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// String object intialized to to "en-US".
        /// </summary>
        private string culture = "en-US";
        
        /// <summary>
        /// Initializes a new instance of the frmClsService class.
        /// </summary>
        public frmClsService()
        {
            // Created first because every catch block in this class reports through this log.
            log = new HpAppLog("Connector");
            
            //Get product version and Write it in ini file.
            IniFile prodInifile = new IniFile("ProductInfo", true);
            prodInifile.UpdateVersion();
            cnfg = new IniFile("Login", true);
            IniFile myIni = new IniFile("Language", true);

            //Get the language from the ini file.
            myIni.Load();
            // Falls back to "en-US" when the ini has no culture entry; a value that is not a valid
            // culture name makes the CultureInfo constructor throw out of this constructor.
            culture = myIni.GetString("culture", "en-US");
            ci = new CultureInfo(culture);
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
            // The base name must match the embedded resource name; lookups follow the
            // CurrentUICulture set just above.
            RM = new ResourceManager("norremex.branerex.psb.HomeServer.SI.HPHSConnector.frmClsService", Assembly.GetExecutingAssembly());
            string asmPath = Assembly.GetExecutingAssembly().GetName().CodeBase;
            string strTrimmedApplicationPath = Path.GetDirectoryName(new Uri(asmPath).LocalPath);
            m_strExeConfigFile = strTrimmedApplicationPath + "\\HPHSConnector.exe.config";
            
            //Get product version and Write it in ini file.
            prodInifile = new IniFile("ProductInfo", true);
            prodInifile.UpdateVersion();
            cnfg = new IniFile("Login", true);

            // InitializeComponent wires the Load handler, so Load only runs after
            // m_strExeConfigFile has been set above.
            InitializeComponent();
        }

        /// <summary>
        /// Method to start CacheMagr thread.
        /// </summary>
        public void CacheMgrThread()
        {
            // Runs on the worker thread started in Load; any failure in applying the config file
            // is only logged, so Load carries on and the cache check there fails instead.
            try
            {
                BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
                provider.TypeFilterLevel = TypeFilterLevel.Full;
                IDictionary props = new Hashtable();
                props["port"] = 9000;
                props["timeout"] = 1000;
               
                //Configures the remoting infrastructure of an application domain.
                RemotingConfiguration.Configure(m_strExeConfigFile, false);
            }
            catch (Exception e)
            {
                log.Error(e.Message);
            }
        }

        /// <summary>
        /// On frmClsService_Load we start the CacheMagr thread.
        /// </summary>
        /// <param name="sender">Object raising the event.</param>
        /// <param name="e">Arguments of the event.</param>
        private void frmClsService_Load(object sender, EventArgs e)
        {
            // Called directly so the form is hidden at once at load, before any Activated event
            // arrives.
            frmClsService_Activated(sender, e);
            //Start new thread.
            ThreadStart oStart = new ThreadStart(CacheMgrThread);
            Thread oThread = new Thread(oStart);
            oThread.Start();
            // Join blocks the UI thread until configuration is done, so the channels and
            // well-known objects from the config exist before the ipc lookup below.
            oThread.Join();
            // A session end calls Application.Exit, which raises ApplicationExit and so
            // unregisters the ipc channel.
            Microsoft.Win32.SystemEvents.SessionEnding += 
                new Microsoft.Win32.SessionEndingEventHandler(this.SystemEvents_SessionEnding);
            Application.ApplicationExit += new EventHandler(Application_ApplicationExit);

            //check if cache error
            try
            {
                // GetObject only builds a proxy; nothing crosses the channel until LastException
                // is called, so an unreachable endpoint surfaces there and lands in the general
                // catch.
                AbstractCacheManager cm = (AbstractCacheManager)Activator.GetObject(
                typeof(AbstractCacheManager), "ipc://Connector/CacheManager.rem");
                // Rethrowing the remote error sends it to the catches below:
                // InstallRequiredException is logged as info, anything else as an error, and
                // nothing is shown to the user.
                Exception lastException = cm.LastException();
                if (lastException != null)
                    throw lastException;
            }
            catch (InstallRequiredException ex)
            {
                log.Info("Update required for access. " + ex.Message);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// SystemEvents_SessionEnding.
        /// </summary>
        /// <param name="sender"> Sender object. </param>
        /// <param name="e"> Event arg. </param>
        private void SystemEvents_SessionEnding(object sender, Microsoft.Win32.SessionEndingEventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Application_ApplicationExit.
        /// </summary>
        /// <param name="sender"> Sender object. </param>
        /// <param name="e"> Event arg. </param>
        private void Application_ApplicationExit(object sender, EventArgs e)
        {
            // Frees the channel registered under the name "ipc"; this relies on the config file
            // registering a channel with exactly that name.
            ChannelServices.UnregisterChannel(ChannelServices.GetChannel("ipc"));
        }

        /// <summary>
        /// To release resources.
        /// </summary>
        /// <param name="disposing"> Indicates whether to release managed or unmanaged resources. </param>
        protected override void Dispose(bool disposing)
        {
            // Designer-created components are released only on an explicit Dispose, not from the
            // finalizer path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(115, 43);
            this.ControlBox = false;
            this.Enabled = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false; 
            this.Name = "HP MediaSmart Server Connector";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "HP MediaSmart Server Connector";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;

            this.Activated += new System.EventHandler(this.frmClsService_Activated);
            this.Load += new System.EventHandler(this.frmClsService_Load);
            
            this.ResumeLayout(false);
        }

        /// <summary>
        /// frmClsService_FormClosing.
        /// </summary>
        /// <param name="sender"> Sender object. </param>
        /// <param name="e"> Event arg. </param>
        /// <returns>  returns EventArg object.</returns>
        private FormClosingEventArgs frmClsService_FormClosing(object sender, FormClosingEventArgs e)
        {
            log.Info("unloaded");
            return e;
        }

        /// <summary>
        /// frmClsService_Activated.
        /// </summary>
        /// <param name="sender"> Sender object. </param>
        /// <param name="e"> Event arg. </param>
        private void frmClsService_Activated(object sender, System.EventArgs e)
        {
            // Hides the form again on every activation, so it never becomes visible or appears in
            // the taskbar.
            this.Visible = false;
            this.ShowInTaskbar = false;
        }

        /// <summary>
        /// Get Server Name from Regsitry.
        /// </summary>
        /// <param name="subKey">subKey.</param>
        /// <param name="Key">Key.</param>
        /// <returns>return Home Server Name.</returns>
        private string GetServerName(string subKey, string Key)
        {
            RegistryKey rk;
            // The literal "NULL" marks that the registry read failed and triggers the fallbacks
            // below.
            string strHomeServerName = "NULL";

            try
            {
                // OpenSubKey returns null for a missing key and GetValue returns null for a
                // missing value, so either case throws on the next call and is logged here,
                // leaving "NULL" in place.
                rk = Registry.LocalMachine.OpenSubKey(subKey);
                strHomeServerName = rk.GetValue(Key).ToString();
            }
            catch (Exception ex)
            {
                string strLogMessage = "Unable to find registry value " + Key + @"\" + subKey + " - " + ex.Message;
                log.Error(strLogMessage);
            }
            // Fallback order is registry, then ipaddress in the Servers ini, then ServerName in
            // the Login ini.
            if ("NULL" == strHomeServerName)
                strHomeServerName = new IniFile("Servers", true).GetString("ipaddress", null);

            // Reached only when the Servers ini has no ipaddress; a missing ServerName yields
            // "NULL", so the method never returns null.
            if (null == strHomeServerName)
            {
                this.cnfg = new IniFile("Login", true);
                strHomeServerName = this.cnfg.GetString("ServerName", "NULL");
            }
            // Trimming removes stray whitespace from every source, for example " box1 " from the
            // Login ini comes back as "box1".
            return strHomeServerName.Trim();
        }
        #endregion

    }
}
#pragma warning restore
