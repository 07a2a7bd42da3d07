using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Text;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using DrataNia;

namespace DrataNia
{
    /// <summary>
    /// Reads and writes one settings file. The working section is cached in configData by Load,
    /// changed by the Set methods and written back by Save. Load, Save and UpdateVersion share one
    /// named mutex, so instances in other processes are serialized too.
    /// </summary>
    public class IniFile : IDisposable
    {
        public IniFile()
        {
            log = new HpAppLog();
            ConfigFileName = GetDefaultConfigFile();
        }

        public IniFile(IConfigChangeListener listener)
        {
            log = new HpAppLog();
            ConfigFileName = GetDefaultConfigFile();
            myListener = listener;
            ConfigChangeSource.AddConfigChangeListener(listener);
            myWatcher = new IniFileWatcher(ConfigFileName);
        }

        public IniFile(string section, bool client)
        {
            log = new HpAppLog();
            bRunningInClient = client;
            // section must not be null, since ToString is called on it.
            workingSection = section.ToString();
            // MCPSOffloader always ends up on the client file next to this assembly, even when
            // client is false.
            if (client && !section.Equals("MCPSOffloader"))
            { 
                ConfigFileName = GetDefaultClientConfigFile();
            } 
            else 
            {
                ConfigFileName = GetDefaultConfigFile();
            }

            if (section.Equals("MCPSOffloader"))
            {
                string codeBase = Assembly.GetExecutingAssembly().GetName().CodeBase;
                string loc = System.IO.Path.GetDirectoryName(new Uri(codeBase).LocalPath);

                //we are hardcoding the "MediaSmartClient.ini"
                ConfigFileName = loc + defaultClientIniFileName;
                if (!File.Exists(ConfigFileName))
                {
                    // Without the file next to the assembly the constructor fails rather than
                    // falling back to another location.
                    throw new Exception();
                }
            }
            else if (section.Equals("Login"))
            {
                //this is only called by the UI besides this class
                UpdateServerName();
            }

            // With an empty section nothing is loaded; set WorkingSection and call Load before
            // reading values.
            if (workingSection != null && !workingSection.Equals(string.Empty))
            {
                Load();
            }
        }

        public IniFile(string section, bool client, IConfigChangeListener listener)
            : this(section, client)
        {
            myListener = listener;
            ConfigChangeSource.AddConfigChangeListener(listener);
            // The chained constructor ran while myWatcher was still null, so the watcher is only
            // created here, for the final file name.
            myWatcher = new IniFileWatcher(ConfigFileName);
        }

        /// <summary>
        /// A system-wide named mutex, so it also serializes access by other processes that open the
        /// same name.
        /// </summary>
        static Mutex mutex = new Mutex(false, "DrataNia");

        string workingSection = string.Empty;
        HpAppLog log;

        private IConfigChangeListener myListener;
        private IniFileWatcher myWatcher;

	#region "File encodings"

	#region "UnmanagedFileStreamDetectEncoding Method"

	/// <summary>
	/// Checks the first bytes for a byte order mark. With no match, or when the file cannot be
	/// opened, it logs and returns Encoding.Default rather than throwing.
	/// </summary>
	private Encoding FileEncoding(string aFileName)
	{
        	// Use System.IO calls to determine
        	// BOM Byte Order Marks
		
		try
		{
			FileStream fileStream = new System.IO.FileStream(aFileName,FileMode.Open, FileAccess.Read, FileShare.Read); 
			if (fileStream.CanSeek)
			{
				byte[] unicodeBOM = new byte[4];
				// Bytes not read stay 0, so a file shorter than 4 bytes falls through to Default
				// unless its first bytes already form a mark.
				fileStream.Read(unicodeBOM,0,4);
				fileStream.Close();

		        	if ((unicodeBOM[0] == 239) && (unicodeBOM[1] == 187) && (unicodeBOM[2] == 191))
				{
					//UTF-8
					return System.Text.Encoding.UTF8;
				}
		        	else if ((unicodeBOM[0] == 255) && (unicodeBOM[1] == 254) && (unicodeBOM[2] == 0) && (unicodeBOM[3] == 0))
				{
					//UTF-32
					return System.Text.Encoding.UTF32;
				}
		        	else if ((unicodeBOM[0] == 255) && (unicodeBOM[1] == 254))
				{
					//Unicode
					return System.Text.Encoding.Unicode;
				}
		        	else if ((unicodeBOM[0] == 254) && (unicodeBOM[1] == 255))
				{
					//Unicode big endian
					return System.Text.Encoding.BigEndianUnicode;
				}
		        	else if ((unicodeBOM[0] == 0) && (unicodeBOM[1] == 0) && (unicodeBOM[2] == 254) && (unicodeBOM[3] == 255))
				{
					//UTF-32 big endian
					return new System.Text.UTF32Encoding(true, true);
				}
			}

			fileStream.Close();
			fileStream.Dispose();

		}
		catch(Exception e)
		{
			log.Error(e.Message,e);

		}

		//Byte Order appears to be Little Endian (least significant byte first)
		//found no BOM, return Default encoding (usually ANSI)
		return System.Text.Encoding.Default;
	}
	#endregion

	#endregion


	#region "INI file access"
	/// <summary>
	/// Collects key=value lines of every block whose header starts with "[section]" at column 0.
	/// The match is case sensitive. Keys are the text before the first '=' and values the rest,
	/// untrimmed. Lines starting with '=' or without one are skipped. A missing or unreadable file
	/// yields an empty table.
	/// </summary>
	private Hashtable GetPrivateProfileSection( string section, string fileName)
	{
		Hashtable hash = new Hashtable();

		try
		{
			Encoding encoding = FileEncoding(fileName);
			StreamReader sr = new StreamReader(fileName,encoding);
			
			String line;
	
			// Read the file into array
			
			bool bFound = false;
			while((line = sr.ReadLine()) != null) 
			{
				//Look for the section
				if (line.IndexOf("[") == 0)
				{
					if(line.IndexOf("[" + section + "]") == 0)
                    {
						bFound = true;
                    }
					else
					{
						bFound = false;
					}
				}

			    //if section found then look for key based on passed value
				if (bFound)
                {
					//see if the line has an = in it
					int location = line.IndexOf("=");
					if (location > 0)
					{
						string key = line.Substring(0,location);
						string val = line.Substring(location+1);
						
						// Added logic to remove old duplicate entries.
						if (hash.ContainsKey(key))
                        {
							// A key repeated later in the file, or in a later block with the same
							// header, overrides the earlier value.
							hash.Remove(key);
                        }
						
						//get the rest of the string after the = sign, this is the value
						hash.Add(key,val);
					}
                }
            }

            sr.Close();
        }
        catch (Exception e)
        {
			log.Error(e.Message,e);

        }

        return hash;
	}

	/// <summary>
	/// Parses the whole file for each single key.
	/// </summary>
	private string GetPrivateProfileString(string section, string key, string defaultVal, string fileName)
	{
	    //get the hashtable
		Hashtable sectionHash = GetPrivateProfileSection(section, fileName);

	    //get the value we ask for
		string retVal = defaultVal;
		if (sectionHash != null && sectionHash.ContainsKey(key))
        {
			retVal = (string)sectionHash[key];
		}

		return retVal;
	}
	#endregion

#region "Private INI file writing functions"
	/// <summary>
	/// Only string, int, long and bool are rendered; null and any other type become an empty string. bool
	/// is written as "True"/"False", which GetBoolean reads back as true/false.
	/// </summary>
	private string ValueString(Object val)
	{
		string strvalue=string.Empty;
		if (val != null)
		{
			if (val.GetType() == typeof(System.String))
				strvalue =(string) val;
			else if (val.GetType() == typeof(System.Int32))
				strvalue =((int) val).ToString();
			else if (val.GetType() == typeof(System.Int64))
				strvalue =((long) val).ToString();
			else if (val.GetType() == typeof(System.Boolean))
				strvalue = ((bool) val).ToString();
		}
		return strvalue;
	}
	
	/// <summary>
	/// Rewrites the file, keeping every other line as it was. Matching keys in the section are
	/// replaced in place, keys not yet present go right after the header, and a missing section is
	/// appended at the end. The file is re-encoded in the encoding it was read with. Errors are
	/// logged, not thrown.
	/// </summary>
	private void WriteWorkingSection(Hashtable data, string section, string fileName)
	{
		try
		{
            Encoding encoding = FileEncoding(fileName);
			StreamReader sr = new StreamReader(fileName, encoding);
	
			String line;
			
			//get the enter data into array list
			StringCollection processedKeys = new StringCollection();
			bool bFound = false;
			bool bSearch = false;
			List<String> destLines = new List<string>();
			int processedLine = 0;
			while((line = sr.ReadLine()) != null) 
			{
				//Look for the section
				if (line.IndexOf("[") == 0)
				{
					if(line.IndexOf("[" + section + "]") == 0)
					{
						// Only the first block with this header is edited; later blocks with the
						// same header are copied unchanged.
						if (!bSearch)
						{
							bFound = true;
							bSearch = true;
						}
						// Index just after the header line, e.g. a header read as the 4th line
						// sits at index 3, so new keys go in at 4.
						processedLine = destLines.Count + 1;
					}
					else
					{
						//our section has been found and processed
						//now insert the rest of the keys into that section if there are any
						if (bFound)
						{
							// All new keys are inserted at the same index, so their order in the
							// file follows no rule.
							foreach (string key in data.Keys)
							{
								if (! processedKeys.Contains(key))
									destLines.Insert(processedLine,string.Format("{0}={1}",key,ValueString(data[key])));
							}
							processedKeys.Clear();
							bFound = false;
						}
					}
				}
				
			    //if section found then find the value to replace
				if (bFound)
				{
					int location = line.IndexOf("=");
					if (location > 0)
					{
						string key = line.Substring(0,location);
						if (data.ContainsKey(key))
						{
							processedKeys.Add(key);
							line = string.Format("{0}={1}",key,ValueString(data[key]));
						}
					}
				}
				// Every source line is kept, replaced or not.
				destLines.Add(line);
			}

			//our section was the last one in the file, insert the rest of the keys into it
			if (bFound)
			{
				foreach (string key in data.Keys)
				{
					if (! processedKeys.Contains(key))
						destLines.Insert(processedLine,string.Format("{0}={1}",key,ValueString(data[key])));
				}
			}
			
			// bSearch is still false only when no header matched at all.
			if (!bSearch)
			{
				//specified section did not exist, add it
				destLines.Add(string.Format("[{0}]",section));
				foreach (string key in data.Keys)
				{
					destLines.Add(string.Format("{0}={1}",key,ValueString(data[key])));
				}

			}
			sr.Close();
			sr.Dispose();

			//write the whole file back out
            string tempFile = Path.GetTempFileName();
            using (StreamWriter writer = new StreamWriter(tempFile, false, encoding))
			{
				foreach (string sline in destLines)
				{
					writer.WriteLine(sline);
				}
                writer.Close();
                writer.Dispose();
                File.Copy(tempFile, fileName, true);
                File.Delete(tempFile);
            }
		}
		catch (Exception e)
		{
			log.Error(e.Message,e);
		}
	}
	
	/// <summary>
	/// Writing one key reads and rewrites the whole file.
	/// </summary>
	private void  WritePrivateProfileString( string section, string key, string value, string fileName)
	{
	    //wtire out a single key/value, use generic method
		Hashtable vals = new Hashtable(1);
		vals.Add(key,value);
		WriteWorkingSection(vals,section,fileName);
	}
		#endregion

	#region "Product and assembly versions"

	// Functions for updating user-visible product version and api version info : used by server and client initialization
	private const string defaultProductDir = "\\MellaDor\\IXVEVO MediaSmart Server";
	private const string defaultIniFileName = "\\IXVEVO MediaSmart Server.ini";
	private const string defaultClientIniFileName = "\\IXVEVO MediaSmart Client.ini";

	public string GetDefaultConfigFile()
	{
		return GetDefaultConfigFile(defaultIniFileName);
	}

	public string GetDefaultClientConfigFile()
	{
		return GetDefaultConfigFile(defaultClientIniFileName);
	}

	/// <summary>
	/// Lookup order: HP_CONF_FILE, used as a full path that ignores filename (server only); then
	/// HP_DATA_DIR plus filename (server only); then the per-user client copy (client only); then
	/// the product folder under Program Files if the file exists there; and finally the root of C:.
	/// </summary>
	private string GetDefaultConfigFile(string filename)
	{
		string installPath = null;
		if (bRunningInClient == false)
		{
            try
            {
                // Throwing here only jumps to the HP_DATA_DIR fallback below.
                installPath = Environment.GetEnvironmentVariable("HP_CONF_FILE");
                if (installPath == null || installPath == string.Empty)
                    throw new Exception();
            }
            catch
            {
                installPath = Environment.GetEnvironmentVariable("HP_DATA_DIR");
                if (installPath != null && installPath != string.Empty)
                    installPath = installPath + filename;
            }
		}

		if (installPath == null || installPath == string.Empty)
		{
			if (bRunningInClient)
				installPath = initClientIni(filename);

			string programPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

			// The program is not installed into c:\program files, it could be 
			// 1. the beta tester debug version:  under documents and settings\[user]\IXVEVO MSS Client
			// 2. the tester debug version : under MSS Server\Client on Server
			if (installPath == null || installPath == string.Empty)
			{
				if (File.Exists(programPath+defaultProductDir+filename))
					installPath = programPath+defaultProductDir+filename;
			}

			//last resort, just set to c:\
			if (installPath == null || installPath == string.Empty)
				installPath = "C:" + filename;
		}

        return installPath;
	}

	/// <summary>
	/// Gives each user a writable copy under LocalApplicationData. On first use it copies the file
	/// found next to this assembly. Returns null if neither file exists.
	/// </summary>
	private string initClientIni(string filename)
	{
		string installPath = null;

		//come here, we assume the program runs on Beta tester's Windows XP's
		//the program does not install the ini file but we need it for the program to run

		//first go to local application data, this is where we write files
		string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

		//create the MSS Client directory if it is not there
		if (!Directory.Exists(localAppData+defaultProductDir))
			Directory.CreateDirectory(localAppData+defaultProductDir);

		//if the file exists already for the current user, just use it
		if (File.Exists(localAppData+defaultProductDir+filename))
        {
			installPath = localAppData+defaultProductDir+filename;
        }
		else
		{
            string codeBase = Assembly.GetExecutingAssembly().GetName().CodeBase;
			string loc = System.IO.Path.GetDirectoryName(new Uri(codeBase).LocalPath);
			
			//now go to Program Files (left here in case future change)
			string programPath = loc + filename;

			//create a new file that has full path of local application date path of the new user
			string newPath = localAppData+defaultProductDir+filename;
			//if that file exists, we have to copy it for the user
			if (File.Exists(programPath))
			{
				File.Copy(programPath,newPath);
				installPath = newPath;
			}
		}
		return installPath;
	}
	#endregion
	#region "File and file version access"

	DateTime lastUpdateTime = DateTime.MinValue;

	public DateTime LastUpdateTime
	{
		get
		{
			try
			{
				// Only UnauthorizedAccessException is swallowed; in that case the previously read
				// time is returned.
				lastUpdateTime = System.IO.File.GetLastWriteTime(ConfigFileName);
			}
			catch(UnauthorizedAccessException)
			{
			}
			return lastUpdateTime;
		}
	}

	private string configFileName;
	public string ConfigFileName
	{
		set
		{
			// The watcher is only replaced when one already exists; instances built without a
			// listener never get one.
			if ((value!= configFileName)&&(myWatcher!= null))
			{
				myWatcher.Dispose();
				myWatcher = new IniFileWatcher(value);
			}
			configFileName = value;
		}
		get
		{
			return configFileName;	
		}
	}


	public string WorkingSection
	{
		set 
		{
			workingSection =  value;
		}
		get 
		{
            return workingSection;
		}
	}

	private void CheckInitialization()
	{
		if (configFileName == string.Empty)
		{
			throw new Exception("Internal error: missing file name");
		}
		if (workingSection == string.Empty)
		{
			throw new Exception("Internal error: missing section name");
		}
	}

	private string GetProductGUID()
	{
		string guid = RegistryHelper.GetStringValue("InstallGUID", null);
		if (string.IsNullOrEmpty(guid))
		{
			// Fallback install GUIDs for the client and the server.
			guid = bRunningInClient ? "{084AF11D-CF20-4fd3-AE25-BC655B467BEA}" : "{06BA2616-459A-4542-B3C2-8A53AB8C00CA}";
		}
		return guid;
	}

	/// <summary>
	/// Copies the server's name, when the registry holds it, into [Login] ServerName of this file.
	/// </summary>
	public void UpdateServerName()
	{
		string serverName = RegistryHelper.GetStringValue(KeyNames.REG_TRANSPORTSVR, "Name", null);
		if (string.IsNullOrEmpty(serverName))
			return;

		mutex.WaitOne();
		try
		{
			WritePrivateProfileString("Login", "ServerName", serverName, configFileName);
		}
		finally
		{
			mutex.ReleaseMutex();
		}
	}

	/// <summary>
	/// update  ProductVersion and SoftwareVersion fields in INI file
	/// </summary>
	public void UpdateVersion()
	{
        // Both fields get the same value: DisplayVersion from the uninstall key, or the assembly
        // version when that is absent. These writes go straight to the file, so configData holds
        // the old values until Load is called again.
        try
        {
            mutex.WaitOne();

            //if running in client, write the "ProductInfo" section
            //otherwise write the "Server" section
            string section = bRunningInClient ? "ProductInfo" : "Server";

            string softwareVersion = string.Empty;
            try
            {
                softwareVersion = RegistryHelper.GetStringValue(
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + GetProductGUID(), 
                    "DisplayVersion", 
                    GetAssemblySoftwareVersion()); 

                WritePrivateProfileString(section, "ProductVersion", softwareVersion,configFileName);
            }
            catch (Exception e)
            {
                string err = "Error updating [" + section + "] ProductVersion in " + configFileName + " - " + e.Message;
                log.Error(err);
            }

            try
            {
                // If reading the version threw above, this writes an empty SoftwareVersion.
                WritePrivateProfileString(section, "SoftwareVersion", softwareVersion, configFileName);
            }
            catch (Exception e)
			{
				string err = "Error updating [" + section + "] SoftwareVersion in " + configFileName + " - " + e.Message;
				log.Error(err);
			}

			if (bRunningInClient)
			{
				//also get the server's name from Registry, if it is available, we change it to remote x IP address	
				try
				{
                    // A missing key gives a null RegistryKey here, and the resulting exception is
                    // logged below.
                    RegistryKey regKey2 = Registry.LocalMachine.OpenSubKey(
                        "SOFTWARE\\Microsoft\\Windows Home Server\\Transport\\Server");

                    Object objAddr = regKey2.GetValue("Name");

                    //if IP address is not set in the Registry, the server is not set-up properly so quit
                    if (objAddr == null || objAddr.ToString() == "")
                    {
                        throw new Exception("server name is missing");
                    }

                    WritePrivateProfileString("Webshare", "LocalDomainUrl", objAddr.ToString(), configFileName);
                    
                    regKey2.Close();

				}
				catch (Exception e) 
				{
					//error getting server IP address from Registry, transport.dll has not run on Server yet
					string err = "Error updating [Webshare] LocalDomainUrl in " + configFileName + " from Registry key SOFTWARE\\Microsoft\\Windows Home Server\\Transport\\Server - " + e.Message;
					log.Error(err);
				}
			}
		}
        finally
        {
		    mutex.ReleaseMutex();
        }
	}

   /// <summary>
   /// Get all key/value pairs in one section
   /// </summary>
   /// <param name="section"></param>
   /// <returns></returns>
	public Hashtable GetAllEntries(string section)
	{
		// Reads the file directly, bypassing configData and the mutex.
		if (string.IsNullOrEmpty(section))
			section = workingSection;

		return GetPrivateProfileSection(section,configFileName);
	}

	/// <summary>
	/// Get the current product version from installed "ProductVersion" field.
	/// </summary>
	/// <returns></returns>
	public string GetProductVersion()
	{
        string productVersion = "";

        try
        {            
            //if running in client, the section is "ProductInfo"
            //otherwise it is the "Server" section
            string section = bRunningInClient ? "ProductInfo" : "Server";

            //get the Product Version from INI file
            productVersion = GetPrivateProfileString(section, "ProductVersion", "", configFileName);
        }
        catch
        {
        }

        if (string.IsNullOrEmpty(productVersion))
        {
            productVersion = RegistryHelper.GetStringValue(
                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + GetProductGUID(), 
                "DisplayVersion",
                "");
        }

        //if we get nothing back, the return 0.0.0
        if (!string.IsNullOrEmpty(productVersion))
        {
            return productVersion;
        }

        //bizarre case, every thing failed, returns 0.0.0
        return "0.0.0";
	}

	public string GetAssemblySoftwareVersion()
	{
		//get current executable installed true version
		//this is used to update ProductVersion and SoftwareVersion fields in INI file
		try
		{
			Assembly assembly = this.GetType().Assembly;
			return assembly.GetName(false).Version.ToString();
		}
		catch 
		{
			// Four-part fallback, unlike the "0.0.0" of GetProductVersion.
			return "0.0.0.0";
        }
	}



	#endregion

	#region "Get and set INI file values"
	// Temp storage for ini entries
	Hashtable configData = new Hashtable();

	/// <summary>
	/// Replaces the cache entirely; values set but not saved are lost. The cache is cleared before
	/// the check, so a failed check leaves it empty.
	/// </summary>
	public void Load()
	{
        mutex.WaitOne();
		try
		{
			configData.Clear();
			CheckInitialization();
			configData = GetPrivateProfileSection(workingSection,configFileName);
		}
        finally
        {
		    mutex.ReleaseMutex();
        }
	}

	public void Save()
	{
		// Checking before waiting lets a misconfigured instance fail without blocking on the
		// mutex.
		CheckInitialization();

        mutex.WaitOne();
		try
		{
			CheckInitialization();
			WriteWorkingSection(configData,workingSection,configFileName);
		}
        finally
        {
		    mutex.ReleaseMutex();
        }
	}

	#region "System events from programmatic change"
	public void FireConfigChangeEvents()
	{
		ConfigChangeSource.FireEvent(this);
	}
	#endregion

	/// <summary>
	/// Set methods change only the cache; nothing reaches the file until Save.
	/// </summary>
	public void SetString(string key, string val)
	{
		configData[key] = val;
	}

	public void SetBoolean(string key, bool val)
	{
		configData[key] = val;
	}	

	public void SetInt(string key, int val)
	{
		configData[key] = val;
	}

	public string GetString(string key)
	{
		return GetString(key, "");
	}

	public string GetString(string key, string defaultVal)
	{
        try
        {
            // Hashtable returns null for a missing key and never throws KeyNotFoundException. A
            // value stored as bool or int, by a Set method or a Get conversion, makes this cast
            // throw InvalidCastException.
            string o = (string)configData[key] ;
            if (o == null)
            {
                return defaultVal;
            }
            else
            {
                return o;
            }
        }
        catch (System.Collections.Generic.KeyNotFoundException)
        {
            return defaultVal;
        }
    }

	public bool GetBoolean(string key)
	{
		return GetBoolean(key, false);
	}

	public bool GetBoolean(string key, bool defaultVal)
	{
        try
        {
            bool b;
            object o = configData[key];
            if (o == null)
            {
                return defaultVal;
            }

            // Lazy conversion
            if (o.GetType() == typeof(string))
            {
                // Only "true", "yes" and "1", ignoring case, mean true; anything else, including
                // an empty value, is false.
                if(((string)o).Equals("true",StringComparison.InvariantCultureIgnoreCase) || 
                    ((string)o).Equals("yes",StringComparison.InvariantCultureIgnoreCase) || 
                    ((string)o).Equals("1",StringComparison.InvariantCultureIgnoreCase) ) 
                {
                    b = true;
                }
                else
                {
                    b = false;
                }
                // The parsed result replaces the text, so later reads skip parsing.
                configData[key] = b;
            }
            else
                b = ((bool)o);

            return b;
        }
        catch (System.Collections.Generic.KeyNotFoundException)
        {
            return defaultVal;
        }
    }

	public int GetInt(string key)
	{
		return GetInt(key,0);
	}

	public int GetInt(string key, int defaultVal)
	{
        try
        {        
            int i;
            object o = configData[key];
            if (o == null)
            {
                return defaultVal;
            }
            // Lazy conversion
            if (o.GetType() == typeof(string))
            {
                // Unparsable text, including an empty value from "Key=", throws FormatException or
                // OverflowException to the caller; the default only covers a missing key.
                i = int.Parse((string)o);
                configData[key] = i;
            }
            else
                i = Convert.ToInt32(o);

            return i;
        }
        catch (System.Collections.Generic.KeyNotFoundException)
        {
            return defaultVal;
        }
    }
    #region "Additional Type support"

    public long GetLong(string key)
    {
        return GetLong(key, 0);
    }

    public long GetLong(string key, long defaultVal)
    {
        try
        {
            long i;
            object o = configData[key];
            if (o == null)
            {
                return defaultVal;
            }
            // Lazy conversion
            if (o.GetType() == typeof(string))
            {
                i = long.Parse((string)o);
                configData[key] = i;
            }
            else
                i = Convert.ToInt64(o);

            return i;
        }
        catch (System.Collections.Generic.KeyNotFoundException)
        {
            return defaultVal;
        }
    }

    /// <summary>
    /// timestamp is milliseconds since the Unix epoch in UTC, e.g. 86400000 is 24 hours after it.
    /// The epoch has Kind Unspecified, which ToLocalTime treats as UTC.
    /// </summary>
    public static DateTime GetDateTime(long timestamp)
    {
        DateTime epoch1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        return epoch1970.AddMilliseconds(timestamp).ToLocalTime();
    }
    
    public static long GetTimeStamp(DateTime datetime)
    {
        DateTime epoch1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        // An Unspecified datetime is treated as local time by ToUniversalTime. The cast drops
        // fractions of a millisecond.
        return (long)(datetime.ToUniversalTime() - epoch1970).TotalMilliseconds;
    }
    #endregion
	#endregion
    #region IDisposable Members

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }

    private bool disposed = false;
    /// <summary>
    /// On the finalizer path nothing managed is touched; the listener and the watcher are released
    /// only from Dispose().
    /// </summary>
    private void Dispose(Boolean disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                if (myListener != null)
                {
                    ConfigChangeSource.RemoveConfigChangeListener(myListener);
                    myListener = null;
                }
                if (myWatcher != null)
                {
                    myWatcher.Dispose();
                    myWatcher = null;
                }

            }
        }
        disposed = true;
    }

    ~IniFile()
    {
        Dispose(false);
    }

    /// <summary>
    /// Set only by the (section, client) constructors, before the file name is resolved; the other
    /// constructors always resolve server paths.
    /// </summary>
    private bool bRunningInClient = false;
    #endregion

}

}
