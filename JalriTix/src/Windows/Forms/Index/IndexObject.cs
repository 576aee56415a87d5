using System;
using System.Collections;
using System.ComponentModel;
using System.Xml.Serialization;

namespace JalriTix.Windows.Forms.Index
{
  /// <summary>
  /// Das Indexobjekt einer Datei
  /// </summary>
  public partial class IndexObject : ICustomTypeDescriptor
  {
    #region Fields

    /// <summary>
    /// Der Indexcontainer der Datei
    /// </summary>
    private IndexContainer container;

    /// <summary>
    /// Ist es ein punkt aus einer externen Referenz
    /// </summary>
    private bool isExternalIndex;

    /// <summary>
    /// Die GUID zur Erkennung des Punktes
    /// </summary>
    private Guid myguid;

    /// <summary>
    /// Der HauptIndex
    /// </summary>
    private string majorIndex;

    /// <summary>
    /// Der Subindex
    /// </summary>
    private string minorIndex;

    /// <summary>
    /// Der Suffix des Index
    /// </summary>
    private string suffix;

    /// <summary>
    /// Das Datum des Indexes
    /// </summary>
    private DateTime date;

    /// <summary>
    /// Der Besitzer
    /// </summary>
    private string owner;

    /// <summary>
    /// Die Bemerkung
    /// </summary>
    private string description;

    /// <summary>
    /// Die Liste der IndexViews
    /// </summary>
    private ArrayList idxViewObjects;

    #endregion Fields

    #region Properties

    /// <summary>
    /// <para>Der Indexcontainer der Datei</para>
    /// </summary>
    [XmlIgnore]
    [Browsable(false)]
    public IndexContainer Container
    {
      // A back-reference that is not serialized, so it must be restored after loading.
      get; set;
    }

    /// <summary>
    /// Ist es ein punkt aus einer externen Referenz
    /// </summary>
    [Browsable(false)]
    [XmlIgnore]
    public bool IsExternalIndex
    {
      get; set;
    }

    /// <summary>
    /// Die GUID zur Identifikation des Punktes
    /// </summary>
    [XmlElement(ElementName = "guid")]
    [Browsable(false)]
    public Guid Myguid
    {
      // Used in the capture file names, so changing it orphans existing images.
      get; set;
    }

    /// <summary>
    /// Der Hauptindex
    /// </summary>
    [XmlElement(ElementName = "majorindex")]
    [DisplayName("1. Hauptindex")]
    [Description("Der Hauptindex")]
    [Category("1 Index")]
    public string MajorIndex
    {
      get; set;
    }

    [Category("1 Index")]
    [XmlElement(ElementName = "minorindex")]
    [DisplayName("2. Unterindex")]
    [Description("Der Unterindex")]
    public string MinorIndex
    {
      get; set;
    }

    [Description("Der Suffix des Index")]
    [DisplayName("3. Suffix")]
    [Category("1 Index")]
    [XmlElement(ElementName = "suffix")]
    public string Suffix {
      get; set;
    }

    [DisplayName("4. Aktueller Index")]
    [Description("Der generierte Index der Datei")]
    [XmlIgnore]
    [ReadOnlyAttribute(true)]
    [Category("1 Index")]
    public string CurrentIndex
    {
      get
      {
        // Built as Major.MinorSuffix; for example "B", "2" and "a" give "B.2a". Null parts become
        // empty, so all three null give ".".
        return $"{MajorIndex}.{MinorIndex}{Suffix}";
      }
    }

    /// <summary>
    /// Das Datum der Änderung
    /// </summary>
    [Description("Das Datum des Index")]
    [XmlElement(ElementName = "date")]
    [DisplayName("5. Datum")]
    [Category("1 Index")]
    public DateTime Date { get { return date; } set { date = value; } }

    /// <summary>
    /// <para>Der Besitzer des Index Punktes</para>
    /// </summary>
    [XmlElement(ElementName = "owner")]
    [DisplayName("6. Ersteller")]
    [Description("Der Ersteller des aktuellen Indizes")]
    [Category("1 Index")]
    public string Owner { get { return owner; } set { owner = value; } }

    /// <summary>
    /// <para>Die Bemerkung</para>
    /// </summary>
    [XmlElement(ElementName = "description")]
    [DisplayName("7. Beschreibung")]
    [Description("Eine Beschreibung zum aktuellen Index der Datei")]
    [Category("1 Index")]
    public string Description { get { return description; } set { description = value; } }

    /// <summary>
    /// Die View-Liste
    /// </summary>
    [XmlArray("myindexviewobjects"), XmlArrayItem(typeof(IndexViewObject))]
    [Browsable(false)]
    public ArrayList IdxViewObjects
    {
      // The serializer accepts only IndexViewObject items in this list.
      get { return idxViewObjects; }
      set { idxViewObjects = value; }
    }

    #endregion Properties
  }
}
