/*
 * Tests the connector assembly: how playlists are compared, how the cache manager keeps its
 * settings and errors, and how the remoting host form behaves. The analyser tests build client
 * playlists in memory and server playlists from "name;path" lines, then check which tracks and
 * playlists the server lacks. The cache manager tests go through the client settings file. The
 * connector test runs the host form's message loop, and a timer on that same thread calls the
 * remoted cache manager before ending the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Windows.Forms;
using norremex.branerex.psb.HomeServer.SI.ConnectorSink;
using norremex.branerex.psb.HomeServer.SI.HPHSConnector;
using Xunit;

public class PlaylistAnalyserTests : TestBase
{
    /// <summary>
    /// Builds a playlist with one track per given path, kept in order; with no paths the track list
    /// stays empty.
    /// </summary>
    static PlayList Playlist(string name, params string[] tracks)
    {
        PlayList playlist = new PlayList();
        playlist.Name = name;
        foreach (string track in tracks)
            playlist.Tracks.Add(new Track(track));
        return playlist;
    }

    [Fact]
    public void ClientTracksAndPlaylistsMissingOnTheServerAreFound()
    {
        List<PlayList> client = new List<PlayList> {
            Playlist("Library", @"C:\Music\a.mp3", @"C:\Music\b.mp3"),
            Playlist("Jazz", @"C:\Music\a.mp3"),
            Playlist("Rock", @"C:\Music\b.mp3") };
        // The server copy of a.mp3 sits under \\server\Music\PC\C\Music, so expecting only b.mp3
        // to be missing shows that client drive paths are matched against that shared form.
        List<PlayList> server = Analyser.ConstructPlayLists(new[] {
            @"Library;\\server\Music\PC\C\Music\a.mp3", @"Jazz;\\server\Music\PC\C\Music\a.mp3", "Old" });

        List<string> tracks, playlists;
        Analyser.AnalysePlayLists(client, server, out tracks, out playlists);

        Assert.Equal(new[] { @"C:\Music\b.mp3" }, tracks);
        // Library is listed although the server has one, because its tracks differ; Rock is listed
        // because the server has no playlist of that name.
        Assert.Equal(new[] { "Library", "Rock" }, playlists);
    }

    [Fact]
    public void ComparisonRules()
    {
        Assert.Empty(Analyser.ConstructPlayLists(null));
        // With a,b,b against b the expected result still keeps one b, so this is not a plain set
        // difference.
        Assert.Equal(new[] { "a", "b" }, Analyser.GetDiffStrings(new List<string> { "a", "b", "b" }, new List<string> { "b" }));
        // CompareLibraryPlayLists returns true when the pair differs: two nulls count as equal,
        // and a client Library against a null server one counts as different.
        Assert.False(Analyser.CompareLibraryPlayLists(null, null));
        Assert.True(Analyser.CompareLibraryPlayLists(Playlist("Library"), null));
        Assert.True(Analyser.CompareLibraryPlayLists(Playlist("Library", "C:\\a"), Playlist("Library", "C\\a", "C\\b")));
        // A server path matches when it ends in the client path with the drive colon dropped, so
        // "x\C\a" matches "C:\a"; in the case above, the extra server track "C\b" makes the pair
        // differ.
        Assert.False(Analyser.CompareLibraryPlayLists(Playlist("Library", "C:\\a"), Playlist("Library", "x\\C\\a")));
        // With no Library playlist in the list, a playlist with no tracks is still returned rather
        // than null.
        Assert.Empty(Analyser.GetLibraryPlayList(new List<PlayList>()).Tracks);
        Assert.Equal(new[] { "1", "2" }, Analyser.GetTrackPaths(Playlist("p", "1", "2")));
    }
}

public class CacheManagerTests : TestBase
{
    [Fact]
    public void ServerNameIsKeptInTheSettingsAndErrorsAreReportedOnce()
    {
        CacheManager cache = new CacheManager();
        // The name goes into the Webshare section of the client settings, which is why a fresh
        // CacheManager reads the same name back.
        cache.SetCurrentServerName("homeserver");
        Assert.Equal("homeserver", ClientSection("Webshare").GetString("LocalDomainUrl"));
        Assert.Equal("homeserver", new CacheManager().GetCurrentServerName());

        // A missing folder yields no items, and its exception is kept; LastException hands it out
        // once and then returns null.
        Assert.Empty(cache.GetFolderItems(Path.Combine(Root, "missing")));
        Assert.IsType<DirectoryNotFoundException>(cache.LastException());
        Assert.Null(cache.LastException());

        Directory.CreateDirectory(Path.Combine(Root, "folders", "one"));
        // Subfolders come back as full paths.
        Assert.Equal(new[] { Path.Combine(Root, "folders", "one") }, cache.GetFolderItems(Path.Combine(Root, "folders")));
    }

    [Fact]
    public void RunKeepsTheServerAndTheLoginOfTheSettings()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ClientIniPath));
        File.WriteAllText(ClientIniPath, "[Login]\nUserName=mary\npassword=pw\n[Servers]\nipaddress=192.0.2.1\n[Webshare]\n");
        CacheManager cache = new CacheManager();
        // CheckConnector stays false until Run has been called.
        Assert.False(cache.CheckConnector());

        cache.Run("homeserver");
        Assert.True(cache.CheckConnector());
        // The login is read after Run returns, so the test polls for up to five seconds.
        Assert.True(WaitFor(() => cache.UserName == "mary", 5000));
        Assert.Equal("pw", cache.Password);
        Assert.Equal("homeserver", cache.GetCurrentServerName());

        // GetServerIPAddress replaces the current server name with the address from the Servers
        // section.
        cache.GetServerIPAddress();
        Assert.Equal("192.0.2.1", cache.GetCurrentServerName());
        Assert.False(cache.GetIgnoreFileTypeFlag());
    }
}

public class ConnectorTests : TestBase
{
    [Fact]
    public void ConnectorRecordsVersionsServesTheCacheManagerAndClosesItsChannel()
    {
        string serverName = null;
        Exception lastException = new Exception();
        // A forms timer ticks on the thread that runs Application.Run, so the remote calls below
        // happen while the connector form's message loop is running.
        System.Windows.Forms.Timer client = new System.Windows.Forms.Timer();
        client.Interval = 500;
        client.Tick += delegate
        {
            client.Stop();
            // Reaches the cache manager that the form publishes over the IPC channel named
            // Connector.
            AbstractCacheManager remote = (AbstractCacheManager)Activator.GetObject(typeof(AbstractCacheManager), "ipc://Connector/CacheManager.rem");
            remote.SetCurrentServerName("homeserver");
            serverName = remote.GetCurrentServerName();
            lastException = remote.LastException();
            // Ending the message loop lets Application.Run return so the asserts can run.
            Application.Exit();
        };
        client.Start();
        frmClsService connector = new frmClsService();
        Application.Run(connector);
        // The static ApplicationExit event would otherwise keep this form's handler, and it would
        // run again when later tests call Application.Exit.
        Application.ApplicationExit -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), connector, "Application_ApplicationExit");

        Assert.Equal("homeserver", serverName);
        Assert.Null(lastException);
        Assert.NotEqual("", ClientSection("ProductInfo").GetString("SoftwareVersion"));
        // No "ipc" channel may remain, which shows the form unregisters its channel as the
        // application exits.
        Assert.Null(ChannelServices.GetChannel("ipc"));
    }
}
