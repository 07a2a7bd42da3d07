using System.Xml.Serialization;
using System.Xml.Schema;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System;
using System.Xml;
using System.ComponentModel;


/// <summary>
/// Location of the track on the server.
/// </summary>
[Serializable()]
[GeneratedCodeAttribute("xsd", "2.0.50727.42")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[DebuggerStepThrough()]
[DesignerCategoryAttribute("code")]
public class Track  {
    /// <summary>
    /// Instantiate the Track class.
    /// </summary>
    public Track()
    {
    }
    /// <summary>
    /// Instantiate the Track class taking a string.
    /// </summary>
    /// <param name="strFileName">Filename</param>
    public Track(string strFileName)
    {
        this.fileName = strFileName;
    }

    private string fileName;

    private int id;

    private string clientFilePath;

    private string serverFilePath;

    /// <remarks/>
    public int Id {
        get {
            return this.id;
        }
        set {
            this.id = value;
        }
    }

    /// <remarks/>
    public string ClientFilePath {
        get {
            return this.clientFilePath;
        }
        set {
            this.clientFilePath = value;
        }
    }

    /// <remarks/>
    public string ServerFilePath {
        get {
            return this.serverFilePath;
        }
        set {
            this.serverFilePath = value;
        }
    }

    /// <remarks/>
    public string FileName {
        get {
            return this.fileName;
        }
        set {
            this.fileName = value;
        }
    }
}
