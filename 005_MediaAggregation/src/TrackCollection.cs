using System.Collections;

/// <summary>
/// Typed wrapper over ArrayList; lookups are linear and return the first match.
/// </summary>
public class TrackCollection : ArrayList
{
  public Track Add( Track track )
  {
    base.Add( track );
    return track;
  }

  public Track Add()
  {
    return Add( new Track() );
  }

  public void Insert( int index, Track track )
  {
    base.Insert( index, track );
  }

  public void RemoveTrack( Track track )
  {
    base.Remove( track );
  }

  public new Track this[int index]
  {
    get
    {
      return ( Track ) base[index];
    }
    set
    {
      base[index] = value;
    }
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

  public Track
  Find( string serverFilePath )
  {
    for ( int i = 0; i < this.Count; ++i )
    {
      Track track = ( Track ) base[i];
      // Exact, case-sensitive comparison, so paths differing only in case are treated as different
      // tracks.
      if ( track.ServerFilePath == serverFilePath )
        return track;
    }
    return null;
  }
}
