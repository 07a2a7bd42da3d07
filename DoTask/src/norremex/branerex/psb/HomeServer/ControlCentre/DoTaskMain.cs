/*
 * Runs one control-centre task chosen on the command line. The argument constructor parses the
 * task name and uses a named Mutex to leave at once if that task is already running. It then
 * discovers the server into serverName, runs the software update check and calls LaunchTask. Tasks
 * that hand off to another program, a browser or the shell opening a share, close the form.
 * Settings tasks open an MDI child and leave the form for Application.Run. Every failure shows an
 * error box and calls Close, which disposes the form before its window exists, so callers test
 * IsDisposed.
 */
using System;

using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;

using norremex.branerex.psb.HomeServer.SI.ConnectorSink;

using norremex.branerex.psb.HomeServer.ControlCentre;

using System.Threading;

using DrataNia;
using HPServerDiscovery;
using MediaSmartUpdate;


namespace norremex.branerex.psb.HomeServer.ControlCentre
{
    public partial class DoTaskMain : System.Windows.Forms.Form
    {
        /// <summary>
        /// Win32 values that make a mouse press count as one on the title bar; the drag handlers
        /// send them so this borderless window moves with the mouse.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;


        private string prodName;        
        private string strTaskName;


        private static string UserType;
        private string argTabValue;

        //Global Variables for server properties
        public string serverName;
        public string serverPath;
        private string RemoteServerURL;
        public string userName;
        public string password;
        public string ddnsurl;
        public static IniFile iniUserSpecificSettings;
        public static IniFile iniMCPCSettings;

        private string regURL;
        private Microsoft.Win32.RegistryKey oReg;
        private bool bRemoteMode;
        private Mutex mutex;
        public AbstractCacheManager absCacheMgr;

        //Dll Import for dragging itune window
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// Runs before the argument constructor's body, so prodName, the caption of every
        /// DisplayMessage box, is set before any error can be shown.
        /// </summary>
        public DoTaskMain()
        {
            bRemoteMode = false;
            prodName = global::DoTask.Properties.Resources.HPMediaSmartControlCenter;
        }

        /// <summary>
        /// CheckForServer returns nothing used here; the name is read afterwards from the Login ini
        /// file. An empty name or any exception shows NoMediavaults and closes the form, which the
        /// constructor detects through IsDisposed.
        /// </summary>
        private void DiscoverServer()
        {
            try
            {
                //Discover Server
                ServerDiscovery obj = new ServerDiscovery();
                obj.CheckForServer();

                //Read Server from the Ini file
                IniFile iniObj = new IniFile("Login", true);
                iniObj.Load();
                serverName = iniObj.GetString(global::DoTask.Properties.Resources.ServerName.Trim());
                iniObj.Dispose();

                //Check if server got discovered
                if (string.IsNullOrEmpty(serverName))
                {
                    DisplayMessage(global::DoTask.Properties.Resources.NoMediavaults, 3);
                    this.Close();
                    return;
                }
                return;
            }
            catch
            {
                DisplayMessage(global::DoTask.Properties.Resources.NoMediavaults, 3);
                this.Close();
                return;
            }
        }

        /// <summary>
        /// Works on the lower-cased name set by the constructor. softwareupdate outside remote
        /// mode, itunes and mcpc show a child form with this as MdiParent and leave the form open,
        /// so the child then owns closing it. Every other path closes the form, and an unknown name
        /// or any exception shows an error first.
        /// </summary>
        private void LaunchTask(string strTaskName)
        {
            try
            {

                switch (strTaskName)
                {
                    case "videos":
                    case "music":
                    case "photos":
                    case "server":
                        if (this.bRemoteMode)
                        {
                            Process.Start(this.RemoteServerURL);
                            this.Close();
                            break;
                        }
                        // The form closes below whether or not the share could be opened.
                        if (!string.IsNullOrEmpty(serverName))
                        {
                            browseShare(strTaskName);
                        }
                        else
                        {
                            DisplayMessage(global::DoTask.Properties.Resources.Servernamenotfound, 3);
                        }
                        this.Close();
                        break;
                    case "webshare":


                        iniUserSpecificSettings.WorkingSection = "Webshare";
                        iniUserSpecificSettings.Load();

                        string sWebsharePath = iniUserSpecificSettings.GetString("HomeURL", "https://<serverName>/Webshare/");
                        sWebsharePath = sWebsharePath.Replace("<serverName>", serverName);
                        Process.Start(sWebsharePath);
                        this.Close();
                        break;
                    case "softwareupdate":
                        if (this.bRemoteMode)
                        {
                            this.Close();
                            break;
                        }
                        else
                        {
                            UpdateSoftwareSetting soft = new UpdateSoftwareSetting();
                            soft.MdiParent = this;
                            soft.Show();
                            break;
                        }
                    case "login":
                        if (this.bRemoteMode)
                        {
                            Process.Start(this.RemoteServerURL);
                        }

                        this.Close();
                        break;
                    case "itunes":
                        iTuneSetting iTune = new iTuneSetting();
                        iTune.MdiParent = this;
                        iTune.Show();
                        break;
                    case "mcpc":
                        MCPCSetting mcpcConfiguration = new MCPCSetting(serverName);
                        mcpcConfiguration.MdiParent = this;
                        mcpcConfiguration.Show();
                        break;
                    default:
                        DisplayMessage(global::DoTask.Properties.Resources.Invalidparameters, 3);
                        this.Close();
                        break;

                }

                return;
            }
            catch (Exception ex)
            {
                DisplayMessage(ex.Message, 3);
                this.Close();
                return;
            }
        }

        // Main Constructor
        public DoTaskMain(string[] args) : this()
        {
            // Order matters: parse the arguments, guard against a duplicate run, discover the
            // server, build the controls, check for updates and only then launch. Each guard
            // returns after Close, so later steps never run on a disposed form.
            iniUserSpecificSettings = new IniFile("Login", true);
            iniMCPCSettings = new IniFile("MCPSOffloader", true);
            // Fewer than two arguments shows Insufficientparameters; the second argument must
            // contain an underscore.
            if (args.Length >= 2)
            {
                try
                {
                    UserType = args[0];
                    argTabValue = args[1];
                    // Split string and get parameter
                    string[] tabdetails = argTabValue.Split(new Char[] { '_' });
                    // The part after the first underscore is the task, lower-cased below. For
                    // example, home_Music gives music and a_b_c gives b. A value with no
                    // underscore throws here and shows Invalidparameters.
                    strTaskName = tabdetails[1];
                }
                catch
                {

                    DisplayMessage(global::DoTask.Properties.Resources.Invalidparameters, 3);
                    this.Close();
                    return;
                }
            }
            else
            {
                DisplayMessage(global::DoTask.Properties.Resources.Insufficientparameters, 3);
                this.Close();
                return;
            }
            // Conver to lower 
            strTaskName = strTaskName.ToLower();
            // A second launch of the same task closes silently, without a message.
            if (IsTaskRunning(strTaskName))
            {
                this.Close();
                return;
            }

            //Discover Server
            DiscoverServer();
            // On failure DiscoverServer has already shown its message and closed the form.
            if (this.IsDisposed)
            {
                return;
            }

            userName = iniUserSpecificSettings.GetString("UserName", "");

            // Built only after discovery succeeds, so the early exits skip creating the controls.
            InitializeComponent();

            try
            {
                MediaSmartUpdater msUpdate = new MediaSmartUpdater();
                // Any failure other than InstallRequiredException is ignored below, so the task
                // still launches without the update.
                msUpdate.CheckForSoftwareUpdate("http://" + serverName);
            }
            catch (InstallRequiredException)
            {
                // The downloaded update is being installed: this program ends for it.
                this.Close();
                return;
            }
            catch (Exception)
            { }

            this.ShowInTaskbar = false;


            // Runs inside the constructor; if it closes the form, Program skips Application.Run.
            LaunchTask(strTaskName);
        }

        /// <summary>
        /// The mutex is named by the task alone and is not initially owned. Different tasks may
        /// therefore run together, while two copies of one task may not. createdNew is false when
        /// another process already has a mutex of that name open.
        /// </summary>
        private bool IsTaskRunning(string strTaskName)
        {
            bool createdNew = false;
            // Kept in a field so the named mutex stays open, and blocks later launches, for as
            // long as this form lives.
            this.mutex = new Mutex(false, strTaskName, out createdNew);

            if (createdNew == false)
            {
                return true;
            }
            return false;
        }

        private void browseShare(string shareName)
        {
            // Task names map to share names from resources, ignoring case. server maps to the
            // empty string, so the path is the server root; for server srv that is \\srv\.
            if (shareName.Equals("videos", StringComparison.CurrentCultureIgnoreCase))
            {
                shareName = global::DoTask.Properties.Resources.VideosShareName;
            }
            else if (shareName.Equals("music", StringComparison.CurrentCultureIgnoreCase))
            {
                shareName = global::DoTask.Properties.Resources.MusicShareName;
            }
            else if (shareName.Equals("photos", StringComparison.CurrentCultureIgnoreCase))
            {
                shareName = global::DoTask.Properties.Resources.PhotosShareName;
            }else if (shareName.Equals("server", StringComparison.CurrentCultureIgnoreCase))
            {
                shareName = "";
            }

            string serverNameShare = "\\\\" + serverName + "\\" + shareName;
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = "net";
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // Asks net, in a hidden window, to delete a connection to the server. Quotes are
                // removed from the name so they cannot break the quoted argument, and
                // Process.Start does not wait for net to finish.
                startInfo.Arguments = " use /d \"\\\\" + (serverName ?? "").Replace("\"", "") + "\"";
                Process.Start(startInfo);
                // Open Explorerer with the given path
                startInfo.UseShellExecute = true;
                startInfo.FileName = serverNameShare;
                // ErrorDialog makes the shell show its own error if the share cannot be opened.
                // Exceptions from either start are dropped below, and the caller closes the form
                // anyway.
                startInfo.ErrorDialog = true;
                startInfo.WindowStyle = ProcessWindowStyle.Normal;
                Process.Start(startInfo);

            }
            catch (Exception)
            {
            }



        }

        /// <summary>
        /// type 0 or 1 gives Information, 2 Warning, 3 Error and any other value no icon; every
        /// call here passes 3.
        /// </summary>
        private void DisplayMessage(string message, int type)
        {
            MessageBoxIcon messageIcon = MessageBoxIcon.Information;
            switch (type)
            {
                case 0:	// Information  Message
                case 1:
                    messageIcon = MessageBoxIcon.Information;
                    break;
                case 2:	// Warning  Message							
                    messageIcon = MessageBoxIcon.Warning;
                    break;
                case 3:	// Error Message
                    messageIcon = MessageBoxIcon.Error;
                    break;
                default:
                    messageIcon = MessageBoxIcon.None;
                    break;


            }
            MessageBox.Show(message, prodName,
            MessageBoxButtons.OK, messageIcon);
        }

        private bool isConnectorRequired(string task)
        {
            switch (task)
            {
                case "mcpc":
                case "videos":
                case "music":
                case "photos":
                case "server":
                case "login":
                    return true;
                default:
                    return false;
            }
        }

        private void MDIMain_Load(object sender, EventArgs e)
        {
        }

        // Drag Itunes Taskbar window on MouseDown event
        private void pnlItuneTaskbar_MouseDown(object sender, MouseEventArgs e)
        {
            // Only a left press within 800 by 400 pixels of the control's top-left corner starts a
            // drag. Capture is released first so Windows can take over the mouse for the move.
            if (e.Button == MouseButtons.Left && e.X < 800 && e.Y < 400)
            {
                ReleaseCapture();
                SendMessage(this.Handle, WM_NCLBUTTONDOWN, DoTaskMain.HT_CAPTION, 0);
            }
        }

        // Drag Itunes Taskbar window on MouseDown event
        private void lblItuneHeader_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && e.X < 800 && e.Y < 400)
            {
                ReleaseCapture();
                SendMessage(this.Handle, WM_NCLBUTTONDOWN, DoTaskMain.HT_CAPTION, 0);
            }
        }


        
    }
}
