using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Diagnostics;
using MediaAggregation.Properties;

namespace MediaAggregation
{
  /// <summary>
  /// Raised when the share is missing or not writable; CheckUserAccessWithRetries retries only on
  /// this type.
  /// </summary>
  public class UserAccessException : Exception
  {
    public UserAccessException( string message )
      : base( message )
    {
    }
  }

  public class ServerAccess
  {
    private string libraryPath;
    private string serverTrackPath;
    private string serverPlayListPath;
    private string serverName;
    private XmlDocument xDoc;
    private bool writeXML;
    private TrackCollection tracks = new TrackCollection();
    private PlayListCollection playLists = new PlayListCollection();

    /// <summary>
    /// Up to 4 attempts, sleeping 2, 4, 6 and 8 seconds after the successive failures.
    /// </summary>
    const int MAX_RETRIES = 4;
    const int SLEEP_TIME_SECONDS = 2;

    public ServerAccess()
    {
      tracks.Clear();
      playLists.Clear();
      writeXML = false;

      DrataNia.IniFile loginConfig = new DrataNia.IniFile( "Login", true );
      loginConfig.Load();
      serverName = loginConfig.GetString( "ServerName" );

      if ( serverName == null || serverName.ToString() == "" )
        throw new Exception( "server name is missing" );

      string nameOfMachine = Environment.MachineName;
      string nameOfUser = Environment.UserName;
      string tmpPath = @"\\" + serverName + @"\" + Resources.MusicShareName;

      // Access is checked on the share root before any folder below it is created.
      CheckUserAccessWithRetries( tmpPath );

      tmpPath = tmpPath + @"\" + nameOfMachine;
      serverTrackPath = tmpPath + @"\";
      tmpPath = tmpPath + @"\" + nameOfUser;
      serverPlayListPath = tmpPath + @"\";

      // Creating the user folder also creates the machine folder above it.
      if ( !Directory.Exists( tmpPath ) )
        Directory.CreateDirectory( tmpPath );

      tmpPath = tmpPath + @"\" + @"Library.xml";
      libraryPath = tmpPath;

      // Without an index the collections stay empty, so every client track is copied and added.
      if ( File.Exists( libraryPath ) )
        LoadLibraryXml( tmpPath );
    }

    /// <summary>
    /// Any exception other than UserAccessException ends the attempts at once and propagates. After
    /// the last failed attempt, the most recent message is thrown again as a new
    /// UserAccessException.
    /// </summary>
    private void
    CheckUserAccessWithRetries( string path )
    {
      int nAttempts = 0;
      bool bSucceeded = false;
      Exception retEx = null;
      do
      {
        ++nAttempts;
        try
        {
          CheckUserAccess( path );
          bSucceeded = true;
        }
        catch ( UserAccessException ex )
        {
          if (MediaAggregator.DEBUG)
          {
            Console.WriteLine( "UserAccessException on attempt #{0}", nAttempts );
            Console.Out.Flush();
          }
          retEx = new UserAccessException( ex.Message );
          System.Threading.Thread.Sleep( TimeSpan.FromSeconds( SLEEP_TIME_SECONDS * nAttempts ) );
        }
      } while ( !bSucceeded && nAttempts < MAX_RETRIES );

      if ( !bSucceeded && retEx != null )
        throw retEx;
    }

    /// <summary>
    /// Write access is proved by creating and deleting a probe file named tmp, or by deleting one
    /// left from an earlier run.
    /// </summary>
    private void
    CheckUserAccess( string path )
    {
      bool badAccess = false;

      // Is there a Music share at all?
      if ( !Directory.Exists( path ) )
      {
        badAccess = true;
      }
      else
      {
        try
        {
          if ( File.Exists( path + @"\tmp" ) )
          {
            File.Delete( path + @"\tmp" );
          }
          else
          {
            FileStream fs = File.Create( path + @"\tmp" );
            fs.Dispose();
            fs = null;
            File.Delete( path + @"\tmp" );
          }
        }
        catch
        {
          // Bad access
          badAccess = true;
        }
      }

      // On failure, a hidden net use with the server's Guest account is launched and the share is
      // checked once more; any failure that remains becomes a UserAccessException.
      if (badAccess)
      {
        // Quotes are removed so the name cannot end the quoted \\server argument early.
        string safeServerName = serverName.Replace( "\"", "" );
        string loginName = safeServerName + @"\Guest";
        string password = "\"\"";

        string argStr = @"use ""\\" + safeServerName + @""" /user:" + loginName + " " + password;
        /*
            * Our configuration setup can leave Music share unaccessible to user and guest
            * account. User can try this command "net use "\\servername" /user:servername\guest ""
            * to force update guest credentials.
            */
        Process net = new Process();
        net.StartInfo.FileName = "net";
        net.StartInfo.Arguments = argStr;
        net.StartInfo.CreateNoWindow = true;
        net.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
        net.Start();
        net.Close();

        // check again
        if ( !Directory.Exists( path ) )
        {
          throw new UserAccessException( "No music share on server or guest user access failed" );
        }
        else
        {
          try
          {
            if ( File.Exists( path + @"\tmp" ) )
            {
              File.Delete( path + @"\tmp" );
            }
            else
            {
              FileStream fs = File.Create( path + @"\tmp" );
              fs.Dispose();
              fs = null;
              File.Delete( path + @"\tmp" );
            }
          }
          catch
          {
            throw new UserAccessException( "User and/or guest user do not have write access for share" );
          }
        }
      }
    }

    public string ServerName
    {
      get { return serverName; }
      set { serverName = value; }
    }

    public PlayListCollection PlayLists
    {
      get { return playLists; }
      set { playLists = value; }
    }

    public TrackCollection Tracks
    {
      get { return tracks; }
      set { tracks = value; }
    }

    public string ServerTrackPath
    {
      get
      {
        return serverTrackPath;
      }
      set
      {
        serverTrackPath = value;
      }
    }

    public string ServerPlayListPath
    {
      get
      {
        return serverPlayListPath;
      }
      set
      {
        serverPlayListPath = value;
      }
    }

    /// <summary>
    /// Reverses XlateClientFilePath2Server. With serverTrackPath \\S\M\PC\, the path
    /// \\S\M\PC\C\Music\a.mp3 loses the prefix to become C\Music\a.mp3, then gets a colon before
    /// the first backslash, giving C:\Music\a.mp3.
    /// </summary>
    public string
    XlateServerFilePath2Client( string serverFP )
    {
      string retStr = serverFP;
      retStr = retStr.Replace( serverTrackPath, "" );
      // A client path without a drive folder (as under Mono) has no colon to restore.
      if ( retStr.IndexOf( @"\" ) > -1 )
        retStr = retStr.Insert( retStr.IndexOf( @"\" ), ":" );
      return retStr;
    }
    
    /// <summary>
    /// The drive colon is removed and the rest appended to the track folder, so C:\Music\a.mp3 maps
    /// to \\S\M\PC\C\Music\a.mp3. This mapping is what lets client and server tracks be matched by
    /// ServerFilePath.
    /// </summary>
    public string
    XlateClientFilePath2Server( string clientFP )
    {
      // Normalized as LoadLibraryXml normalizes the paths it reads back, so the two compare equal.
      return Path.GetFullPath( serverTrackPath + clientFP.Replace( ":", "" ) );
    }
    
    /// <summary>
    /// Tracks must be loaded before playlists, because ReadPlayList resolves each playlist line
    /// against the tracks list.
    /// </summary>
    private void LoadLibraryXml( string library )
    {
      xDoc = new XmlDocument();
      // External entities and DTDs are not fetched while loading.
      xDoc.XmlResolver = null;
      // Read through a file stream: as a URI, a \\server path loses its server part under Mono.
      using ( Stream stream = File.OpenRead( library ) )
        xDoc.Load( stream );

      XmlNodeList trackSet;
      trackSet = xDoc.SelectNodes( "MSS_Media/iTunes/TrackList/TrackPath" );

      foreach ( XmlNode node in trackSet )
      {
        Track track = new Track();

        // Index entries whose file is gone from the server are dropped and the index is marked for
        // rewriting, so the next WriteLibraryXML leaves them out.
        string nodeValue = node.InnerText;
        nodeValue = nodeValue.Trim();
        track.ServerFilePath = System.IO.Path.GetFullPath( nodeValue );
        track.ClientFilePath = XlateServerFilePath2Client( track.ServerFilePath );
        track.FileName = System.IO.Path.GetFileName( track.ClientFilePath );

        // if don't have this track in library, delete memory of it.
        if ( File.Exists( track.ServerFilePath ) )
          tracks.Add( track );
        else
          writeXML = true;
      }

      XmlNodeList playListSet;
      playListSet = xDoc.SelectNodes( "MSS_Media/iTunes/PlayListList/PlayListPath" );

      foreach ( XmlNode node in playListSet )
      {
        PlayList pList = new PlayList();

        string nodeValue = node.InnerText;
        nodeValue = nodeValue.Trim();
        // The playlist's name is its file name; an entry whose file cannot be opened is dropped
        // and the index is marked for rewriting.
        nodeValue = System.IO.Path.GetFullPath( nodeValue );
        pList.Name = Path.GetFileName( nodeValue );
        pList.IsKeeper = false;
        
        if ( ReadPlayList( pList, nodeValue ) )
          playLists.Add( pList );
        else
          writeXML = true;
      }
    }

    /// <summary>
    /// Writes only when something changed. The element paths match the ones LoadLibraryXml selects,
    /// and playlist paths are rebuilt from the playlist folder and each name.
    /// </summary>
    public void WriteLibraryXML()
    {
      if ( writeXML )
      {
        // With a null encoding the writer produces UTF-8, and it replaces any existing file.
        XmlTextWriter xWrite = new XmlTextWriter( libraryPath, null );
        try
        {
          xWrite.Formatting = Formatting.Indented;
          xWrite.Indentation = 6;
          xWrite.Namespaces = false;
          xWrite.WriteStartDocument();

          xWrite.WriteStartElement( "", "MSS_Media", "" );

          xWrite.WriteStartElement( "", "iTunes", "" );
          xWrite.WriteStartElement( "", "TrackList", "" );

          foreach ( Track e in tracks )
          {
            xWrite.WriteStartElement( "", "TrackPath", "" );
            xWrite.WriteString( e.ServerFilePath );
            xWrite.WriteEndElement();
          }
          xWrite.WriteEndElement();

          xWrite.WriteStartElement( "", "PlayListList", "" );

          foreach ( PlayList p in playLists )
          {
            string plistPath = serverPlayListPath + p.Name;
            xWrite.WriteStartElement( "", "PlayListPath", "" );
            xWrite.WriteString( plistPath );
            xWrite.WriteEndElement();
          }
          xWrite.WriteEndElement();

          xWrite.WriteEndElement();
          xWrite.WriteEndElement();

          xWrite.Flush();
        }
        catch(Exception ex)
        {
          Console.WriteLine( "Exception: {0}", ex.ToString() );
          // The caller learns that the index was not saved; the partial file, which would not load
          // again, is removed.
          xWrite.Close();
          File.Delete( libraryPath );
          throw;
        }
        xWrite.Close();
      }
    }

    public void
    AddTrack( Track track )
    {
      tracks.Add( track );
      writeXML = true;
    }

    /// <summary>
    /// Only queues the track; MediaAggregator's workers do the copy later, so the file may not
    /// exist yet when this returns.
    /// </summary>
    public void
    CopyTrack( Track track )
    {
      lock ( MediaAggregator.TrackList )
      {
        MediaAggregator.TrackList.Enqueue( track );
      }
    }

    /// <summary>
    /// A file that cannot be deleted, such as one already gone, is ignored; the entry is removed
    /// from the index regardless.
    /// </summary>
    public void DeletePlayList( PlayList list )
    {
      try
      {
        File.Delete( serverPlayListPath + list.Name );
      }
      catch
      {
        // do nothing
      }

      playLists.Remove( list );
      writeXML = true;
    }

    /// <summary>
    /// The file is written before the entry is added, so a write failure propagates and leaves the
    /// index unchanged.
    /// </summary>
    public void CopyPlayList( PlayList list )
    {
      WritePlayList( list );
      playLists.Add( list );
      writeXML = true;
    }

    /// <summary>
    /// Returns false only when the file cannot be opened. Each line is relative to the playlist
    /// folder, whose parent is the track folder, so ..\C\Music\a.mp3 becomes
    /// \\S\M\PC\C\Music\a.mp3. Lines that match no loaded track are skipped.
    /// </summary>
    private bool
    ReadPlayList( PlayList pList, string playlistPath )
    {
      FileStream fs;
      StreamReader pl;
      try
      {
        fs = new FileStream( playlistPath, FileMode.Open, FileAccess.Read );
        pl = new StreamReader( fs );
      }
      catch ( Exception )
      {
        return false;
      }

      string line;
      while ( ( line = pl.ReadLine() ) != null )
      {
        string trackPath = line.Replace( @"..\", serverTrackPath );
        Track thisTrack = tracks.Find( trackPath );
        if ( thisTrack != null )
          pList.Tracks.Add( thisTrack );
      }
      pl.Close();

      return true;
    }

    /// <summary>
    /// FileMode.Create truncates an existing file. Each track is written relative to the playlist
    /// folder, the inverse of ReadPlayList.
    /// </summary>
    private void
    WritePlayList( PlayList pList )
    {
      string plistName = serverPlayListPath + pList.Name;

      FileStream fs = new FileStream( plistName, FileMode.Create, FileAccess.Write );
      StreamWriter pl = new StreamWriter( fs );

      try
      {
        foreach ( Track track in pList.Tracks )
        {
          string trackPath = track.ServerFilePath.Replace( serverTrackPath, @"..\" );
          pl.WriteLine( trackPath );
        }
      }
      finally
      {
        // Closing the StreamWriter also closes the FileStream under it.
        pl.Close();
      }
    }
  }
}
