/*
 * Checks for, downloads and launches MediaSmart software updates, and keeps update-interval
 * settings in step between a local ini file and a settings resource on the server. A client builds
 * a catalog URL and downloads the file on a background worker. A server either downloads the same
 * way or polls a streaming status URL on an indicator worker, then launches the installer it
 * names. Both paths report through one frmProgressBar, whose label and percentage are marshalled
 * onto its UI thread. CancelProgressDialog is the shared teardown that stops the downloader and
 * workers and closes the dialog. A finished download ends in an InstallRequiredException, which
 * CheckForSoftwareUpdate rethrows to its caller once downloadEnded is signalled.
 */
using System;
using System.Text;
using System.Xml;
using System.Net;
using System.IO;
using System.Resources;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

using DrataNia;

namespace MediaSmartUpdate
{
	/// <summary>
	/// Event arguments for the progress bar events
	/// </summary>
	public class ProgressBarEventArgs : EventArgs
	{
		/// <summary>
		/// The wrapped arguments, returned unchanged through Event.
		/// </summary>
		private EventArgs eventArgs;
		
		/// <summary>
		/// Progress bar event args constructor
		/// </summary>
		public ProgressBarEventArgs(EventArgs e)
		{
			eventArgs = e;
		}

		/// <summary>
		/// Wrapped event arguments property
		/// </summary>
		public EventArgs Event 
		{
			get 
			{
				return eventArgs;
			}
		}
	}

	/// <summary>
	/// Exception to signal that the client must terminate and the
	/// update launched
	/// </summary>
	[Serializable()]
	public class InstallRequiredException : ApplicationException
	{
		public InstallRequiredException() { }
		public InstallRequiredException(string msg) : base(msg) { }
		public InstallRequiredException(string msg, Exception inner) : base(msg, inner) { }
		/// <summary>
		/// Deserialization constructor, which a [Serializable] exception needs so it can be rebuilt
		/// from SerializationInfo.
		/// </summary>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        protected InstallRequiredException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }	
	}

	#region MediaSmartUpdater class
	/// <summary>
	/// Holds one progress dialog, one downloader and at most one worker of each kind at a time;
	/// CancelProgressDialog cancels and clears them.
	/// </summary>
	public class MediaSmartUpdater : IConfigChangeListener, IDisposable
	
	{
		/// <summary>
		/// Interval settings as parsed by GetSettingsValues: nDays is the check interval in days,
		/// and current holds timestamp text, turned into a date string when it parses as a long.
		/// </summary>
		public struct Settings 
		{
			public bool never;
			public bool notify;
			public int nDays;
			public string current;
		}

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern int PostMessage(int hWnd, int msg, int wParam, int lParam);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern int FindWindow(string lpClassName, string lpWindowName);

		/// <summary>
		/// True for client software, which always downloads and uses the HPSU ini section; false
		/// for the server, which may poll a status stream instead and runs InitSettings on
		/// construction.
		/// </summary>
		bool isClient = true;

		HpAppLog log;
		DrataNia.IniFile ini = null;
		
		/// <summary>
		/// Static, so it switches every instance into testing mode: test forms are shown for five
		/// seconds instead of starting installers, and the ini is opened without passing this
		/// instance.
		/// </summary>
		internal static bool m_testing = false;

		/// <summary>
		/// Server endpoints; replaced by the URLs given to the constructor unless that argument is
		/// null.
		/// </summary>
		internal URLs m_urls = new URLs("localhost");

		/// <summary>
		/// Last failure from LaunchServerInstall in testing mode or from the indicator worker;
		/// LaunchServerInstall's testing result requires it to be null.
		/// </summary>
		internal Exception m_TestingException;

		internal frmProgressBar progress;
		Drarovik.Software.Networking.FileDownloader fdl;
		BackgroundWorker worker;
		BackgroundWorker indicator;
		/// <summary>
		/// Starts signalled, so CheckForSoftwareUpdate does not block when no download worker runs;
		/// CreateWorkers resets it before a download and worker_DoWork sets it again on every exit.
		/// </summary>
		ManualResetEvent downloadEnded = new ManualResetEvent(true);
		/// <summary>
		/// The InstallRequiredException caught on the download thread, kept so
		/// CheckForSoftwareUpdate can rethrow it on the caller's thread; null when the download
		/// ended any other way.
		/// </summary>
		InstallRequiredException installRequired;
		bool disposed;

		public MediaSmartUpdater() : this (true) {}

		/// <summary>
		/// Constructor that grabs the URLs to the mediasmart and webshare servers; must instantiate
		/// the updater with the correct base URL
		/// </summary>
		public MediaSmartUpdater(URLs url) : this(true, url) {}
				
		/// <summary>
		/// Constructor to assert whether this is client software (vs. mediasmart software)
		/// </summary>
		/// <param name="isClient"></param>
		public MediaSmartUpdater(bool isClient) : this(isClient, null)
		{
			
		}

		/// <summary>
		/// Constructor to assert whether this is client software (vs. mediasmart software) and
		/// grab the URLs to the mediasmart and webshare servers; must instantiate
		/// the updater with the correct base URL
		/// </summary>
		/// <param name="isClient"></param>
		public MediaSmartUpdater(bool isClient, URLs url)
		{
			this.isClient = isClient;
			
			if (url != null) 
			{
				m_urls = url;
			}
			
			log = new HpAppLog("MediaSmart Server Software Update");

			if (isClient)
			{
				ini = m_testing ? new DrataNia.IniFile("HPSU", true) : new DrataNia.IniFile("HPSU", true, this);
			}
			else
			{
				ini = m_testing ? new DrataNia.IniFile() : new DrataNia.IniFile(this);
				InitSettings();
			}
		}

		#region Settings/Config
		/// <summary>
		/// Config change notification callback
		/// </summary>
		public void ConfigChanged(ConfigChangeEvent ce)
		{
			VerifyConfig();
		}

		/// <summary>
		/// Verify config
		/// </summary>
		public void VerifyConfig()
		{
			// Compares the ini values with GetSettingsValues, which is the server's copy or the
			// ini again when the server has none. If nDays, never or notify differ, the ini values
			// are posted to the server; current is not compared.
			Settings iniSettings = GetSettingsValues(GetIniConfig());
			Settings msuSettings = GetSettingsValues();

			if (iniSettings.nDays != msuSettings.nDays || iniSettings.never != msuSettings.never || 
				iniSettings.notify != msuSettings.notify)
			{
				UpdateMSUConfig(iniSettings.nDays, iniSettings.never, iniSettings.notify);
			}
		}

		public void UpdateMSUConfig(int nDays, bool never, bool notify)
		{
			// -1 keeps CreateMSUSettingsDoc from writing a current element, since it writes only
			// positive values.
			UpdateMSUConfig(nDays, never, notify, -1);
		}
		
		public void UpdateMSUConfig(int nDays, bool never, bool notify, long current)
		{
			string schemaValues = CreateMSUSettingsDoc(nDays, never, notify, current);
			// Posts the document as text/xml to MSU_SETTINGS, the same URL GetMSUConfig reads.
			HttpRequestResponse post = new HttpRequestResponse(schemaValues, "text/xml", m_urls.MSU_SETTINGS); 
			post.SendRequest();
		}

		public void UpdateIni(int nDays, bool never, bool notify)
		{
			// Convert.ToString stores the flags as True or False and the interval as a plain day
			// count such as 7, which ConvertIntervalDays reads back through its numeric fallback.
			ini.SetString("msu-ndays", Convert.ToString(nDays));
			ini.SetString("msu-never", Convert.ToString(never));
			ini.SetString("msu-notify", Convert.ToString(notify));
			ini.Save();

			// The notice goes out only after Save, so it never precedes the stored values.
			HttpRequestResponse notice = new HttpRequestResponse(m_urls.MSU_INTERVAL_NOTICE); 
			notice.SendRequest();				
		}

		/// <summary>
		/// First pass at initializing ini settings if nothing exists
		/// either default (incl creation time) or sync with win auto update settings
		/// </summary>
		internal void InitSettings()
		{
			try 
			{
				// Runs at most once: the flag is set only after the settings are posted. Every
				// failure is swallowed below, so a failed attempt leaves the flag unset and the
				// next server construction tries again.
				if (RegistryHelper.GetBoolValue("HPSUMsChecked", false))
					return;

				string autoRegKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update";
				// Falls back to the group policy key when the regular automatic-update key is
				// missing.
				if (!RegistryHelper.KeyExists(autoRegKey))
				{
					autoRegKey = @"Software\Policies\Microsoft\Windows\WindowsUpdate\AU";
				}
			
				// Mapping: NoAutoUpdate above 0 gives never, and AUOptions below 4 (4 when
				// missing) gives notify, so AUOptions 2 means notify. A nonzero
				// ScheduledInstallDay gives a 7-day interval, otherwise 1 day.
				bool noAutoUpdate = (RegistryHelper.GetIntValue(autoRegKey, "NoAutoUpdate", 0) > 0);
				bool downloadNotify = (RegistryHelper.GetIntValue(autoRegKey, "AUOptions", 4) < 4);

				int scheduled_install_day = 1;
				if (RegistryHelper.GetIntValue(autoRegKey, "ScheduledInstallDay", 0) != 0)
				{
					scheduled_install_day = 7;
				}
			
				// get the install date of the client software and mark it
				DateTime fileDate = DateTime.MinValue;
				try 
				{
					string exe = Assembly.GetExecutingAssembly().CodeBase;
					if (exe.StartsWith("file:///"))
					{
						exe = exe.Substring(8);
					}
					fileDate = File.GetCreationTime(exe);
				}
				catch (Exception) 
				{
				}

				// The install time is sent as current after IniFile.GetTimeStamp converts it; only
				// this four-argument overload can carry it.
				UpdateMSUConfig(scheduled_install_day, noAutoUpdate, downloadNotify, IniFile.GetTimeStamp(fileDate));
				RegistryHelper.SetBoolValue("HPSUMsChecked", true);
			} 
			catch (Exception) 
			{
			}
		}

		public Settings GetSettingsValues()
		{
			string current = "";
			try
			{
				// A WebException means the server has no configuration yet. An empty reply is
				// handled the same way, and both fall back to the ini values.
				current = GetMSUConfig();
			}
			catch(WebException)
			{
				// have not registered for an msu configuration, read from ini
			}

			if (string.IsNullOrEmpty(current))
			{
				current = GetIniConfig();
			}

			return GetSettingsValues(current);
		}

		public Settings GetSettingsValues(string msuCfg)
		{
			// These defaults remain for any element missing from the document: never false, notify
			// true, one day, empty current.
			Settings settings;
			settings.never = false;
			settings.notify = true;
			settings.nDays = 1;
			settings.current = "";
			
			string name = "";
			XmlTextReader xt = new XmlTextReader(new StringReader(msuCfg));
			while (xt.Read())
			{
				// name remembers the latest element so the next text node is assigned to it. Any
				// other node, including whitespace and end tags, clears it, so only text directly
				// inside ndays, never, notify or current is read.
				if (xt.NodeType == XmlNodeType.Element)
				{
					name = xt.Name;
				}
				else if (xt.NodeType == XmlNodeType.Text)
				{
					if (name.Equals("ndays"))
					{
						settings.nDays = ConvertIntervalDays(xt.Value);
					}
					else if(name.Equals("never"))
					{
						// Convert.ToBoolean accepts true or false in any case; any other text
						// throws out of this method.
						settings.never = Convert.ToBoolean(xt.Value);
					}
					else if (name.Equals("notify"))
					{
						settings.notify = Convert.ToBoolean(xt.Value);
					}
					else if (name.Equals("current"))
					{
						settings.current = xt.Value;
					}
				}
				else
				{
					name = "";
				}
			}

			try
			{
				// current is read as a long timestamp and replaced by IniFile.GetDateTime's date
				// text. An empty or non-numeric value makes long.Parse throw, and current is left
				// as it was.
				settings.current = IniFile.GetDateTime(long.Parse(settings.current)).ToString();
			}
			catch(Exception)
			{
				// unset or invalid current time
			}

			return settings;
		}

		public string GetMSUConfig()
		{
			HttpRequestResponse settings = new HttpRequestResponse(m_urls.MSU_SETTINGS);
			// Returns the raw response body; failures surface as exceptions, and GetSettingsValues
			// catches only WebException.
			return settings.SendRequest();
		}

		public string GetIniConfig()
		{
			ini.WorkingSection = "HPSU";
			ini.Load();
			bool never = ini.GetBoolean("msu-never", false);
			bool notify = ini.GetBoolean("msu-notify", true);
			// ndays goes through ConvertIntervalDays, so interval codes like 2w and plain day
			// counts both work. A current of 0 means unset and leaves the element out of the
			// document.
			int ndays = ConvertIntervalDays(ini.GetString("msu-ndays"));
			long current = ini.GetLong("msu-current", 0);
			if (current > 0)
			{
				string s = IniFile.GetDateTime(current).ToString();
			}
			return CreateMSUSettingsDoc(ndays, never, notify, current);
		}

		private string CreateMSUSettingsDoc(int nDays, bool never, bool notify, long current)
		{
			StringBuilder sb = new StringBuilder();
			// StringWriterWithEncoding reports UTF-8, so the declaration written by
			// WriteStartDocument names utf-8 rather than the UTF-16 a plain StringWriter reports.
			XmlWriter writer = new XmlTextWriter(new StringWriterWithEncoding(sb, Encoding.UTF8) );

			writer.WriteStartDocument();
			// Output is one settings element holding ndays as an interval code (for example 1w),
			// lowercase never and notify, and current only when positive.
			writer.WriteStartElement("n:mediasmart-settings");	// msu settings
			writer.WriteAttributeString("xmlns:n", "http://www.vendor.example/schemas/update/MediaSmart/2007/03/");	// namespace
			writer.WriteAttributeString("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
			writer.WriteElementString("ndays", ConvertDaysInterval(nDays));
			writer.WriteElementString("never", Convert.ToString(never).ToLower());
			writer.WriteElementString("notify", Convert.ToString(notify).ToLower());
			if (current > 0 ) writer.WriteElementString("current", Convert.ToString(current));	// not for setting over the web
			writer.WriteEndElement();
			writer.WriteEndDocument();
			writer.Close();

			return sb.ToString();
		}
		
		public int ConvertIntervalDays(string interval)
		{
			// Known codes map to fixed day counts: months are 30, 90 and 180 days and weeks 7, 14
			// and 21. Anything else is parsed as a number, so 10 gives 10. 1d is not listed; it
			// fails to parse and falls to the default 1.
			interval = interval.ToLower();
			if (interval.Equals("6m"))
			{
				return 180;
			}
			else if (interval.Equals("3m"))
			{
				return 90;
			}
			else if (interval.Equals("1m"))
			{
				return 30;
			}
			else if (interval.Equals("3w"))
			{
				return 21;
			}
			else if (interval.Equals("2w"))
			{
				return 14;
			}
			else if (interval.Equals("1w"))
			{
				return 7;
			}
			else if (interval.Equals("6d"))
			{
				return 6;
			}
			else if (interval.Equals("5d"))
			{
				return 5;
			}
			else if (interval.Equals("4d"))
			{
				return 4;
			}
			else if (interval.Equals("3d"))
			{
				return 3;
			}
			else if (interval.Equals("2d"))
			{
				return 2;
			}
			// if anything else, just read the number
			else
			{
				try 
				{
					return Convert.ToInt32(interval);
				}
				catch(Exception) 
				{
					// Also reached for numbers too large for Int32, since Convert throws on
					// overflow.
					return 1;			// if not a number, return default 1
				}
			}
		}
		
		public string ConvertDaysInterval(int nDays)
		{
			// Inverse of ConvertIntervalDays, but lossy. 2-6 stay exact, 7-27 round down to whole
			// weeks (20 gives 2w), 28-59 become 1m, 60-90 become 3m, and 91 or more become 6m, so
			// 45 reads back as 30. Values below 1 become their number plus d, which reads back as
			// 1.
			if (nDays == 1)
			{
				return "1d";
			}
			else if (nDays < 7)
			{
				return Convert.ToString(nDays) + "d";
			}
			else if (nDays < 28)
			{
				int weeks = (int) System.Math.Floor((decimal) nDays / (decimal) 7);
				return Convert.ToString(weeks) + "w";
			}
			else if (nDays < 60)
			{
				return "1m";
			}
			else if (nDays < 91)
			{
				return "3m";
			}
			else
			{
				return "6m";
			}
		}

		#endregion


		#region Update Methods

		/// <summary>
		/// Constructs the client software URL from the webshare endpoint
		/// </summary>
		/// <returns></returns>
		private string ConstructClientUrl(string WebShareUrl)
		{
			// Only the authority of the webshare URL is kept, so its path and query are dropped
			// and the scheme is always http.
			Uri address = new Uri(WebShareUrl);
			string newUrl = "http://" + address.Authority;
			
			// The configuration value decodes to type=client&ProductVersion=…&SoftwareVersion=…;
			// each piece is URL-encoded so its ampersands stay inside one parameter. Versions come
			// from the ProductInfo ini, with IniFile's product and assembly versions as defaults.
			DrataNia.IniFile infoIni = new DrataNia.IniFile("ProductInfo", true);

			// append product information
			newUrl = newUrl + "/MediaSmartUpdate/rest/catalog/updatefile?configuration=" + System.Web.HttpUtility.UrlEncode("type=client") +
					System.Web.HttpUtility.UrlEncode(
						"&ProductVersion="	+ infoIni.GetString("ProductVersion", 
										new DrataNia.IniFile("ProductInfo", true).GetProductVersion())) +
					System.Web.HttpUtility.UrlEncode(
						"&SoftwareVersion=" + infoIni.GetString("SoftwareVersion", 
										new DrataNia.IniFile("ProductInfo", true).GetAssemblySoftwareVersion()));

			return newUrl;
		}

		public void CheckForSoftwareUpdate(string WebShareUrl)
		{
			CheckForSoftwareUpdate(WebShareUrl, false);
		}

		/// <summary>
		/// Obtains update
		/// </summary>
		/// <param name="WebShareUrl"></param>
		/// <param name="hideCancel"></param>
		public void CheckForSoftwareUpdate(string WebShareUrl, bool hideCancel)
		{
			try 
			{
				//Retrieve update URL
				if (isClient) 
				{
					WebShareUrl = ConstructClientUrl(WebShareUrl);
				}
				else
				{
					// The server's dialog, window handle included, is made on this thread before its
					// workers start: they report to it, and close it once it shows.
					CreateProgressDialog();
					IntPtr dialog = progress.Handle;
				}
				
				CreateWorkers(WebShareUrl);

				// Show and open modal progress bar for server
				if (!isClient)
				{
					// ShowDialog blocks this thread until the dialog closes, which happens when
					// the worker's teardown runs CancelProgressDialog or CloseProgressDialog.
					ShowProgressDialog(true, hideCancel);
				}				

				// A download ends before the check returns, so that the install it launches reaches the caller.
				downloadEnded.WaitOne();
				// The exception was captured on the worker thread; throwing it here delivers the
				// install request to the caller.
				if (installRequired != null)
				{
					throw installRequired;
				}
			}
			catch (InstallRequiredException ire)
			{
				// Both handlers tear down the dialog and workers and log before rethrowing, so the
				// caller gets the exception after the UI is gone.
				CancelProgressDialog();
				log.Error(ire.Message, ire);
				throw ire;
			}
			catch (Exception e)
			{
				CancelProgressDialog();
				log.Error(e.Message, e);
				throw e;
			}			
		}

		/// <summary>
		/// Launches the server software that was downloaded.  Filename is
		/// the full path and name as read from the update status.
		/// </summary>
		/// <param name="filename"></param>
		internal bool LaunchServerInstall(string filename)
		{
			// Errors from starting the process are logged, and anything else, including a failing
			// DELETE, is swallowed. The result comes from File.Exists, or in testing from whether
			// m_TestingException is still null.
			try 
			{
				if (m_testing) 
				{
					// In testing, an empty name or a message starting with no update found counts
					// as a failed launch.
					if (String.IsNullOrEmpty(filename) || filename.ToLower().StartsWith("no update found"))
					{
						m_TestingException = new Exception("LaunchServerInstall failed with file " + filename);
					}
					else 
					{
						Form testForm = new Form();
						testForm.Text = "Launch server install here - " + filename;
						testForm.Show();
						Thread.Sleep(5000);
						testForm.Close();
					}
				}
				else 
				{
					try 
					{
						if (File.Exists(filename)) 
						{
							log.Info("Launching file " + filename);
                            Process launcher = new Process();
                            ProcessStartInfo info = new ProcessStartInfo();
                            // The process gets the bare file name with its folder as working
                            // directory.
                            info.FileName = System.IO.Path.GetFileName(filename);
                            info.WorkingDirectory = System.IO.Path.GetDirectoryName(filename);
                            launcher.StartInfo = info;
                            launcher.Start();	
						}
					}
					catch(Exception ex) 
					{
						log.Error(ex.Message, ex);
					}
				}

				// The DELETE on the catalog's .notify resource runs after every attempt, even when
				// the file was missing.
				HttpRequestResponse notify = new HttpRequestResponse(m_urls.MSU_CATALOG + ".notify", "DELETE");
				notify.SendRequest();
			}
			catch(Exception)
			{
				// ignore
			}

			return File.Exists(filename) || (m_testing && m_TestingException == null);
		}
        #endregion

		#region Event handlers


		/// <summary>
		/// The dialog's Cancel runs the full teardown, stopping the downloader and workers as well
		/// as closing the window.
		/// </summary>
		private void frmPrgrsBar_Cancel(object sender, ProgressBarEventArgs e) {
			CancelProgressDialog();
		}

		#endregion

		#region Worker methods

		/// <summary>
		/// Create the workers and start the process
		/// </summary>
		/// <param name="WebShareUrl"></param>
		private void CreateWorkers(string WebShareUrl) 
		{
			//Perform the actual Download
			if (isClient || WebShareUrl.IndexOf("/updatefile?") > 0)
			{
				fdl = new Drarovik.Software.Networking.FileDownloader();
				fdl.DownloadProgressChanged += new EventHandler<Drarovik.Software.Networking.FileDownloadProgressChangedEventArgs>(SoftwareUpdate_DownloadProgress);
				fdl.DownloadStatusChanged += new EventHandler<Drarovik.Software.Networking.FileDownloadStatusChangedEventArgs>(SoftwareUpdate_DownloadChanged);
				fdl.DownloadCompleted += new EventHandler<Drarovik.Software.Networking.FileDownloadCompletedEventArgs>(SoftwareUpdate_DownloadComplete);

				worker = new BackgroundWorker();
				worker.DoWork += new DoWorkEventHandler(worker_DoWork);
				worker.WorkerSupportsCancellation = true;
				// Reset before the worker starts, so CheckForSoftwareUpdate's wait cannot pass
				// before the download has begun.
				downloadEnded.Reset();
				worker.RunWorkerAsync(WebShareUrl);
			}
			else 
			{
				// start worker to watch the progress meter
				indicator = new BackgroundWorker();
				indicator.DoWork += new DoWorkEventHandler(indicator_DoWork);
				indicator.WorkerSupportsCancellation = true;
				// The indicator path never resets downloadEnded, so the caller's wait returns at
				// once.
				indicator.RunWorkerAsync(WebShareUrl);						
			}
		}

		/// <summary>
		/// Handler for setting up and controlling the download thread
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void worker_DoWork(object sender, DoWorkEventArgs e) 
		{
			try 
			{
				// Downloads into the folder named by the TEMP environment variable.
				fdl.Download(e.Argument.ToString(),
					System.Environment.GetEnvironmentVariable("TEMP"));
			}
			catch (Exception ex) 
			{
				CancelProgressDialog();
				log.Error(ex.Message, ex);
				// The as cast keeps an InstallRequiredException for CheckForSoftwareUpdate; any
				// other failure leaves installRequired null and is only logged.
				installRequired = ex as InstallRequiredException;
			}
			finally
			{
				// Set on every exit, so the caller's wait always ends.
				downloadEnded.Set();
			}
		}

		/// <summary>
		/// Starts the worker thread to watch progress only. Should only run on server.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void indicator_DoWork(object sender, DoWorkEventArgs e) 
		{
			// this should be running on the server only
			if (isClient) return;
			
			try
			{
				try
				{
					// A response may carry several XML status documents back to back, each
					// starting with <?. The loop splits them, updates the dialog, and stops on
					// COMPLETE, cancellation or end of stream.
					string pollUrl = e.Argument.ToString();

					HttpBase http = new HttpBase(null, null, null, -1);
					WebRequest req = http.CreateWebRequest(pollUrl, true, true);
					WebResponse resp = req.GetResponse();

					// A non-XML reply ends polling at once; the outer finally still closes the
					// dialog.
					if (!resp.ContentType.Equals("application/xml")) 
					{
						resp.Close();
						return;
					}

					bool completed = false;
					do
					{
						StreamReader reader = new StreamReader(resp.GetResponseStream());
						
						// Check for update complete - done if "complete" or catalog name w/no available updates
						string current = null;
						string buffer = "";
						string status = "";
						try
						{
							do 
							{
								// docStart is the index of a new document's <? in this line, or -1
								// when there is none or the stream has ended.
								int docStart = -1;
								current = reader.ReadLine();
								if (current != null)
								{
									docStart = current.IndexOf("<?");	// there may be more than xml doc response per line
								}

								// Cancellation arrives either through CancelAsync or through
								// CancelProgressDialog setting indicator to null.
								if (indicator == null || indicator.CancellationPending) 
									break;

								// A <? after the start of the line always ends the buffered
								// document with the text before it. A <? at the very start ends it
								// only when the buffer is longer than the line, e.g. a whole
								// buffered document followed by a line opening with <?xml.
								if ((docStart > -1 && buffer.Length > current.Length) || docStart > 0)
								{
									int pct = UpdateStatusWithMessage(buffer + current.Substring(0, docStart));
								
									status = ExtractStatus(buffer + current.Substring(0, docStart));
									// Without a percentage in the message the bar moves forward by
									// 2, and it wraps to 0 once past 100.
									Percentage = (pct < 0) ? Percentage + 2 : pct;
								
									if (!String.IsNullOrEmpty(status) && status.ToUpper().Equals("COMPLETE"))
									{
										// On COMPLETE the finished document stays in buffer for
										// the processing after the loop.
										buffer = buffer + current.Substring(0, docStart);
										break;
									}
									else 
									{
										// reset buffer
										buffer = current.Substring(docStart);
									}
								}
								else
								{
									// Lines without a new document are appended, and so is the
									// final null at end of stream, which adds nothing.
									buffer = buffer + current;
								}
								if (Percentage > 100) Percentage = 0;	// if we run into this too long, reset...
							} while (!String.IsNullOrEmpty(current) && (indicator != null && !indicator.CancellationPending));
						}
						finally
						{
							// Closes this response on every exit from reading, including
							// cancellation and exceptions; a fresh response is opened below when
							// polling continues.
							resp.Close();		// Close the response object
						}

						if (indicator != null && !indicator.CancellationPending) 
						{
							// The last buffered document decides the outcome: its message updates
							// the label, any path it names goes to LaunchServerInstall, and a
							// missing or COMPLETE status ends polling.
							UpdateStatusWithMessage(buffer);
							LaunchServerInstall(ExtractFilename(buffer));
							
							status = ExtractStatus(buffer);
							completed = (String.IsNullOrEmpty(status) || status.ToUpper().Equals("COMPLETE"));
							if (!completed)
							{
								// update ready in headers after reopening new response
								resp = http.CreateWebRequest(pollUrl, true, true).GetResponse();
							}
						}
					} while (!completed && (indicator != null && !indicator.CancellationPending));
				}
				catch (Exception ex) 
				{
					// Polling failures are stored in m_TestingException and logged rather than
					// raised, so CheckForSoftwareUpdate does not see them.
					m_TestingException = ex;
					log.Error(ex.Message, ex);
				}
			}
			finally
			{
				// Always tears down the dialog, which also releases a modal ShowDialog waiting in
				// CheckForSoftwareUpdate.
				CancelProgressDialog();
			}
		}

		#region Progress bar handling
		
		public static string ExtractFilename(string xmlStatus)
		{
			string message = ExtractMessage(xmlStatus);
			if (String.IsNullOrEmpty(message)) return message;

			// The path runs from the space before the last :\ to the end, so Update found
			// C:\Temp\a.exe gives C:\Temp\a.exe. With no space the whole message is kept, and
			// without :\ the message is returned as is.
			int pos = message.LastIndexOf(@":\");
			if (pos > -1)
			{
				message = message.Substring(message.LastIndexOf(' ', pos) + 1);
			}
			return message;
		}

		public static string ExtractMessage(string xmlStatus)
		{
			string message = ExtractValue("message", xmlStatus);

			// With no message tag the whole input is returned, so callers see the raw text.
			if (String.IsNullOrEmpty(message)) return xmlStatus;

			// return it if reading in the contentdirectory for files
			if (message.StartsWith(Properties.Resources.IssuedNotify))
			{
				// The IssuedNotify prefix is replaced by the UpdateFound text, keeping the rest of
				// the message.
				message = Properties.Resources.UpdateFound +
					message.Substring(Properties.Resources.IssuedNotify.Length);
			}

			return message;
		}

		/// <summary>
		/// Shared by all instances; ExtractValue holds it for each extraction.
		/// </summary>
		static object m_lock = new object();

		/// <summary>
		/// Reads a tag's message text.  An easy method to avoid using the serializable classes for 
		/// package and response to avoid having two copies to maintain
		/// </summary>
		/// <param name="xmlStatus"></param>
		/// <returns></returns>
		public static string ExtractStatus(string xmlStatus)
		{
			return ExtractValue("status", xmlStatus);
		}

		/// <summary>
		/// Reads a tag's message text.  An easy method to avoid using the serializable classes for 
		/// package and response to avoid having two copies to maintain
		/// </summary>
		/// <param name="xmlStatus"></param>
		/// <returns></returns>
		private static string ExtractValue(string tagName, string xmlStatus)
		{
			lock (m_lock)
			{
				string theValue = null;

				if (String.IsNullOrEmpty(xmlStatus))
					return theValue;
		 
				// Plain text search, not XML parsing: the first <tag> and the next </tag> bound
				// the value. For status and <status>COMPLETE</status>, the value starts at 0+2+6=8
				// and spans 16-8=8 characters, COMPLETE. Empty input, a missing tag or a missing
				// close gives null.
				int start = xmlStatus.IndexOf("<" + tagName + ">");
				if (start > -1)
				{
					int end = xmlStatus.IndexOf("</" + tagName + ">", start);
					if (end > -1) 
					{
						// 2 is for length of < and >
						theValue = xmlStatus.Substring(start + 2 + tagName.Length, end - (start + 2 + tagName.Length));
					}
				}

				return theValue;
			}
		}

		/// <summary>
		/// Update status with message from the server
		/// </summary>
		/// <param name="message"></param>
		private int UpdateStatusWithMessage(string message) 
		{
			string status = ExtractMessage(message);
			// The label changes only when the message differs from the one shown.
			if (!String.IsNullOrEmpty(status) && !status.Equals(progress.ProgressLabel))
			{
				Label = status;
				// The percentage is read after the last period, minus the final character, so
				// Downloading.45% gives 45. Unparsable text, a repeated message or an empty one
				// returns -1.
				int last = status.LastIndexOf('.');
				if (last > -1 && last < status.Length)
				{
					try 
					{
						string pct = status.Substring(last + 1, status.Length-last-2);
						return Convert.ToInt32(pct);
					}
					catch (Exception) 
					{
						// not a number, ignore for now
					}
				}
			}
			return -1;
		}
		#endregion

		#region Cleanup
		/// <summary>
		/// Release resources
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this); 
		}
		
		private void Dispose(bool disposing)
		{
			// Teardown runs only the first time; the ini is disposed only on an explicit Dispose,
			// not from the finalizer.
			if (!disposed) 
			{
				CancelProgressDialog();
				if (disposing && ini != null)
				{
					ini.Dispose();
					ini = null;
				}
			}
			disposed = true;
		}

		~MediaSmartUpdater()
		{
			Dispose(false);
		}

		#endregion
		
		/// <summary>
		/// Handler for downloads complete.	 
		/// </summary>
		/// <param name="fdl"></param>
		/// <param name="args"></param>
		private void SoftwareUpdate_DownloadComplete(object fdl, Drarovik.Software.Networking.FileDownloadCompletedEventArgs args)
		{
			// close progress bar, open downloaded file to install
			CloseProgressDialog();
			// An empty, missing or zero-length file ends quietly, with no install and no
			// exception.
			if (args.Filename == null || args.Filename.Equals(String.Empty) || !File.Exists(args.Filename) || new System.IO.FileInfo(args.Filename).Length < 1) return;
			
			try 
			{
				try 
				{
					if (m_testing) 
					{
						Form testForm = new Form();
						testForm.Text = "Launch update file here...";
						testForm.Show();
						Thread.Sleep(5000);
						testForm.Close();
					}
					else 
					{
						log.Info("Launching file " + args.Filename);
                        Process launcher = new Process();
                        ProcessStartInfo info = new ProcessStartInfo();
                        info.FileName = System.IO.Path.GetFileName(args.Filename);
                        info.WorkingDirectory = System.IO.Path.GetDirectoryName(args.Filename);
                        launcher.StartInfo = info;
                        launcher.Start();					
					}
				}
				catch(Exception ex) 
				{
					log.Error(ex.Message, ex);
				}
			}
			finally 
			{
				// The finally always throws InstallRequiredException, even when the launch failed.
				// Before that it tears down the dialog and, on the server, clears the update flag.
				CancelProgressDialog();

				// reset any update-available flags
				if (!isClient) 
				{
					HttpRequestResponse notify = new HttpRequestResponse(m_urls.MSU_CATALOG + ".notify", "DELETE");
					notify.SendRequest();
				}

				// throw an "ask for update" exception since we won't be able to run any longer
				throw new InstallRequiredException("Update is required for connection. Launching installation.");
			}
		}

		/// <summary>
		/// Handle the progress bar text updates. Updates only happen
		/// when text is changed, not progress percentage.
		/// </summary>
		/// <param name="fdl"></param>
		/// <param name="args"></param>
		private void SoftwareUpdate_DownloadChanged(object fdl, Drarovik.Software.Networking.FileDownloadStatusChangedEventArgs args)
		{
			// A cancelled download below 95 percent becomes an InstallRequiredException. At 95 or
			// above, or for any other message, the message only updates the label.
			if (args == null || progress == null || progress.IsDisposed) return;
			if (args.Message.Equals(Properties.Resources.FileDownloaderCancelled) && 
				progress != null && !progress.IsDisposed &&
				(progress.ProgressPercentage < 95 )) 
			{
				throw new InstallRequiredException(Properties.Resources.FileDownloaderCancelled + " " + Properties.Resources.UpdateRequiredMessage);
			}
			else 
			{
				UpdateStatusWithMessage(args.Message);
				return;
			}
		}

		private void SoftwareUpdate_DownloadProgress(object fdl, Drarovik.Software.Networking.FileDownloadProgressChangedEventArgs args) 
		{
			if (args == null) return;		// we will always shortly get a more valid one...
			// Shown once: a dialog shown again from another worker thread for each block deadlocks
			// the window system.
			if (args.BytesReceived > 0 && progress == null)
			{
				ShowProgressDialog(false);
			}

			if (progress != null && !progress.IsDisposed) 
			{
				// Percentage marshals the value onto the dialog's thread.
				Percentage = args.ProgressPercentage;
			}
		}

		#region Progress bar manipulation
		/// <summary>
		/// Shows the progress dialog in a separate thread
		/// </summary>
		internal void ShowProgressDialog(bool modal)
		{
			ShowProgressDialog(modal, false);
		}

		internal void ShowProgressDialog(bool modal, bool hideCancel)
		{
			CreateProgressDialog();

			// Modal blocks the calling thread in ShowDialog; otherwise the dialog is shown from a
			// new BackgroundWorker thread and the caller continues. hideCancel applies only to the
			// modal case.
			if (modal)
			{
				if (hideCancel)
				{
					progress.HideCancel();
				}
				progress.ShowDialog();
			}
			else
			{
				BackgroundWorker showWorker = new BackgroundWorker();
				showWorker.DoWork += new DoWorkEventHandler(showWorker_DoWork);
				showWorker.RunWorkerAsync(progress);
			}
		}

		/// <summary>
		/// Event handler method loads and shows the frmProgressbar
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void showWorker_DoWork(object sender, DoWorkEventArgs e) {
			// Errors while showing are swallowed, so the worker thread ends quietly.
			try 
			{
				((frmProgressBar)e.Argument).ShowDialog(); 
			}
			catch(Exception){}
		}

		internal void CreateProgressDialog() 
		{
			try 
			{
				// An open dialog is reused, so repeated calls do not stack windows; a disposed one
				// is replaced.
				if (progress != null && !progress.IsDisposed) return;
			
				progress = new frmProgressBar();
				progress.Visible = false;
				progress.Cancel += new ProgressBarEventHandler(frmPrgrsBar_Cancel);
				progress.Text = Properties.Resources.HPSUStartedCaption;
				progress.ProgressLabel = Properties.Resources.HPSUStartedText;
				// The client replaces the started text with its own label.
				if (isClient)
				{ 
					progress.ProgressLabel = Properties.Resources.SoftwareUpdateProgressLabel; 
				}
			}
			catch (Exception e)
			{
				log.Error("Failed to open MediaSmartUpdate progress window.", e);
			}
		}

		internal void CloseProgressDialog() 
		{
			if (progress == null || progress.IsDisposed) return;

			// Off the UI thread, the call is re-run on the dialog's thread through Invoke, which
			// waits for it to finish.
			if (progress.InvokeRequired)
			{
				CloseProgressDialogCallback d = new CloseProgressDialogCallback(CloseProgressDialog);
				progress.Invoke(d, new object[] {});
			}
			else
			{
				// Holds the dialog's thread for three seconds, keeping the final label visible
				// that long. progress is then nulled, so the next CreateProgressDialog builds a
				// new dialog.
				Thread.Sleep(3000);
				
				progress.Close();
				progress.Dispose();
				progress = null;
			}			
		}

		private delegate void CloseProgressDialogCallback();
		
		private delegate void SetPercentageCallback(int pct);
		
		private void SetPercentageValue(int pct) 
		{
			Percentage = pct;
		}

		/// <summary>
		/// Reads 0 without a live dialog and ignores writes then. Writes from other threads go
		/// through Invoke and SetPercentageValue back to this setter on the UI thread.
		/// </summary>
		internal int Percentage 
		{
			get 
			{
				if (progress == null || progress.IsDisposed) return 0;
				return progress.ProgressPercentage;
			}
			set
			{
				if (progress == null || progress.IsDisposed) return;
				
				if (progress.InvokeRequired)
				{
					SetPercentageCallback d = new SetPercentageCallback(SetPercentageValue);
					progress.Invoke(d, new object[] {value});
				}
				else
				{
					progress.ProgressPercentage = value;
				}
			}
		}

		
		private delegate void SetLabelCallback(string text);
		
		private void SetLabelValue(string text) 
		{
			Label = text;
		}

		internal string Label 
		{
			get 
			{
				return progress.ProgressLabel;
			}
			// Uses the same marshalling as Percentage: off the UI thread the value returns here
			// through SetLabelValue.
			set
			{
				if (progress == null || progress.IsDisposed) return;
				
				if (progress.InvokeRequired)
				{
					SetLabelCallback d = new SetLabelCallback(SetLabelValue);
					progress.Invoke(d, new object[] {value});
				}
				else
				{
					progress.ProgressLabel = value;
				}
			}
		}

		/// <summary>
		/// Cancels any displayed dialog
		/// </summary>
		private delegate void CancelCallback();
		private void CancelProgressDialog() 
		{
			// Nothing is cancelled when no dialog is open. The checks repeat after Invoke re-runs
			// this method on the dialog's thread.
			if (progress == null || progress.IsDisposed) return;

			if (progress.InvokeRequired) 
			{
				try 
				{
					CancelCallback cancelCb = new CancelCallback(CancelProgressDialog);
					progress.Invoke(cancelCb, new object[] {});
				}
				catch (ObjectDisposedException) 
				{
					// ignore this exception
				}
			}
			else
			{
				try {
					if (fdl != null) 
					{
						// Sets the downloader's Cancel flag, requests cancellation of both workers
						// and drops all three references; the indicator loop stops on either the
						// pending flag or the null field.
						fdl.Cancel = true;
						fdl = null;
					}
					if (worker != null) 
					{
						worker.CancelAsync();
						worker = null;
					}
					if (indicator != null) 
					{
						indicator.CancelAsync();
						indicator = null;
					}
				}
				catch (Exception ex) 
				{
					log.Error(ex.Message, ex);
				}
				finally 
				{
					// The dialog closes even if cancelling threw.
					if (progress != null && !progress.IsDisposed) 
					{
						CloseProgressDialog();
					}
				}
			}
		}
		
		#endregion
		#endregion
	}

	#endregion
}
