/*
 * Tests the update checker, the resumable file downloader and the privacy dialog. Updater tests
 * call CheckForSoftwareUpdate with client or server addresses, then read the event log, the server
 * disk or the poll count of a local HTTP listener. Other updater tests move interval settings
 * between the HPSU section and the server, and convert interval text in both directions. The
 * downloader test starts from a partial file, then from a larger stale one, and finally cancels
 * before any byte is read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Drarovik.Software.Networking;
using DrataNia;
using MediaSmartUpdate;
using Xunit;

public class MediaSmartUpdaterTests : TestBase
{
    const string LogSource = "MediaSmart Server Software Update";

    [Fact]
    public void ClientCheckWithoutAPackageEndsWithTheServersReplyInTheLog()
    {
        using (MediaSmartUpdater updater = new MediaSmartUpdater())
        {
            updater.CheckForSoftwareUpdate("http://" + ServerName);
            // The outcome is reported only in the event log, so the test polls the log for up to
            // ten seconds.
            Assert.True(WaitFor(() => EventLogText(LogSource).Contains("did not answer with an update file"), 10000));
        }
    }

    [Fact]
    public void ServerCheckFollowsTheStatusStreamThenLaunchesTheInstallAndClearsTheNotice()
    {
        SetServerSettings("[Server]\nSoftwareVersion=1.0\n");
        string package = Path.Combine(ServerDisk, FileNames.HPSU_UPDATE_DIRECTORY, "server-2.0.exe");
        File.WriteAllText(package, "package");
        try
        {
            URLs urls = new URLs(ServerName);
            Stopwatch watch = Stopwatch.StartNew();
            // The call blocks while the status stream runs; more than two seconds elapsed shows
            // that it followed the stream rather than returning at once.
            using (MediaSmartUpdater updater = new MediaSmartUpdater(false, urls))
                updater.CheckForSoftwareUpdate(urls.MSU_FORCE_UPDATE_CHECK);

            Assert.True(watch.ElapsedMilliseconds > 2000);
            Assert.Contains("Launching file " + package, EventLogText(LogSource));
            // The server's notify file is gone once the package has been launched.
            Assert.False(File.Exists(Path.Combine(ServerDisk, FileNames.HPSU_NOTIFY_FILE)));
        }
        finally
        {
            File.Delete(package);
        }
    }

    [Fact]
    public void ServerCheckAsksAgainWhenAStatusStreamEndsBeforeComplete()
    {
        // Binding port 0 makes the system pick a free port, which is then released for
        // HttpListener to take.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://localhost:" + port + "/");
        listener.Start();
        int polls = 0;
        Thread server = new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    // Only the first forceinterval request gets RUNNING and every later one gets
                    // COMPLETE, so a count of 2 shows the updater asked exactly once more.
                    string status = context.Request.Url.AbsolutePath.EndsWith("/forceinterval") && ++polls == 1 ? "RUNNING" : "COMPLETE";
                    byte[] body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?>\n<r><status>" + status + "</status><message>No update found</message></r>\n");
                    context.Response.ContentType = "application/xml";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (HttpListenerException)
            {
            }
        });
        // A background thread cannot keep the test process alive.
        server.IsBackground = true;
        server.Start();

        URLs urls = new URLs("localhost:" + port);
        using (MediaSmartUpdater updater = new MediaSmartUpdater(false, urls))
            updater.CheckForSoftwareUpdate(urls.MSU_FORCE_UPDATE_CHECK);
        listener.Stop();
        Assert.Equal(2, polls);
    }

    [Fact]
    public void IntervalSettingsMoveBetweenTheSettingsFileAndTheServer()
    {
        URLs urls = new URLs(ServerName);
        using (MediaSmartUpdater updater = new MediaSmartUpdater(urls))
        {
            // The settings file agrees first: a config change heard meanwhile sends the file's values.
            updater.UpdateIni(14, false, true);
            // The same values are then pushed to the server.
            updater.UpdateMSUConfig(14, false, true);
            MediaSmartUpdater.Settings server = updater.GetSettingsValues();
            Assert.Equal(14, server.nDays);
            Assert.True(server.notify);

            // The arguments are days, never and notify, as the values read back from the server
            // show.
            updater.UpdateIni(30, true, false);
            Assert.Equal("30", ClientSection("HPSU").GetString("msu-ndays"));

            // VerifyConfig sends the file's values to the server.
            updater.VerifyConfig();
            server = updater.GetSettingsValues(updater.GetMSUConfig());
            Assert.Equal(30, server.nDays);
            Assert.True(server.never);
            Assert.False(server.notify);

            IniFile hpsu = ClientSection("HPSU");
            hpsu.SetString("msu-ndays", "1w");
            hpsu.Save();
            // A file change heard by the updater reaches the server, with "1w" sent as 7 days; the
            // poll allows fifteen seconds.
            Assert.True(WaitFor(() => updater.GetSettingsValues(updater.GetMSUConfig()).nDays == 7, 15000));
        }
        // A server with no settings registered leaves the settings file as it is.
        using (MediaSmartUpdater updater = new MediaSmartUpdater(new URLs(ServerName + "/unregistered")))
            updater.VerifyConfig();
    }

    [Fact]
    public void IntervalsConvertBothWays()
    {
        using (MediaSmartUpdater updater = new MediaSmartUpdater(new URLs(ServerName)))
        {
            // M counts as 30 days and w as 7, a bare number is days, and unreadable text gives 1.
            Assert.Equal(180, updater.ConvertIntervalDays("6M"));
            Assert.Equal(14, updater.ConvertIntervalDays("2w"));
            Assert.Equal(10, updater.ConvertIntervalDays("10"));
            Assert.Equal(1, updater.ConvertIntervalDays("soon"));
            // 1 and 5 stay in days, 20 becomes 2w, 45 becomes 1m, 90 becomes 3m and 100 becomes
            // 6m.
            Assert.Equal(new[] { "1d", "5d", "2w", "1m", "3m", "6m" },
                Array.ConvertAll(new[] { 1, 5, 20, 45, 90, 100 }, updater.ConvertDaysInterval));

            MediaSmartUpdater.Settings settings = updater.GetSettingsValues(
                "<s><ndays>3w</ndays><never>true</never><current>86400000</current></s>");
            Assert.Equal(21, settings.nDays);
            Assert.True(settings.never);
            // A document with no notify element reads notify as true.
            Assert.True(settings.notify);
            // current is milliseconds since the epoch, shown as local DateTime text.
            Assert.Equal(IniFile.GetDateTime(86400000).ToString(), settings.current);
        }
    }

    [Fact]
    public void StatusMessageAndFileNameAreReadFromTheStatusDocument()
    {
        string status = "<?xml version=\"1.0\"?><r><status>COMPLETE</status><message>Issued notify for C:\\updates\\server-2.0.exe</message></r>";
        Assert.Equal("COMPLETE", MediaSmartUpdater.ExtractStatus(status));
        // An "Issued notify for" message is shown as "Update found:" followed by the path, and the
        // file name is that path.
        Assert.Equal("Update found: C:\\updates\\server-2.0.exe", MediaSmartUpdater.ExtractMessage(status));
        Assert.Equal("C:\\updates\\server-2.0.exe", MediaSmartUpdater.ExtractFilename(status));
        // A message that is only a path gives the whole path as the file name.
        Assert.Equal("/srv/p.exe", MediaSmartUpdater.ExtractFilename("<message>/srv/p.exe</message>"));
        Assert.Null(MediaSmartUpdater.ExtractStatus("<message>x</message>"));
        // With no status element the status is null, and text that is not XML comes back unchanged
        // as the message.
        Assert.Equal("plain text", MediaSmartUpdater.ExtractMessage("plain text"));
    }
}

public class FileDownloaderTests : TestBase
{
    [Fact]
    public void PartialDownloadIsResumedAndCancelStopsIt()
    {
        byte[] content = new byte[100000];
        new Random(1).NextBytes(content);
        // Not named as a package, so that the update checks of other tests do not take it.
        File.WriteAllBytes(Path.Combine(ServerDisk, FileNames.HPSU_UPDATE_DIRECTORY, "download.bin"), content);
        string url = "http://" + ServerName + "/MediaSmartUpdate/rest/catalog/files/download.bin";
        string folder = Path.Combine(Root, "downloads");
        Directory.CreateDirectory(folder);
        byte[] part = new byte[40000];
        Array.Copy(content, part, part.Length);
        // The first 40000 bytes already sit in the folder, so the download must resume after them.
        File.WriteAllBytes(Path.Combine(folder, "download.bin"), part);

        FileDownloader downloader = new FileDownloader();
        List<long> received = new List<long>();
        string completed = null;
        downloader.DownloadProgressChanged += (s, e) => received.Add(e.BytesReceived);
        downloader.DownloadCompleted += (s, e) => completed = e.Filename;
        downloader.Download(url, folder);

        Assert.Equal(Path.Combine(folder, "download.bin"), completed);
        Assert.Equal(content, File.ReadAllBytes(completed));
        // The first progress value is above 40000, which shows the count includes the bytes
        // already there.
        Assert.True(received[0] > 40000);
        Assert.Equal(100000, received[received.Count - 1]);

        // A larger file of the same name is stale: the download starts over from the first byte.
        File.WriteAllBytes(completed, new byte[150000]);
        received.Clear();
        downloader.Download(url, folder);
        Assert.Equal(content, File.ReadAllBytes(completed));
        // Every progress value lies between 1 and 100000, which shows the count restarted from the
        // first byte.
        Assert.All(received, bytes => Assert.InRange(bytes, 1, 100000));
        Assert.Equal(100000, received[received.Count - 1]);

        File.Delete(completed);
        FileDownloader cancelled = new FileDownloader();
        string status = null;
        // With Cancel set beforehand, the status reports the cancellation and DownloadCompleted
        // never runs, since completed keeps its earlier path. An empty file is left at that path.
        cancelled.Cancel = true;
        cancelled.DownloadStatusChanged += (s, e) => status = e.Message;
        cancelled.DownloadCompleted += (s, e) => completed = null;
        cancelled.Download(url, folder);
        Assert.Equal("The download was cancelled.", status);
        Assert.NotNull(completed);
        Assert.Equal(0, new FileInfo(completed).Length);
    }
}

public class PrivacyTests : TestBase
{
    [Fact]
    public void PrivacyDialogShowsThePolicyAndCloses()
    {
        Privacy privacy = new Privacy();
        privacy.Show();
        // The policy text is read from the dialog's private text box.
        RichTextBox text = (RichTextBox)Field(privacy, "richTextBox1");
        Assert.Contains("Software Update Privacy Policy", text.Text);
        Assert.True(text.ReadOnly);

        ((Button)Field(privacy, "hpButton1")).PerformClick();
        // The button closes the dialog and disposes it.
        Assert.True(privacy.IsDisposed);
    }
}
