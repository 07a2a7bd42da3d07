/*
 * PlayList represents a name and a list of tracks in a playlist
 */
using System;

public partial class PlayList
{
  public bool IsKeeper
  {
    get { return isKeeper; }
    set { isKeeper = value; }
  }
  private bool isKeeper;

  /// <summary>
  /// True only when both lists hold the same server paths in the same order; a reordered playlist
  /// counts as changed.
  /// </summary>
  public bool 
  CompareTracks( PlayList otherPlist )
  {
    if ( tracks.Count != otherPlist.Tracks.Count )
      return false;
    for ( int index = 0; index < tracks.Count; ++index )
    {
      Track trk1 = tracks[index];
      Track trk2 = otherPlist.Tracks[index];
      if ( trk1.ServerFilePath != trk2.ServerFilePath )
        return false;
    }
    return true;
  }
}
