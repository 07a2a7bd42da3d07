/*
 * Runs the media aggregator twice against a recorded server and checks the music share it fills.
 * The first sync copies each track below the machine's folder at its full client path, and writes
 * a playlist file and Library.xml below the user's folder. The second sync must leave
 * Library.xml's write time and the playlist unchanged, and the aggregator's log must record the
 * finished copy.
 */
using System;
using System.IO;
using MediaAggregation;
using Xunit;

public class MediaAggregatorTests : TestBase
{
    [Fact]
    public void SyncCopiesTheLibraryToTheMusicShareAndASecondSyncChangesNothing()
    {
        string music = CopyTestMusic();
        RecordServerName(ServerName);
        string machine = Path.Combine(ServerDisk, "Music", Environment.MachineName);
        string user = Path.Combine(machine, Environment.UserName);

        new MediaAggregator().SyncWithServer();

        string first = machine + Path.Combine(music, "Media", "first song.mp3");
        string second = machine + Path.Combine(music, "Media", "second.mp3");
        Assert.Equal("ID3 first", File.ReadAllText(first));
        // The playlist lists the server paths in playlist order, second before first.
        Assert.Equal(new[] { second, first }, File.ReadAllLines(Path.Combine(user, "Road Trip.m3u")));
        string library = File.ReadAllText(Path.Combine(user, "Library.xml"));
        Assert.Contains("<TrackPath>" + first + "</TrackPath>", library);
        Assert.Contains("Road Trip.m3u</PlayListPath>", library);

        DateTime written = File.GetLastWriteTimeUtc(Path.Combine(user, "Library.xml"));
        new MediaAggregator().SyncWithServer();

        // An unchanged write time shows the second sync did not rewrite the library file.
        Assert.Equal(written, File.GetLastWriteTimeUtc(Path.Combine(user, "Library.xml")));
        Assert.Equal(new[] { second, first }, File.ReadAllLines(Path.Combine(user, "Road Trip.m3u")));
        Assert.Contains("Finish data copy", File.ReadAllText(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MellaDor", "HP MediaSmart Server", "MediaAggregator.txt")));
    }
}
