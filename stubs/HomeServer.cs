// Stand-in for the home server that the client programs talk to; not the real server. It serves
// the update service's HTTP addresses on this machine and keeps the server's disk in the folder
// /NAME (/NAME:PORT on another port than 80), which the clients reach as \\NAME under
// MONO_IOMAP=all. Start: mono HomeServer.exe NAME [PORT [PID of the caller to stop with]]
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Web;
using DrataNia;

public static class HomeServer
{
    const string Service = "/MediaSmartUpdate/rest/";
    static string disk;
    static string settings;

    public static void Main(string[] args)
    {
        int port = args.Length > 1 ? int.Parse(args[1]) : 80;
        disk = "/" + args[0] + (port == 80 ? "" : ":" + port);
        Directory.CreateDirectory(Path.Combine(disk, "Music"));
        Directory.CreateDirectory(Path.Combine(disk, "Videos", "Recorded TV"));
        Directory.CreateDirectory(Path.Combine(disk, "Photos"));
        Directory.CreateDirectory(Path.Combine(disk, FileNames.HPSU_UPDATE_DIRECTORY));

        if (args.Length > 2)
        {
            // Started by another program (the tests) with its process id: stops when it ends.
            string caller = "/proc/" + int.Parse(args[2]);
            Thread watcher = new Thread(() =>
            {
                while (Directory.Exists(caller))
                    Thread.Sleep(1000);
                Environment.Exit(0);
            });
            watcher.IsBackground = true;
            watcher.Start();
        }

        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://*:" + port + "/");
        listener.Start();
        Console.WriteLine("Home server {0} serving on port {1}, disk {2}", args[0], port, disk);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            ThreadPool.QueueUserWorkItem(Handle, context);
        }
    }

    static void Handle(object state)
    {
        HttpListenerContext context = (HttpListenerContext)state;
        HttpListenerRequest request = context.Request;
        HttpListenerResponse response = context.Response;
        string path = request.Url.AbsolutePath;
        try
        {
            if (path == Service + "version")
                Reply(response, "application/xml", VersionList());
            else if (path == Service + "settings" && request.HttpMethod == "POST")
            {
                settings = new StreamReader(request.InputStream).ReadToEnd();
                Reply(response, "application/xml", settings);
            }
            else if (path == Service + "settings" && settings != null)
                Reply(response, "application/xml", settings);
            else if (path == Service + "interval")
                Reply(response, "text/plain", "OK");
            else if (path == Service + "interval/forceinterval")
                UpdateCheck(response);
            else if (path == Service + "catalog/updatefile")
                UpdateFile(response, request.QueryString["configuration"]);
            else if (path.StartsWith(Service + "catalog/files/"))
                SendPackage(request, response, Path.GetFileName(path));
            else if (path == Service + "catalog/" + FileNames.HPSU_NOTIFY_FILE && request.HttpMethod == "DELETE")
            {
                File.Delete(Path.Combine(disk, FileNames.HPSU_NOTIFY_FILE));
                Reply(response, "text/plain", "OK");
            }
            else
            {
                response.StatusCode = 404;
                Reply(response, "text/plain", "Not found");
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("{0} {1}: {2}", request.HttpMethod, request.Url, e);
            response.Abort();
        }
    }

    static void Reply(HttpListenerResponse response, string contentType, string body)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        response.ContentType = contentType;
        response.ContentLength64 = bytes.Length;
        response.OutputStream.Write(bytes, 0, bytes.Length);
        response.Close();
    }

    /// <summary>The [Server] section of the server's own settings file on its disk.</summary>
    static IniFile ServerSettings()
    {
        IniFile ini = new IniFile();
        ini.ConfigFileName = Path.Combine(disk, "IXVEVO MediaSmart Server.ini");
        ini.WorkingSection = Sections.SERVER;
        ini.Load();
        return ini;
    }

    /// <summary>The server's versions, as id/info pairs.</summary>
    static string VersionList()
    {
        IniFile ini = ServerSettings();
        StringBuilder xml = new StringBuilder("<?xml version=\"1.0\"?><versions>");
        foreach (string id in new string[] { KeyNames.SOFTWAREVERSION, KeyNames.BIOSVERSION, KeyNames.MODELNUMBER, KeyNames.SERIALNUMBER })
        {
            xml.AppendFormat("<version><id>{0}</id><info>{1}</info></version>",
                SecurityElement.Escape(id), SecurityElement.Escape(ini.GetString(id)));
        }
        return xml.Append("</versions>").ToString();
    }

    /// <summary>
    /// The newest package of the given type (file name "type-version.ext" in the update folder)
    /// that is newer than the given version, or null.
    /// </summary>
    static string NewestPackage(string type, string currentVersion)
    {
        Version newest = null;
        Version current;
        if (!Version.TryParse(currentVersion ?? "", out current))
            current = new Version(0, 0);
        string found = null;
        foreach (string file in Directory.GetFiles(Path.Combine(disk, FileNames.HPSU_UPDATE_DIRECTORY), type + "-*"))
        {
            Version version;
            string name = Path.GetFileNameWithoutExtension(file).Substring(type.Length + 1);
            if (Version.TryParse(name, out version) && version > current && (newest == null || version > newest))
            {
                newest = version;
                found = file;
            }
        }
        return found;
    }

    static string StatusDocument(string status, string message)
    {
        return "<?xml version=\"1.0\"?>\n<update-status><status>" + status + "</status><message>"
            + SecurityElement.Escape(message) + "</message></update-status>\n";
    }

    static void UpdateFile(HttpListenerResponse response, string configuration)
    {
        NameValueCollection values = HttpUtility.ParseQueryString(configuration ?? "");
        string type = values["type"] == "client" ? "client" : "server";
        string package = NewestPackage(type, values["SoftwareVersion"]);
        if (package == null)
        {
            Reply(response, "application/xml", StatusDocument("COMPLETE", "No update found"));
            return;
        }
        response.Redirect(Service + "catalog/files/" + Path.GetFileName(package));
        response.Close();
    }

    static void SendPackage(HttpListenerRequest request, HttpListenerResponse response, string name)
    {
        byte[] bytes = File.ReadAllBytes(Path.Combine(disk, FileNames.HPSU_UPDATE_DIRECTORY, name));
        int start = 0;
        string range = request.Headers["Range"];
        if (range != null && range.StartsWith("bytes="))
        {
            start = int.Parse(range.Substring(6).Split('-')[0]);
            if (start >= bytes.Length)
            {
                response.StatusCode = 416;
                response.Close();
                return;
            }
            response.StatusCode = 206;
            response.AddHeader("Content-Range", "bytes " + start + "-" + (bytes.Length - 1) + "/" + bytes.Length);
        }
        response.ContentType = "application/octet-stream";
        response.ContentLength64 = bytes.Length - start;
        response.OutputStream.Write(bytes, start, bytes.Length - start);
        response.Close();
    }

    /// <summary>
    /// The server's own update check, streamed as status documents; it ends with COMPLETE and the
    /// newest server package found, and marks an update as available.
    /// </summary>
    static void UpdateCheck(HttpListenerResponse response)
    {
        response.ContentType = "application/xml";
        response.SendChunked = true;
        StreamWriter writer = new StreamWriter(response.OutputStream, new UTF8Encoding(false));
        for (int percent = 20; percent < 100; percent += 20)
        {
            Thread.Sleep(500);
            writer.Write(StatusDocument("RUNNING", "Checking the catalog for updates." + percent + "%"));
            writer.Flush();
        }
        IniFile ini = ServerSettings();
        string package = NewestPackage("server", ini.GetString(KeyNames.SOFTWAREVERSION));
        if (package != null)
            File.WriteAllText(Path.Combine(disk, FileNames.HPSU_NOTIFY_FILE), package);
        writer.Write(StatusDocument("COMPLETE", package ?? "No update found"));
        writer.Flush();
        response.Close();
    }
}
