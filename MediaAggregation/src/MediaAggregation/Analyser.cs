/*
 * Reconciles the client's tracks and playlists with the server's. Tracks that are missing on the
 * server, or older there, are queued for copying. Server playlists are kept, deleted or replaced
 * to match the client's, and the server index is saved last. ProcessTracks runs before
 * ProcessPlayLists, and both change the ServerAccess collections that WriteLibraryXML then writes
 * out.
 */
using System;
using System.Collections.Generic;

namespace MediaAggregation
{
  public static class Analyser
  {
    public static void 
    SyncTracksAndPlaylists( ServerAccess            server, 
                            TrackCollection   serverTracks,
                            TrackCollection   clientTracks,
                            PlayListCollection  serverPlaylistList, 
                            PlayListCollection  clientPlaylistList )
    {
      ProcessTracks( server, serverTracks, clientTracks );
      ProcessPlayLists( server, serverPlaylistList, clientPlaylistList );
      server.WriteLibraryXML();
    }

    private static void 
    ProcessTracks( ServerAccess server, TrackCollection serverTrackList, TrackCollection clientTrackList )
    {
      Track sTrack;
      foreach ( Track cTrack in clientTrackList )
      {
        // Track already exists on server
        sTrack = serverTrackList.Find( cTrack.ServerFilePath );
        // A track is copied again only when the client file is newer than the server file. When
        // the server file is gone the track is also copied again, and it is added to the index
        // only if it wasn't listed there.
        if ( sTrack != null && System.IO.File.Exists( cTrack.ServerFilePath ) )
        {
          DateTime lastWriteClient = System.IO.File.GetLastWriteTime( cTrack.ClientFilePath );
          DateTime lastWriteServer = System.IO.File.GetLastWriteTime( sTrack.ServerFilePath );

          if ( lastWriteClient.CompareTo( lastWriteServer ) > 0 )
          {
            server.CopyTrack( cTrack );
          }
        }
        else
        {
          server.CopyTrack( cTrack );
          if ( sTrack == null )
          {
            server.AddTrack( cTrack );
          }
        }
      }
    }

    
    private static void 
    ProcessPlayLists( ServerAccess server, PlayListCollection serverPlaylistList, PlayListCollection clientPlaylistList)
    {
      List<PlayList> newPlaylists = new List<PlayList>();

      PlayList sPlist;
      foreach ( PlayList cPlist in clientPlaylistList )
      {
        sPlist = serverPlaylistList.Find( cPlist.Name );
        if ( sPlist != null )
        {
          // A playlist with the same name and the same track paths in the same order keeps the
          // server file; any difference replaces it with the client's.
          if ( sPlist.CompareTracks( cPlist ) )
            sPlist.IsKeeper = true;
          else
            newPlaylists.Add( cPlist );
        }
        else
        {
          newPlaylists.Add( cPlist );
        }
      }
      
      PlayList thisPlist;
      // DeletePlayList removes from the server's own list, which SyncWithServer passes in here, so
      // the index counts downward. Deleting before copying means a replaced playlist of the same
      // name is removed and then rewritten, not the reverse.
      for (int i = serverPlaylistList.Count - 1; i >= 0; i--)
      {
        thisPlist = serverPlaylistList[i];
        if ( !thisPlist.IsKeeper )
        {
          server.DeletePlayList( thisPlist );
        }
      }

      foreach ( PlayList plist in newPlaylists )
        server.CopyPlayList( plist );
    }
  }
}
