using System.Xml.Serialization;
using System.Collections;
using System.Xml.Schema;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System;
using System.Xml;
using System.ComponentModel;


/// <summary>
///A playlist along with the tracks it contains
///</summary>
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://tempuri.org/PlayList.xsd", IsNullable=false)]
[DesignerCategoryAttribute("code")]
[DebuggerStepThrough()]
[GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[Serializable()]
public partial class PlayList {
    
    private string name;
    
    private TrackCollection tracks = new TrackCollection();
    
    /// <summary>
    ///Track Info in a playlist
    ///</summary>
    [System.Xml.Serialization.XmlArrayItemAttribute("Track", IsNullable=false)]
    public TrackCollection Tracks {
        get {
            return this.tracks;
        }
        set {
            this.tracks = value;
        }
    }

    /// <summary>
    /// Name of the playlist
    /// </summary>
    public string Name {
        get {
            return this.name;
        }
        set {
            this.name = value;
        }
    }
}

/// <summary>
///Used to keep track of songs in a playlist
///</summary>
[Serializable()]
[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
public partial class TrackCollection : System.Collections.ArrayList {
            
    public Track Add(Track track) {
        this.Add(((object)(track)));
        return track;
    }
    
    /// <remarks/>
    public void Insert(int index, Track track) {
        this.Insert(index, ((object)(track)));
    }
    
    /// <remarks/>
    public void RemoveTrack(Track track) {
        this.Remove(((object)(track)));
    }
    
    /// <remarks/>
    new public Track this[int index] {
        get {
            return ((Track)(base[index]));
        }
        set {
            base[index] = value;
        }
    }
}
