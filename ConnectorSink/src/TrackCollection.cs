/*
 * An untyped list of Track objects with linear lookups by Id or by server path, each returning the
 * first match or null.
 */
using System.Collections;

public partial class TrackCollection : ArrayList
{
  public Track Add()
  {
    return Add( new Track() );
  }

  public Track
  Find( int id )
  {
    for ( int i = 0; i < this.Count; ++i )
    {
      Track track = ( Track ) base[i];
      if ( track.Id == id )
        return track;
    }
    return null;
  }

  /// <summary>
  /// Exact string match, so both sides must be normalized the same way.
  /// </summary>
  public Track
  Find( string serverFilePath )
  {
    for ( int i = 0; i < this.Count; ++i )
    {
      Track track = ( Track ) base[i];
      if ( track.ServerFilePath == serverFilePath )
        return track;
    }
    return null;
  }
}
