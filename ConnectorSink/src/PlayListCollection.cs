/*
 * List of PlayLists
 */
using System.Collections.Generic;

public class PlayListCollection : List<PlayList>
{
  /// <summary>
  /// Linear scan by exact, case-sensitive name; returns the first match, or null when no playlist
  /// has that name.
  /// </summary>
  public PlayList
  Find( string name )
  {
    for ( int index = 0; index < this.Count; ++index )
    {
      PlayList pList = this[index];
      if ( pList.Name == name )
        return pList;
    }
    return null;
  }
}
