using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DrataNia;
using Microsoft.Win32;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Puts every test run in its own folders (settings, music, event log, TEMP, the server's
/// settings file) and starts one home-server stand-in for the whole run.
/// </summary>
public abstract class TestBase
{
    public const string TransportKey = @"SOFTWARE\Microsoft\Windows Home Server\Transport\Server";

    public static readonly string Root = Path.Combine(Path.GetTempPath(), "hsclient-tests-" + Process.GetCurrentProcess().Id);
    public static readonly string BinDir = AppDomain.CurrentDomain.BaseDirectory;
    public static readonly string EventLogDir = Path.Combine(Root, "eventlog");
    public static readonly string ServerConfFile = Path.Combine(Root, "server.ini");

    static Process server;
    static int port;

    static TestBase()
    {
        // One process hosts what the programs spread over several, with many waits on pool threads.
        ThreadPool.SetMinThreads(64, 64);
        ServicePointManager.DefaultConnectionLimit = 100;
        Directory.CreateDirectory(Path.Combine(Root, "temp"));
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
        Environment.SetEnvironmentVariable("XDG_MUSIC_DIR", Path.Combine(Root, "Music"));
        Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + EventLogDir);
        Environment.SetEnvironmentVariable("TEMP", Path.Combine(Root, "temp"));
        Environment.SetEnvironmentVariable("HP_CONF_FILE", ServerConfFile);
        File.WriteAllText(ServerConfFile, "[Webshare]\nDomainUrl=https://home.example\n");
        EventHandler cleanUp = delegate
        {
            if (server != null && Directory.Exists(ServerDisk))
                Directory.Delete(ServerDisk, true);
            Registry.LocalMachine.DeleteSubKeyTree(TransportKey, false);
        };
        AppDomain.CurrentDomain.ProcessExit += cleanUp;
        AppDomain.CurrentDomain.DomainUnload += cleanUp;
    }

    protected TestBase()
    {
        // A fresh copy of the client settings for every test, as a new user would get it.
        string clientIni = ClientIniPath;
        if (File.Exists(clientIni))
            File.Delete(clientIni);
        Registry.LocalMachine.DeleteSubKeyTree(TransportKey, false);
    }

    public static string ClientIniPath
    {
        get
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "MellaDor", "IXVEVO MediaSmart Server", "IXVEVO MediaSmart Client.ini");
        }
    }

    /// <summary>
    /// The name the clients use for the stand-in server, started on first use; it stops when this
    /// process ends.
    /// </summary>
    public static string ServerName
    {
        get
        {
            if (server == null)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                ProcessStartInfo start = new ProcessStartInfo("mono",
                    "\"" + Path.Combine(BinDir, "..", "stubs", "HomeServer.exe") + "\" localhost " + port + " " + Process.GetCurrentProcess().Id);
                start.UseShellExecute = false;
                server = Process.Start(start);
                WaitFor(delegate
                {
                    try
                    {
                        new WebClient().DownloadString("http://localhost:" + port + "/MediaSmartUpdate/rest/interval");
                        return true;
                    }
                    catch (WebException)
                    {
                        return false;
                    }
                }, 20000);
            }
            return "localhost:" + port;
        }
    }

    /// <summary>The stand-in server's disk, reached by the clients as \\ServerName.</summary>
    public static string ServerDisk
    {
        get { return "/" + ServerName; }
    }

    public static void SetServerSettings(string text)
    {
        File.WriteAllText(Path.Combine(ServerDisk, "IXVEVO MediaSmart Server.ini"), text);
    }

    public static void RecordServerName(string name)
    {
        RegistryHelper.SetStringValue(TransportKey, "Name", name);
    }

    public static IniFile ClientSection(string section)
    {
        return new IniFile(section, true);
    }

    /// <summary>Puts the test iTunes library and its music under this user's music folder.</summary>
    public static string CopyTestMusic()
    {
        string music = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
        string data = Path.Combine(BinDir, "data", "Music");
        foreach (string file in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
        {
            string copy = music + file.Substring(data.Length);
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy, true);
        }
        return music;
    }

    /// <summary>Every event log entry written so far under the given source.</summary>
    public static string EventLogText(string source)
    {
        string folder = Path.Combine(EventLogDir, "Application");
        string text = "";
        if (Directory.Exists(folder))
        {
            foreach (string file in Directory.GetFiles(folder))
            {
                string entry = File.ReadAllText(file).Replace("\0", "");
                if (entry.Contains("Source: " + source + "\n"))
                    text += entry + "\n";
            }
        }
        return text;
    }

    /// <summary>Pumps this thread's window messages until the condition holds.</summary>
    public static bool WaitFor(Func<bool> condition, int timeoutMs)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition())
        {
            if (watch.ElapsedMilliseconds > timeoutMs)
                return false;
            Application.DoEvents();
            Thread.Sleep(50);
        }
        return true;
    }

    /// <summary>
    /// Waits without pumping this thread's messages, while another thread runs a window: Mono's
    /// window system can deadlock two threads that both handle messages.
    /// </summary>
    public static bool WaitQuietly(Func<bool> condition, int timeoutMs)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition())
        {
            if (watch.ElapsedMilliseconds > timeoutMs)
                return false;
            Thread.Sleep(100);
        }
        return true;
    }

    public static IEnumerable<Form> OpenForms()
    {
        foreach (Form form in Application.OpenForms)
            yield return form;
    }

    public static object Field(object target, string name)
    {
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }
}

