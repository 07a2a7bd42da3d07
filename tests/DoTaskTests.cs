/*
 * Runs DoTask.exe's entry point in this process through reflection, once for each task argument,
 * and drives its windows from a forms timer on the same thread. RunDoTask collects the text of
 * each message box and hands the visible main window to a callback until the callback reports
 * done. It closes leftover forms after a minute, then clears the settings listeners and forces
 * finalization so the next run starts fresh. Each test records a server name first. It then checks
 * what the task did by reading the client settings, the offloader file, the event log or the
 * server disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using norremex.branerex.psb.HomeServer.ControlCentre;
using Xunit;

public class DoTaskTests : TestBase
{
    /// <summary>
    /// Tests that change this file restore its shipped text in finally.
    /// </summary>
    static readonly string OffloaderIni = Path.Combine(BinDir, "IXVEVO MediaSmart Client.ini");

    /// <summary>
    /// Runs DoTask.exe's Main with the arguments on this thread. Message boxes are answered and
    /// returned; once the main window shows, act is called on each tick until it returns true.
    /// </summary>
    static List<string> RunDoTask(Func<DoTaskMain, bool> act, params string[] args)
    {
        List<string> messages = new List<string>();
        // With no callback the run counts as done, so the main window is left alone and only
        // message boxes and the deadline are handled.
        bool done = act == null;
        DateTime deadline = DateTime.Now.AddSeconds(60);
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        timer.Interval = 200;
        timer.Tick += delegate
        {
            // The open forms are copied first, because closing a form while enumerating would
            // change the collection.
            foreach (Form form in new List<Form>(OpenForms()))
            {
                // Message boxes are recognised by type name, and their text is read from a private
                // field before closing the box answers it.
                if (form.GetType().Name == "MessageBoxForm")
                {
                    messages.Add((string)Field(form, "msgbox_text"));
                    form.Close();
                }
                else if (form is DoTaskMain && form.Visible && !done)
                {
                    // The callback runs again on each tick while it returns false, which lets a
                    // test wait until a form has filled in its values.
                    done = act((DoTaskMain)form);
                }
                else if (DateTime.Now > deadline)
                {
                    form.Close();
                }
            }
        };
        timer.Start();
        try
        {
            // Main is static and non-public in DoTask.Program, so it is found by reflection;
            // Invoke blocks until its message loop ends.
            MethodInfo main = typeof(DoTaskMain).Assembly.GetType("DoTask.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            main.Invoke(null, new object[] { args });
            // Waits without handling messages, while the download dialog's own thread may still be
            // closing it: Mono's window system can deadlock two threads that both handle messages.
            System.Threading.Thread.Sleep(300);
        }
        finally
        {
            // Stopping the timer in finally keeps a Main that throws from leaving the timer firing
            // into the next test.
            timer.Stop();
            timer.Dispose();
        }
        // Drops the run's settings listeners and frees its named mutex, as the end of the process would.
        object listeners = typeof(DrataNia.IniFile).Assembly.GetType("DrataNia.ConfigChangeSource")
            .GetField("listeners", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        lock (listeners)
            ((System.Collections.IList)listeners).Clear();
        GC.Collect();
        GC.WaitForPendingFinalizers();
        return messages;
    }

    /// <summary>
    /// Returns the first MDI child of the given type, or null when the task opened none.
    /// </summary>
    static T Child<T>(DoTaskMain main) where T : Form
    {
        foreach (Form child in main.MdiChildren)
        {
            if (child is T)
                return (T)child;
        }
        return null;
    }

    /// <summary>Clicks after the current timer tick, so that a message box it opens is answered.</summary>
    static void Click(Form form, string button)
    {
        form.BeginInvoke((MethodInvoker)(() => ((Button)Field(form, button)).PerformClick()));
    }

    [Fact]
    public void BadArgumentsShowTheirMessageAndExit()
    {
        // One argument gives the usage message, and a task without a "cc_" style prefix is
        // rejected.
        Assert.Equal(new[] { "Insufficient parameters. Usage: DoTask.exe <user type> <prefix>_<task>" }, RunDoTask(null, "user"));
        Assert.Equal(new[] { "Invalid parameters." }, RunDoTask(null, "user", "mcpc"));
        RecordServerName(ServerName);
        // Even with a server recorded, an unknown task name after the prefix is rejected.
        Assert.Equal(new[] { "Invalid parameters." }, RunDoTask(null, "user", "cc_nosuch"));
    }

    [Fact]
    public void DiscoveryRecordsTheServerNameOrEndsWithNoServer()
    {
        RecordServerName(ServerName);
        RunDoTask(null, "user", "cc_photos");
        // A run with a recorded server leaves that name in the Login section.
        Assert.Equal(ServerName, ClientSection("Login").GetString("ServerName"));

        // With both the client settings and the transport registry key removed, discovery has
        // nothing to go on, so the run ends with a single message.
        File.Delete(ClientIniPath);
        Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(TransportKey, false);
        List<string> messages = RunDoTask(null, "user", "cc_music");
        Assert.Equal(new[] { "No home server was found on the network." }, messages);
    }

    [Fact]
    public void NewerClientPackageIsDownloadedIntoTempAtStart()
    {
        RecordServerName(ServerName);
        // A seeded random body makes any partial or wrong copy fail the byte comparison.
        byte[] content = new byte[200000];
        new Random(2).NextBytes(content);
        string package = Path.Combine(ServerDisk, DrataNia.FileNames.HPSU_UPDATE_DIRECTORY, "client-99.0.exe");
        File.WriteAllBytes(package, content);
        string download = Path.Combine(Environment.GetEnvironmentVariable("TEMP"), "client-99.0.exe");
        try
        {
            // The download is launched before the task starts, and DoTask ends for its install.
            bool started = false;
            Assert.Empty(RunDoTask(main => started = true, "user", "cc_mcpc"));
            // The callback never ran and no message box showed, so the main window never became
            // visible.
            Assert.False(started);
            Assert.Contains("Launching file " + download, EventLogText("MediaSmart Server Software Update"));
            // The copy in TEMP must match the server package byte for byte.
            Assert.Equal(content, File.ReadAllBytes(download));
        }
        finally
        {
            File.Delete(package);
        }
    }

    [Fact]
    public void McpcDoneSavesEnableOrDisableAndCancelKeepsTheSettings()
    {
        RecordServerName(ServerName);
        // The shipped text is kept so that finally can restore the file for other tests.
        string shipped = File.ReadAllText(OffloaderIni);
        try
        {
            RunDoTask(main =>
            {
                MCPCSetting mcpc = Child<MCPCSetting>(main);
                ((RadioButton)Field(mcpc, "rdEnable")).Checked = true;
                // Done with Enable checked stores Enabled, RemapDrive and the server name in the
                // offloader section.
                Click(mcpc, "btnMCPDone");
                return true;
            }, "user", "cc_mcpc");
            DrataNia.IniFile offloader = ClientSection("MCPSOffloader");
            Assert.True(offloader.GetBoolean("Enabled"));
            Assert.True(offloader.GetBoolean("RemapDrive"));
            Assert.Equal(ServerName, offloader.GetString("ServerName"));

            bool shownEnabled = false;
            RunDoTask(main =>
            {
                MCPCSetting mcpc = Child<MCPCSetting>(main);
                // The label reads "<offload location>" until the form has loaded the path, so the
                // callback returns false and is tried again on the next tick.
                if (((Label)Field(mcpc, "lblMCPPath")).Text == "<offload location>")
                    return false;
                shownEnabled = ((RadioButton)Field(mcpc, "rdEnable")).Checked;
                ((RadioButton)Field(mcpc, "rdDisable")).Checked = true;
                Click(mcpc, "btnMCPDone");
                return true;
            }, "user", "cc_mcpc");
            Assert.True(shownEnabled);
            offloader = ClientSection("MCPSOffloader");
            // The default of true shows that Enabled is written out as false, not merely left
            // missing.
            Assert.False(offloader.GetBoolean("Enabled", true));
            Assert.Equal("", offloader.GetString("ServerName"));

            // The file text after Done is kept so the Cancel run can be shown to write nothing.
            string saved = File.ReadAllText(OffloaderIni);
            string shown = null;
            bool shownDisabled = false;
            RunDoTask(main =>
            {
                MCPCSetting mcpc = Child<MCPCSetting>(main);
                shown = ((Label)Field(mcpc, "lblMCPPath")).Text;
                if (shown == "<offload location>")
                    return false;
                shownDisabled = ((RadioButton)Field(mcpc, "rdDisable")).Checked;
                Click(mcpc, "btnMCPCancel");
                return true;
            }, "user", "cc_mcpc");
            // The path shown is the server's recorded TV share, built from the recorded name.
            Assert.Equal(@"\\" + ServerName + @"\Videos\Recorded TV", shown);
            Assert.True(shownDisabled);
            Assert.Equal(saved, File.ReadAllText(OffloaderIni));
        }
        finally
        {
            File.WriteAllText(OffloaderIni, shipped);
        }
    }

    [Fact]
    public void SoftwareUpdateShowsTheServersVersionsAndItsButtonsClose()
    {
        RecordServerName(ServerName);
        // These server settings supply the four values the update form must show.
        SetServerSettings("[Server]\nSoftwareVersion=1.2.0.0\nBIOSVersion=BIOS-7\nModel=MS-100\nSerial=SN12345\n");
        string[] shown = null;
        // Each button gets a fresh run with the same expectations.
        foreach (string button in new[] { "btnDone", "btnCancel" })
        {
            List<string> messages = RunDoTask(main =>
            {
                UpdateSoftwareSetting update = Child<UpdateSoftwareSetting>(main);
                shown = Array.ConvertAll(new[] { "lblSoftwareUpdate", "lblBioisNumber", "lblProductNumber", "lblSerialNumber" },
                    label => ((Label)Field(update, label)).Text);
                Click(update, button);
                return true;
            }, "user", "cc_softwareupdate");
            // Neither button may raise a message box.
            Assert.Empty(messages);
            Assert.Equal(new[] { "1.2.0.0", "BIOS-7", "MS-100", "SN12345" }, shown);
        }
    }

    [Fact]
    public void ItunesDoneCopiesTheLibraryToTheServer()
    {
        RecordServerName(ServerName);
        string music = CopyTestMusic();
        RunDoTask(main =>
        {
            Click(Child<iTuneSetting>(main), "btniTuneDone");
            return true;
        }, "user", "cc_itunes");
        string user = Path.Combine(ServerDisk, "Music", Environment.MachineName, Environment.UserName);
        // The server keeps the client's full path below the machine folder, so the expected file
        // is the machine folder joined directly to the source path.
        Assert.Equal("ID3 second track", File.ReadAllText(Path.Combine(ServerDisk, "Music", Environment.MachineName) + Path.Combine(music, "Media", "second.mp3")));
        Assert.True(File.Exists(Path.Combine(user, "Road Trip.m3u")));
        Assert.True(File.Exists(Path.Combine(user, "Library.xml")));
    }

    [Fact]
    public void ShareTasksRunUpToTheShellAndClose()
    {
        RecordServerName(ServerName);
        // Share tasks open their share through the shell and end without any message box.
        Assert.Empty(RunDoTask(null, "user", "cc_videos"));
    }

    [Fact]
    public void WebshareOpensTheSettingsAddressAndLoginCloses()
    {
        RecordServerName(ServerName);
        // The browser is the host's: Mono here cannot hand an address to one.
        Assert.Equal(new[] { "Cannot find the specified file" }, RunDoTask(null, "user", "cc_webshare"));
        // The login task ends without any message box.
        Assert.Empty(RunDoTask(null, "user", "cc_login"));
    }

    [Fact]
    public void PressingTheHeaderLeavesTheWindowOpen()
    {
        RecordServerName(ServerName);
        bool open = false;
        RunDoTask(main =>
        {
            // Calls the header and taskbar mouse-down handlers directly, with a left press at
            // 10,10, since there is no real pointer to press.
            foreach (string handler in new[] { "lblItuneHeader_MouseDown", "pnlItuneTaskbar_MouseDown" })
                typeof(DoTaskMain).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(main, new object[] { main, new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0) });
            // Read before Cancel closes the window.
            open = main.Visible && !main.IsDisposed;
            Click(Child<MCPCSetting>(main), "btnMCPCancel");
            return true;
        }, "user", "cc_mcpc");
        Assert.True(open);
    }
}
