using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace JalriTix.Windows.Forms.Project
{
  /// <summary>
  /// Eine Liste von Verzeichnissen mit ProjektinformationenXML Daten für die Erzeugung der Zeichnungsstruktur
  /// </summary>
  [XmlRoot]
  public partial class DirectoryConfColl : IList<DirectoryConf>
  {
    #region Fields

    /// <summary>
    /// Ein Backing Store
    /// </summary>
    private readonly IList<DirectoryConf> myBackingStore;

    private string filenamePac;

    private bool itemChanged;

    #endregion Fields

    #region Properties

    /// <summary>
    /// Der Dateiname der Config
    /// </summary>
    [Description("Der Dateiname der Config")]
    [XmlElement(ElementName = "filename")]
    [ReadOnlyAttribute(true)]
    [CategoryAttribute("5 Beschreibung"), DisplayName("Dateiname")]
    public string FilenamePac { get; set; }

    /// <summary>
    /// <para>Es wurden eine Veränderung an dem Objekt vorgenommen</para>
    /// </summary>
    [ReadOnlyAttribute(true)]
    [CategoryAttribute("5 Beschreibung"), DisplayName("Objekt wurde geändert")]
    [Description("Es wurden Änderungen an dem Objekt durchgeführt")]
    [XmlIgnore]
    public bool ItemChanged
    {
      // Not serialized, so a reloaded collection always starts with this flag false.
      get; set;
    }
    /// <summary>
    /// Count, IsReadOnly and the indexer forward straight to the backing store, so an out-of-range
    /// index throws as the underlying IList does.
    /// </summary>
    public int Count => myBackingStore.Count;

    public bool IsReadOnly => myBackingStore.IsReadOnly;

    public DirectoryConf this[int index] { get => myBackingStore[index]; set => myBackingStore[index] = value; }

    #endregion Properties
  }
}
