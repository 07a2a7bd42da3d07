using System;
using System.Collections.Generic;

/// <summary>
/// Compares client and server playlist data held as PlayList and Track objects; every method here
/// returns new lists and never modifies its inputs.
/// </summary>
public static class Analyser
{
    /// <summary>
    /// Returns strings containing info of playlists returned from the server
    /// </summary>
    /// <param name="strServerData">List of playlists returned from the server</param>
    /// <returns>Collection of playlist objects</returns>
    public static List<PlayList> ConstructPlayLists(string[] strServerData)
    {
        List<PlayList> playLists = new List<PlayList>();
        if (strServerData != null)
        {
            foreach (string d in strServerData)
            {                
                // Each entry is "name;track;track..." so "Jazz;a.mp3;b.mp3" gives a playlist named
                // Jazz with two tracks, and an entry with no ';' gives a playlist with no tracks.
                string[] tokenisedString = d.Split(';');
                PlayList currentSourcePlaylist = new PlayList();

                //First string returned is playlist name
                currentSourcePlaylist.Name = tokenisedString[0];
                // GetUpperBound(0) is the last index, so the loop covers every token after the
                // name.
                for (int i = 1; i <= tokenisedString.GetUpperBound(0); i++)
                {
                    Track currentPlaylistTrack = new Track(tokenisedString[i]);
                    currentSourcePlaylist.Tracks.Add(currentPlaylistTrack);
                }

                playLists.Add(currentSourcePlaylist);
            }
        }
        return playLists;
    }

    /// <summary>
    /// Finds the items that are present in the source list but not in the destination list
    /// </summary>
    /// <param name="source">Source Data</param>
    /// <param name="destination">Destination Data</param>
    /// <returns>Collection of strings representing the differences in source list</returns>
    public static List<string> GetDiffStrings(List<string> source, List<string> destination)
    {
        List<string> missingStrings = new List<string>();
        // Copied first so that removing destination items leaves the caller's source list
        // untouched.
        foreach (string s in source)
        {
            missingStrings.Add(s);
        }
        foreach (string d in destination)
        {
            // Remove drops only the first match, so a value listed twice in source and once in
            // destination is still reported once.
            missingStrings.Remove(d);
        }
        return missingStrings;
    }

    /// <summary>
    /// Compare two playlists
    /// </summary>
    /// <param name="srcPlayLists">Playlists collected from source</param>
    /// <param name="destPlayLists">Playlists collected from destination</param>
    /// <returns>Playlists that are present in sources and not in destination</returns>
    public static List<string> ComparePlayListCollections(List<PlayList> srcPlayLists, List<PlayList> destPlayLists)
    {
        List<string> missingPlayLists = new List<string>();
        foreach (PlayList srcPlayList in srcPlayLists)
        {
            bool playListFoundInDest = false;
            string playListNameToFind = srcPlayList.Name;
            bool playListChanged = false;

            foreach (PlayList destPlayList in destPlayLists)
            {
                // Names match case-sensitively, and only the first destination playlist with that
                // name is compared.
                if (destPlayList.Name == playListNameToFind)
                {
                    playListFoundInDest = true;
                    //Check if the playlist in dest has same number of tracks as in source, if not different
                    if (destPlayList.Tracks.Count == srcPlayList.Tracks.Count)
                    {
                        // Check each and every track in the source playlist is there in dest playlist 
                        playListChanged = CompareTrackCollections(srcPlayList.Tracks, destPlayList.Tracks);
                    }
                    else // The track counts differ
                    {
                        playListChanged = true;
                    }
                    break;
                }
            }

            // A playlist is reported if it is absent from the destination or differs from it in
            // track count or content.
            if (!playListFoundInDest || playListChanged)
            {
                missingPlayLists.Add(srcPlayList.Name);
            }
        }

        return missingPlayLists;
    }

    /// <summary>
    /// Compare two track collections
    /// </summary>
    /// <param name="clientTracks">tracks from source</param>
    /// <param name="serverTracks">tracks from destination</param>
    /// <returns>List of tracks, which are present in sources and not in destination</returns>
    public static List<string> GetDiffTracks(TrackCollection clientTracks, TrackCollection serverTracks)
    {
        List<string> missingTracks = new List<string>();

        foreach (Track t in clientTracks)
        {
            // Colons are stripped before matching, so "C:\Music\a.mp3" is looked for as
            // "C\Music\a.mp3" inside server paths.
            string trackFileName = ConvertToserverFilePath(t.FileName);
            bool trackFoundInDest = false;
            foreach (Track serverTrack in serverTracks)
            {
                // This is a substring test, so any server path that contains the converted client
                // path counts as a match, not only an equal one.
                if (serverTrack.FileName.Contains(trackFileName))
                {
                    trackFoundInDest = true;
                    break;
                }
            }
            if (!trackFoundInDest)
            {
                // The caller receives the original client path, not the converted one.
                missingTracks.Add(t.FileName);
            }
        }
        return missingTracks;
    }

    /// <summary>
    /// Compare Two Track collections
    /// </summary>
    /// <param name="clientTracks">Source tracks</param>
    /// <param name="serverTracks">Destination tracks</param>
    /// <returns>True if any differences found else false</returns>
    public static bool CompareTrackCollections(TrackCollection clientTracks, TrackCollection serverTracks)
    {
        //Both playlists have same number of tracks, now check each and everytrack is there in both source and destination
        foreach (Track t in clientTracks)
        {
            // A track counts as changed until a server path containing it is found.
            bool trackChanged = true;
            string trackFile = ConvertToserverFilePath(t.FileName);
            foreach (Track serverTrack in serverTracks)
            {
                // Matching only looks from client to server, and several client tracks may match
                // the same server track, so this check alone does not prove the two sets are
                // equal; callers compare counts before calling it.
                if (serverTrack.FileName.Contains(trackFile))
                {
                    trackChanged = false;
                    break;
                }
            }
            //If a track change is found no point in processing further
            if (trackChanged)
            {
                return trackChanged;
            }
        }
        return false;
    }

    /// <summary>
    /// Compare Two Library playlists
    /// </summary>
    /// <param name="clientLibrary">Source Playlist</param>
    /// <param name="serverLibrary">Destination playlist</param>
    /// <returns>True if any differences found else false</returns>
    public static bool CompareLibraryPlayLists(PlayList clientLibrary, PlayList serverLibrary)
    {
        bool isPlaylistChanged = false;
        // Two missing libraries count as unchanged, while a single missing one counts as changed.
        if (clientLibrary == null && serverLibrary == null)
        {
            return isPlaylistChanged;
        }
        if (clientLibrary != null && serverLibrary != null)
        {
            if (clientLibrary.Tracks.Count == serverLibrary.Tracks.Count)
            {
                // Check all the tracks are there in both playlists
                isPlaylistChanged = CompareTrackCollections(clientLibrary.Tracks, serverLibrary.Tracks);
            }
            else
            {
                isPlaylistChanged = true;
            }
        }
        else
        {
            isPlaylistChanged = true;
        }
        return isPlaylistChanged;
    }

    /// <summary>
    /// Gets the Library playlist. The "Library" playlist is special as it contains all the tracks.
    /// </summary>
    /// <param name="playLists">Source Playlists</param>
    /// <returns>Library Playlist as Playlist object</returns>
    public static PlayList GetLibraryPlayList(List<PlayList> playLists)
    {
        foreach (PlayList p in playLists)
        {
            if (p.Name == "Library")
            {
                return p;
            }
        }
        // When no "Library" playlist exists, an empty playlist is returned instead of null.
        return new PlayList();
    }

    /// <summary>
    /// Gets the full paths of all tracks in a playlist
    /// </summary>
    /// <param name="playList">Source Playlist</param>
    /// <returns>List of file names of all tracks</returns>
    public static List<string> GetTrackPaths(PlayList playList)
    {
        List<string> trackPaths = new List<string>();
        foreach (Track t in playList.Tracks)
        {
            trackPaths.Add(t.FileName);
        }
        return trackPaths;
    }

    /// <summary>
    /// Analyse source and destinations lists and identify the missing tracks and playlists
    /// </summary>
    /// <param name="clientPlayLists">Source Playlists</param>
    /// <param name="serverPlayLists">Destination Playlists</param>
    /// <param name="tracksToCopyToServer">List to store Differences found</param>
    /// <param name="playlistsToCopyToServer">List to store Differences found</param>
    public static void AnalysePlayLists(List<PlayList> clientPlayLists, List<PlayList> serverPlayLists, out List<string> tracksToCopyToServer, out List<string> playlistsToCopyToServer)
    {
        List<string> clientPlayListTitles = new List<string>();
        List<string> serverPlayListTitles = new List<string>();

        TrackCollection serverLibraryTracks = new TrackCollection();
        TrackCollection clientLibraryTracks = new TrackCollection();

        //first prepare a list of the play list titles on both server and client
        foreach (PlayList p in clientPlayLists)
        {
            clientPlayListTitles.Add(p.Name);
            // If several playlists are named "Library", the last one wins; when none is found, an
            // empty collection is used, so every client track is reported missing.
            if (p.Name == "Library")
            {
                clientLibraryTracks = p.Tracks;
            }
        }

        foreach (PlayList p in serverPlayLists)
        {
            serverPlayListTitles.Add(p.Name);
            if (p.Name == "Library")
            {
                serverLibraryTracks = p.Tracks;
            }
        }

        //Get the track differences
        tracksToCopyToServer = GetDiffTracks(clientLibraryTracks, serverLibraryTracks);
        // The Library playlist itself goes through this comparison too, so it is reported whenever
        // it differs.
        playlistsToCopyToServer = ComparePlayListCollections(clientPlayLists, serverPlayLists);
    }

    /// <summary>
    /// Converts the file path to what is considered a valid file path for webshare.
    /// </summary>
    /// <param name="strFilePath">The track's file path</param>
    /// <returns>converted path as string</returns>
    public static string ConvertToserverFilePath(string strFilePath)
    {
        // A null path throws here, and so does a track with a null FileName in any of the
        // comparisons.
        return strFilePath.Replace(":", string.Empty);
    }
}
