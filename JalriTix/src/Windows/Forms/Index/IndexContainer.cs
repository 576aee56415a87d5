using JalriTix.Mathematics.Units;
using System;
using System.Collections;
using System.ComponentModel;
using System.Xml.Serialization;

namespace JalriTix.Windows.Forms.Index
{
  /// <summary>
  /// Der Indexcontainer einer Datei
  /// </summary>
  [XmlRoot()]
  public partial class IndexContainer
  {
    #region Fields

    /// <summary>
    /// Der Tag für den Starttage
    /// </summary>
    public const string StartImg = "_start", EndImg = "_end", ExtImages = ".png";

    /// <summary>
    /// Die Einheit der Zeichnung
    /// </summary>
    private Unit unit;

    /// <summary>
    /// Die Indexobjekte innerhalb der Datei
    /// </summary>
    private ArrayList idxObjects;

    private string filename;

    private string filenamePac;

    private bool isExternal;

    #endregion Fields

    #region Properties

    /// <summary>
    /// Die Einheit
    /// </summary>
    [XmlIgnore]
    public Unit Unit
    {
      // Not serialized, so the unit must be set again after loading.
      get { return unit; }
      set { unit = value; }
    }

    /// <summary>
    /// Die Liste der Indexobjekte
    /// </summary>
    [XmlArray("myindexobjects"), XmlArrayItem(typeof(IndexObject))]
    public ArrayList IdxObjects
    {
      // The serializer accepts only IndexObject items; any other type in the list makes
      // serialization fail.
      get { return idxObjects; }
      set { idxObjects = value; }
    }

    /// <summary>
    /// <para>Der Dateiename ohne Verzeichnis</para>
    /// </summary>
    [Description("Der Dateiname der Xref")]
    [ReadOnly(true)]
    [DisplayName("Dateiname")]
    [XmlElement(ElementName = "filename")]
    [CategoryAttribute("2 Description")]
    public string Filename
    {
      // Only the bare file name is saved; the full path in FilenamePac is set again at runtime.
      get; set;
    }

    /// <summary>
    /// <para>Der Dateiname mit Verzeichnis</para>
    /// </summary>
    [XmlIgnore]
    [Browsable(false)]
    public string FilenamePac
    {
      // The full path, not serialized. The capture image paths are derived from its directory.
      get; set;
    }

    /// <summary>
    /// Ist es eine externe Referenz
    /// </summary>
    [XmlIgnore]
    [Browsable(false)]
    public bool IsExternal
    {
      // Not serialized; it decides whether captures resolve next to the drawing or under
      // XrefsShown.
      get; set;
    }

    #endregion Properties
  }
}
