/*
 * Covers the settings file class, change notification, registry helpers, event log entries, HTTP
 * requests, address building, account listing and service start type. Settings tests write a
 * section, save it and read it through a fresh instance. They also check how Save rewrites lines
 * in place and how text converts to numbers, booleans and epoch times. Registry tests give each
 * test a key of its own and delete it on dispose, and the monitor tests count change callbacks
 * under two filters. The remaining tests prepare server files, environment or registry values and
 * check what the helpers read back.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.ServiceProcess;
using System.Threading;
using DrataNia;
using Microsoft.Win32;
using Xunit;

public class IniFileTests : TestBase
{
    [Fact]
    public void ClientSectionIsSavedAndReadBack()
    {
        IniFile webshare = ClientSection("Webshare");
        // A value holding angle brackets, a colon and slashes must come back unchanged.
        webshare.SetString("HomeURL", "https://<serverName>/Webshare/");
        webshare.SetInt("MaxUpload", 12);
        webshare.SetBoolean("Enabled", true);
        webshare.Save();

        IniFile again = ClientSection("Webshare");
        Assert.Equal("https://<serverName>/Webshare/", again.GetString("HomeURL"));
        Assert.Equal(12, again.GetInt("MaxUpload"));
        Assert.True(again.GetBoolean("Enabled"));
        Assert.Equal("en-US", ClientSection("Language").GetString("culture"));
    }

    [Fact]
    public void SavingKeepsOtherLinesAndAddsMissingKeysAndSections()
    {
        File.WriteAllText(ServerConfFile, "; comment\n[Server]\nModel=M1\n[email]\ntype=none\n");
        IniFile server = new IniFile();
        server.WorkingSection = "Server";
        server.Load();
        server.SetString("Model", "M2");
        server.SetString("Serial", "S9");
        // Save changes Model where it stands, adds the new Serial key at the top of its section,
        // and leaves the comment and the other sections alone.
        server.Save();
        IniFile tab = new IniFile();
        tab.WorkingSection = "Tab";
        tab.SetString("Show", "1");
        // A section the file lacks is appended at the end together with its keys.
        tab.Save();

        Assert.Equal(new[] { "; comment", "[Server]", "Serial=S9", "Model=M2", "[email]", "type=none", "[Tab]", "Show=1" },
            File.ReadAllLines(ServerConfFile));
        // GetAllEntries reads another section without switching WorkingSection.
        Hashtable email = server.GetAllEntries("email");
        Assert.Equal("none", email["type"]);
    }

    [Fact]
    public void ValuesConvertFromText()
    {
        // N appears twice, and the expected 43 shows that the later line wins.
        File.WriteAllText(ServerConfFile, "[Tab]\nA=Yes\nB=1\nC=no\nN=42\nBad=x\nL=86400000\nN=43\n");
        IniFile tab = new IniFile();
        tab.WorkingSection = "Tab";
        tab.Load();
        Assert.True(tab.GetBoolean("A"));
        Assert.True(tab.GetBoolean("B"));
        // "Yes" and "1" read as true; "no" reads as false even when the default is true.
        Assert.False(tab.GetBoolean("C", true));
        Assert.True(tab.GetBoolean("Missing", true));
        Assert.Equal(43, tab.GetInt("N"));
        Assert.Equal(43L, tab.GetLong("N"));
        Assert.Equal(7, tab.GetInt("Missing", 7));
        Assert.Equal(86400000L, tab.GetLong("L"));
        // 86400000 fits in an int, so GetInt and GetLong agree.
        Assert.Equal(86400000, tab.GetInt("L"));
        tab.Save();
        // A save and reload keeps the long value intact.
        tab.Load();
        Assert.Equal(86400000L, tab.GetLong("L"));
        // Text that is not a number throws rather than falling back to a default.
        Assert.Throws<FormatException>(() => tab.GetInt("Bad"));
        // Loading with an empty section name throws a plain Exception.
        Assert.Throws<Exception>(() => new IniFile { WorkingSection = "" }.Load());
    }

    [Fact]
    public void TimeStampsAreMillisecondsSinceTheEpoch()
    {
        // 86400000 milliseconds is exactly one day, so the result is one day after the epoch in
        // UTC, and GetTimeStamp turns it back into the same count.
        DateTime day = IniFile.GetDateTime(86400000);
        Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), day.ToUniversalTime());
        Assert.Equal(86400000L, IniFile.GetTimeStamp(day));
    }

    [Fact]
    public void VersionsAndTheServerNameAreRecordedInTheClientFile()
    {
        RecordServerName("homeserver");
        IniFile info = ClientSection("ProductInfo");
        info.UpdateVersion();
        // Reloads so the asserts read what UpdateVersion wrote to the file.
        info.Load();

        Assert.Equal(info.GetAssemblySoftwareVersion(), info.GetString("SoftwareVersion"));
        Assert.Equal(info.GetString("ProductVersion"), info.GetProductVersion());
        Assert.Equal("homeserver", ClientSection("Login").GetString("ServerName"));
        // Recording the server name also fills in Login's ServerName and Webshare's
        // LocalDomainUrl.
        Assert.Equal("homeserver", ClientSection("Webshare").GetString("LocalDomainUrl"));
    }

    [Fact]
    public void OffloaderSettingsLiveInTheFileBesideTheAssembly()
    {
        IniFile offloader = ClientSection("MCPSOffloader");
        // The offloader section is read from the file beside the binaries, not from the client
        // settings file.
        Assert.Equal(Path.Combine(BinDir, "IXVEVO MediaSmart Client.ini"), Path.GetFullPath(offloader.ConfigFileName));
        Assert.False(offloader.GetBoolean("Enabled", true));
    }
}

public class ConfigChangeTests : TestBase
{
    class Listener : IConfigChangeListener
    {
        public int Changes;

        public void ConfigChanged(ConfigChangeEvent ce)
        {
            // Interlocked is used because notifications can arrive on a thread other than the
            // test's.
            Interlocked.Increment(ref Changes);
        }
    }

    [Fact]
    public void ListenerHearsWhenTheFileChanges()
    {
        Listener listener = new Listener();
        using (IniFile watched = new IniFile("HPSU", true, listener))
        {
            // The pause gives the watcher time to start before the file is written.
            Thread.Sleep(1000);
            IniFile writer = ClientSection("HPSU");
            writer.SetString("msu-ndays", "1w");
            writer.Save();
            Assert.True(WaitFor(() => listener.Changes > 0, 10000));
        }
    }

    [Fact]
    public void FireConfigChangeEventsTellsTheListener()
    {
        Listener listener = new Listener();
        using (IniFile settings = new IniFile("HPSU", true, listener))
        {
            // The listener is notified even though the file has not changed.
            settings.FireConfigChangeEvents();
            Assert.True(WaitFor(() => listener.Changes > 0, 10000));
        }
    }
}

public class RegistryHelperTests : TestBase, IDisposable
{
    // Mono keeps a deleted key's handle, so each test takes a key of its own.
    readonly string Key = @"Software\HomeServerClientTests-" + Guid.NewGuid().ToString("N");

    public void Dispose()
    {
        // Passing false means a key that is already gone raises no error.
        Registry.LocalMachine.DeleteSubKeyTree(Key, false);
    }

    [Fact]
    public void ValuesAndKeysAreReadAndWritten()
    {
        RegistryHelper.SetStringValue(Key, "Name", "value");
        RegistryHelper.SetBoolValue(Key, "Flag", true);
        // Writing below Child creates that subkey.
        RegistryHelper.SetIntValue(Key + @"\Child", "Count", 2);

        Assert.Equal("value", RegistryHelper.GetStringValue(Key, "Name", null));
        Assert.True(RegistryHelper.GetBoolValue(Key, "Flag", false));
        // The stored integer 2 reads back as true.
        Assert.True(RegistryHelper.GetBoolValue(Key + @"\Child", "Count", false));
        // Name holds a string, so GetIntValue falls back to its default of 5.
        Assert.Equal(5, RegistryHelper.GetIntValue(Key, "Name", 5));
        // Subkeys come back as full paths from the root key; both sides are lower-cased so that
        // the case of the returned name does not matter.
        Assert.Equal(new[] { (Key + @"\Child").ToLower() }, Array.ConvertAll(RegistryHelper.GetSubkeys(Key), k => k.ToLower()));
        Assert.Contains("Flag", RegistryHelper.GetValueNames(Key));
        Assert.True(RegistryHelper.KeyExists(Key));
        Assert.False(RegistryHelper.KeyExists(Key + @"\Missing"));
        // A missing key gives null, not an empty array.
        Assert.Null(RegistryHelper.GetSubkeys(Key + @"\Missing"));

        RegistryHelper.DelteteValue(Key, "Name");
        // Once deleted, the value reads back as the given default.
        Assert.Equal("gone", RegistryHelper.GetStringValue(Key, "Name", "gone"));
    }

    [Fact]
    public void MonitorKeyRaisesRegChangedUntilStopped()
    {
        int changes = 0, keyChanges = 0;
        RegistryHelper.SetStringValue(Key, "Name", "value");
        RegistryHelper.SetBoolValue(Key, "Flag", true);
        // The first monitor starts at once, while the one created with the Key filter and false
        // waits for Start.
        RegistryMonitor monitor = RegistryHelper.MonitorKey(Key, delegate { Interlocked.Increment(ref changes); });
        RegistryMonitor keyMonitor = RegistryHelper.MonitorKey(Key, delegate { Interlocked.Increment(ref keyChanges); },
            RegChangeNotifyFilter.Key, false);
        RegistryHelper.SetStringValue(Key, "Name", "first");
        Assert.True(WaitFor(() => changes == 1, 5000));

        keyMonitor.Start();
        Thread.Sleep(500);
        // Creating a subkey is heard once by the Key-filter monitor and not at all by the first
        // monitor.
        RegistryHelper.SetIntValue(Key + @"\Child", "Count", 1);
        Thread.Sleep(1000);
        Assert.Equal(1, changes);
        Assert.Equal(1, keyChanges);

        monitor.Stop();
        keyMonitor.Stop();
        // After Stop, further writes raise nothing.
        RegistryHelper.SetStringValue(Key, "Name", "second");
        Thread.Sleep(1000);
        Assert.Equal(1, changes);
    }
}

public class HpAppLogTests : TestBase
{
    [Fact]
    public void ErrorEntriesCarryTheExceptionDetails()
    {
        HpAppLog log = new HpAppLog("HpAppLogTests");
        log.Error("Copy failed", new InvalidOperationException("disk full"));
        string text = EventLogText("HpAppLogTests");
        // The entry puts the message first, then "Exception:" with the exception type, then
        // "Message:" and its text, with each heading followed by a newline.
        Assert.Contains("Copy failed\nException:", text);
        Assert.Contains("System.InvalidOperationException", text);
        Assert.Contains("Message:\ndisk full", text);
    }
}

public class HttpTests : TestBase
{
    [Fact]
    public void GetPostAndDeleteReachTheServer()
    {
        string settings = "http://" + ServerName + "/MediaSmartUpdate/rest/settings";
        new HttpRequestResponse("<s>1</s>", "text/xml", settings).SendRequest();
        // The body posted with a content type is stored, and the one-address constructor issues a
        // GET that returns it.
        Assert.Equal("<s>1</s>", new HttpRequestResponse(settings).SendRequest());

        File.WriteAllText(Path.Combine(ServerDisk, FileNames.HPSU_NOTIFY_FILE), "");
        // With "DELETE" as the second argument, the request removes the server's notify file.
        new HttpRequestResponse("http://" + ServerName + "/MediaSmartUpdate/rest/catalog/.notify", "DELETE").SendRequest();
        Assert.False(File.Exists(Path.Combine(ServerDisk, FileNames.HPSU_NOTIFY_FILE)));

        // An unknown path surfaces as a WebException.
        Assert.Throws<WebException>(() => new HttpRequestResponse("http://" + ServerName + "/nothing").SendRequest());
    }

    [Fact]
    public void RequestsCarryBasicCredentialsAndTheProxy()
    {
        HttpBase http = new HttpBase("user", "secret", "proxy.example", 3128);
        NameValueCollection headers = new NameValueCollection();
        headers.Add("X-Test", "1");
        // With a body and no method, the request is a POST with the form content type; the given
        // headers are moved onto the request, which leaves the collection empty.
        HttpWebRequest post = http.CreateWebRequest("http://server.example/a", null, headers, "x=1", null, true);

        Assert.Equal("POST", post.Method);
        Assert.Equal("application/x-www-form-urlencoded", post.ContentType);
        Assert.Equal("1", post.Headers["X-Test"]);
        Assert.Empty(headers);
        Assert.Equal("secret", post.Credentials.GetCredential(new Uri("http://server.example/a"), "Basic").Password);
        // The proxy address is built from the given host and port.
        Assert.Equal(new Uri("http://proxy.example:3128/"), ((WebProxy)post.Proxy).Address);

        // A null user and an empty proxy host give a GET with no credentials.
        HttpWebRequest get = new HttpBase(null, null, "", 0).CreateWebRequest("http://server.example/a", false, false);
        Assert.Equal("GET", get.Method);
        Assert.Null(get.Credentials);
        // An explicit method is used as given.
        Assert.Equal("PUT", http.CreateWebRequest("http://server.example/a", "PUT", null, null, null, false).Method);
    }
}

public class URLsTests : TestBase
{
    [Fact]
    public void AddressesComeFromTheHostTheSettingsAndTheVersionList()
    {
        SetServerSettings("[Server]\nSoftwareVersion=1.2\nBIOSVersion=B 7\nModel=M1\nSerial=S1\n");
        File.WriteAllText(ServerConfFile, "[Webshare]\nDomainUrl=https://home.example\n");
        URLs urls = new URLs(ServerName);

        Assert.Equal("http://" + ServerName + "/MediaSmartUpdate/rest/interval/forceinterval?progress=true&exec=false", urls.MSU_FORCE_UPDATE_CHECK);
        Assert.Equal("http://" + ServerName + "/MediaSmartUpdate/rest/settings", urls.MSU_SETTINGS);
        // The Webshare address comes from DomainUrl in the server config, with "/Webshare"
        // appended.
        Assert.Equal("https://home.example/Webshare", urls.WEBSHARE);
        Assert.Equal("http://" + ServerName + "/MediaSmartUpdate/rest/catalog/updatefile?configuration="
            + System.Web.HttpUtility.UrlEncode("SoftwareVersion=1.2&BIOSVersion=B 7&Model=M1&Serial=S1"), urls.MSU_INSTALL_DOWNLOADED);
        // Without a host, the addresses use localhost.
        Assert.Equal("http://localhost/MediaSmartUpdate/rest/catalog/", new URLs().MSU_CATALOG);
        // A server that does not answer the version list gives no entries.
        Assert.Equal("http://" + ServerName + "/off/MediaSmartUpdate/rest/catalog/updatefile?configuration=",
            new URLs(ServerName + "/off").MSU_INSTALL_DOWNLOADED);
    }
}

public class WHSUserTests : TestBase
{
    [Fact]
    public void HouseholdAccountsAndTheAdministratorComeFromTheAccountList()
    {
        string accounts = Path.Combine(Root, "accounts.txt");
        // Lines are pipe-separated, with the name first, the full name second and the groups last.
        // Only the second and third lines are expected back, and each excluded line differs from
        // these in its groups, its third or fourth field, or its name.
        File.WriteAllText(accounts,
            "Owner|Owner Account|2|0|Administrators\n" +
            "mary|Mary Ann Lee|1|0|Users,Windows Home Server Users\n" +
            "tom|Tom|1|0|Windows Home Server Users\n" +
            "old|Old Account|1|2|Windows Home Server Users\n" +
            "Guest||0|0|Windows Home Server Users\n" +
            "other|Other User|1|0|Users\n");
        // NETAPI32_ACCOUNTS points the account lookup at this file.
        Environment.SetEnvironmentVariable("NETAPI32_ACCOUNTS", accounts);
        string tomKey = KeyNames.REG_MSWHSUSERS + @"\tom";
        RegistryHelper.SetStringValue(tomKey, KeyNames.REG_LASTNAME, "Jones");
        RegistryHelper.SetBoolValue(tomKey, KeyNames.REG_ISREMOTE, true);
        // The third line's registry last name, its remote flag and its place in ServerLoginNames
        // are expected to show up as its LastName and IsManager.
        File.WriteAllText(ServerConfFile, "[Webshare]\nServerLoginNames=tom,Owner\n");
        try
        {
            WHS_UserInfo[] users = WHSUser.WHSUsers();

            Assert.Equal(new[] { "mary", "tom" }, Array.ConvertAll(users, u => u.Name));
            Assert.Equal("Mary Ann", users[0].FirstName);
            // The full name splits at its last space: the words before it are the first name.
            Assert.Equal("Lee", users[0].LastName);
            Assert.False(users[0].IsManager);
            Assert.Equal("", users[1].FirstName);
            Assert.Equal("Jones", users[1].LastName);
            Assert.True(users[1].IsManager);
            // The administrator is the account in the Administrators group.
            Assert.Equal("Owner", WHSUser.Adminstrator);
            Assert.False(WHSUser.IsWHSUser("other"));
        }
        finally
        {
            Registry.LocalMachine.DeleteSubKeyTree(tomKey, false);
        }
    }
}

public class HPServiceControllerTests : TestBase
{
    [Fact]
    public void StartTypeIsDisabledWhenTheServiceManagerCannotBeReached()
    {
        // In this setup the lookup for this service gives Disabled.
        Assert.Equal(ServiceStartMode.Disabled, HPServiceController.GetServiceStartType("Agent"));
    }
}
