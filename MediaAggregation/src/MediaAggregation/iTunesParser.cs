/*
 * Reads the client's iTunes library XML into Track and PlayList collections, giving each track the
 * server path it should have. The constructor loads the file from the user's Music folder and
 * builds tracks first, then playlists, which refer to tracks by Track ID. When the file is absent,
 * both collections stay empty. Dispose only drops the XML document, so the collections remain
 * usable afterwards.
 */
using System;
using System.Xml;
using System.IO;

namespace MediaAggregation
{
  public class iTunesParser : IDisposable
  {
    public TrackCollection Tracks
    {
      get { return tracks; }
      set { tracks = value; }
    }

    public PlayListCollection PlayLists
    {
      get { return playLists; }
      set { playLists = value; }
    }

    private TrackCollection tracks = new TrackCollection();
    private PlayListCollection playLists = new PlayListCollection();
    private XmlDocument xDoc;
    
    /// <summary>
    /// IgnorePlaylist compares these against the text of every child of a playlist entry, keys and
    /// values alike.
    /// </summary>
    private string[] ignoreKeys = new string[] { "Smart Info",
                                                 "Folder",
                                                 "Master",
                                                 "Podcasts",
                                                 "Party Shuffle",
                                                 "Audiobooks",
                                                 "Movies",
                                                 "Music",
                                                 "TV Shows" };

    private ServerAccess serverAcc;

    public iTunesParser( ServerAccess server )
    {
      serverAcc = server;
      string dbFile = Environment.GetFolderPath( Environment.SpecialFolder.MyMusic ) + @"\iTunes\iTunes Music Library.xml";

      if ( File.Exists( dbFile ) )
      {
        xDoc = new XmlDocument();
        xDoc.XmlResolver = null;
        xDoc.Load( dbFile );
        BuildPlayLists();
      }
    }

    private bool
    IsIn( string str, string[] list )
    {
      foreach ( string item in list )
        if ( item == str )
          return true;
      
      return false;
    }

    /// <summary>
    /// A playlist is skipped when any child's text equals one of ignoreKeys, so a key such as
    /// Master and a name value such as Music both cause the skip.
    /// </summary>
    private bool
    IgnorePlaylist( XmlNode node )
    {
      foreach ( XmlNode childNode in node.ChildNodes )
      {
        if ( IsIn( childNode.InnerText, ignoreKeys ) )
          return true;
      }
      return false;
    }

    private void
    BuildPlayLists()
    {
      BuildTracks();
      playLists.Clear();

      XmlNodeList playListSet;
      playListSet = xDoc.SelectNodes( "plist/dict/array/dict" );

      foreach ( XmlNode node in playListSet )
      {
        // Get appropriate node attributes and store in Playlist class
        string nameValue = GetAttributeValue( node, "Name" );

        if ( IgnorePlaylist( node ) )
        {
          continue;
        }
        else
        {
          PlayList playListItem = new PlayList();
          
          // Each playlist file is named after its iTunes name with .m3u added, and Analyser
          // matches server playlists by this same name.
          playListItem.Name = nameValue + ".m3u";
          playListItem.IsKeeper = true;
          
          XmlNodeList metaData;
          // Each Track ID key is followed by its integer value. IDs of tracks that BuildTracks
          // skipped find nothing and are left out.
          metaData = node.SelectNodes( "array/dict/key[text()='Track ID']" );
          foreach ( XmlNode itemNode in metaData )
          {
            string trackId = itemNode.NextSibling.InnerText;
            if ( trackId != String.Empty )
            {
              Track thisTrack = tracks.Find( Convert.ToInt32( trackId ) );
              if ( thisTrack != null )
                playListItem.Tracks.Add( thisTrack );
            }
          }

          playLists.Add( playListItem );
        }
      }
    }

    private void 
    BuildTracks()
    {
      string iTunesFolder = Environment.GetFolderPath( Environment.SpecialFolder.MyMusic ) + @"\iTunes\";

      tracks.Clear();
      XmlNodeList trackSet;
      trackSet = xDoc.SelectNodes( "/plist/dict/dict/dict" );
      
      foreach ( XmlNode node in trackSet )
      {
        // Get appropriate node attributes and store in Track class
        string trackType = GetAttributeValue( node, "Track Type" );
        // Entries of any other Track Type, or with none, are skipped, so playlists cannot refer to
        // them.
        if ( trackType != "File" )
          continue;
        
        Track track = new Track();
        string nodeValue = GetAttributeValue( node, "Track ID" );
        if ( nodeValue != String.Empty )
          track.Id = Convert.ToInt32( nodeValue );
        nodeValue = GetAttributeValue( node, "Location" );
        if ( nodeValue != String.Empty )
        {
          if ( nodeValue.StartsWith( "file://localhost/" ) )
            nodeValue = nodeValue.Replace( "file://localhost/", "" );
          if ( nodeValue.StartsWith( "../" ) )
          {
            nodeValue = iTunesFolder + nodeValue;
          }
          nodeValue = Uri.UnescapeDataString( nodeValue );
          track.ClientFilePath = Path.GetFullPath( nodeValue );
          track.ServerFilePath = serverAcc.XlateClientFilePath2Server( track.ClientFilePath );
          track.FileName = Path.GetFileName( track.ClientFilePath );
        }
        // A track without a Location is still added, with empty paths.
        tracks.Add( track );
      }
    }

    /// <summary>
    /// iTunes dict entries alternate key and value elements, so the value is the key's next
    /// sibling. An empty value element such as &lt;true/&gt; yields its element name, true. Returns
    /// String.Empty when the key is absent.
    /// </summary>
    private string 
    GetAttributeValue( XmlNode node, string key )
    {
      string nodeValue = String.Empty;
      foreach ( XmlNode childNode in node.ChildNodes )
      {
        if ( childNode.InnerText == key )
        {
          XmlNode valueNode = childNode.NextSibling;
          if ( valueNode.InnerText == null ||
               valueNode.InnerText.Length == 0 )
          {
            nodeValue = valueNode.Name;
          }
          else
            nodeValue = valueNode.InnerText;
          break;
        }
      }
      return nodeValue;
    }

    public void Dispose()
    {
      xDoc = null;
      GC.SuppressFinalize( this );
    }
  }
}
