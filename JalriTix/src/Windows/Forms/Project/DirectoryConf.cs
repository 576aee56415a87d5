using JalriTix.Mathematics.Units;
using JalriTix.Windows.Forms.Editors;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Xml.Serialization;

namespace JalriTix.Windows.Forms.Project
{
  /// <summary>
  /// Eine Klasse der Konfiguration der HAUPTVERZEICHNISSE
  /// </summary>
  public class DirectoryConf
  {
    #region Fields

    /// <summary>
    /// Ist das Element aktiv?
    /// </summary>
    private bool confIsActive;

    /// <summary>
    /// Das Gewerk
    /// </summary>
    private Trades tradeDirectory;

    /// <summary>
    /// Das Kuerzel des Gewerks
    /// </summary>
    private string tradeShortCut;

    /// <summary>
    /// Die Zielgeschosse
    /// </summary>
    private string targetLevels;

    /// <summary>
    /// Die Zielfluegel
    /// </summary>
    private string targetWings;

    /// <summary>
    /// Die Namenssyntax
    /// </summary>
    private string namingTemplate;

    /// <summary>
    /// Das Zeichnungstemplate
    /// </summary>
    private string drawingTemplate;

    /// <summary>
    /// Die einzubindenden Gewerke
    /// </summary>
    private string tradesToInclude;

    /// <summary>
    /// Die Zeichnungseinheit
    /// </summary>
    private Unit.UnitType tradeUnit;

    /// <summary>
    /// Soll die Indexverwaltung aktiviert werden
    /// </summary>
    private bool generateIndexPac;

    /// <summary>
    /// Das SubType der Zeichnung. Das wird für Ansichtszeichnungen benötigt.
    /// </summary>
    private DWGSubType dwgSubType;

    /// <summary>
    /// Die ViewMaster Zeichnung
    /// </summary>
    private string drawingViewMaster;

    /// <summary>
    /// Das Quelllayout der Vorlagezeichnung
    /// </summary>
    private string sheetSourceLayout;

    /// <summary>
    /// Die Basissheetnumber
    /// </summary>
    private int sheetNumberBase;

    /// <summary>
    /// Das Increment der Sheetnumber
    /// </summary>
    private int sheetNumberIncrement;

    /// <summary>
    /// Die Einstellungen der Ansichten sollen genutzt werden
    /// </summary>
    private bool sheetUseViews;

    /// <summary>
    /// Die Referenzen sollen generiert werden
    /// </summary>
    private bool sheetAddReferences;

    #endregion Fields

    #region Properties

    /// <summary>
    /// Ist die Konfiguration aktiv?
    /// </summary>
    [ReadOnly(false)]
    [CategoryAttribute("0 Allgemeine Konfiguration"), DisplayName("Aktive Konfiguration")]
    [Description("Ist diese Konfiguration aktiv? Nur dann wird sie für die Generierung genutzt.")]
    [XmlElement(ElementName = "confisactive")]
    public bool ConfIsActive
    {
      // Only active configurations are used for generation. Inactive ones are still serialized, so
      // they survive a save and reload.
      get; set;
    }

    /// <summary>
    /// Das Gewerk
    /// </summary>
    [XmlElement(ElementName = "trade")]
    [ReadOnly(false)]
    [CategoryAttribute("0 Allgemeine Konfiguration"), DisplayName("Gewerk für Verzeichnis")]
    [Description("Das Gewerk für das Verzeichnis.")]
    public Trades TradeDirectory
    {
      // Serialized under "trade"; the XML element names here must stay stable or existing config
      // files lose the value on load.
      get; set;
    }

    /// <summary>
    /// Das Gewerkeshortcut
    /// </summary>
    [XmlElement(ElementName = "tradeshortcut")]
    [ReadOnly(false)]
    [CategoryAttribute("0 Allgemeine Konfiguration"), DisplayName("Gewerkabkürkung")]
    [Description("Der Shortcut für das Gewerk. Wird für die Namensbildung genutzt, wenn der Parameter genutzt wird.")]
    public string TradeShortCut
    {
      // Used in name generation only when the naming template uses the trade parameter.
      get; set;
    }

    /// <summary>
    /// Die Zielfluegel Liste von
    /// </summary>
    [XmlElement(ElementName = "targetwing")]
    [ReadOnly(false)]
    [CategoryAttribute("0 Allgemeine Konfiguration"), DisplayName("Standardflügel")]
    [Description("Welchem Standardbereich sollen die neuen Zeichnungen zugeordnet werden? Es muss die ID eingetragen werden! Mehrere Bauabschnitte mit Komma trennen!")]
    [EditorAttribute(typeof(WingsTypeEditor), typeof(UITypeEditor))]
    public string TargetWings
    {
      // Holds wing IDs, not names, separated by commas (for example "1,3"). The WingsTypeEditor
      // fills it from the grid.
      get { return targetWings; }
      set { targetWings = value; }
    }

    /// <summary>
    /// Die Zielgeschosse
    /// </summary>
    [Description("Welchen Geschossen sollen die neuen Zeichnungen zugeordnet werden? Es muss die ID eingetragen werden! Mehrere Geschosse mit Komma trennen!")]
    [EditorAttribute(typeof(LevelsTypeEditor), typeof(UITypeEditor))]
    [CategoryAttribute("0 Allgemeine Konfiguration"), DisplayName("Standardgeschosse")]
    [ReadOnly(false)]
    [XmlElement(ElementName = "targetlevels")]
    public string TargetLevels
    {
      // Holds level IDs separated by commas, in the same format as TargetWings. The
      // LevelsTypeEditor fills it.
      get { return targetLevels; }
      set { targetLevels = value; }
    }

    /// <summary>
    /// Die Namenssyntax für die Generierung
    /// </summary>
    [XmlElement(ElementName = "naming")]
    [CategoryAttribute("0 Allgemeine Konfiguration"), DisplayName("Namenssyntax")]
    [Description("In diesem Feld kann die Benennungssyntax für die Namensgenerierung eingetragen werden")]
    [EditorAttribute(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    [ReadOnly(false)]
    public string NamingTemplate
    {
      // The naming syntax may span several lines because it is edited with the multiline string
      // editor.
      get { return namingTemplate; }
      set { namingTemplate = value; }
    }

    /// <summary>
    /// Das Template für die Zeichnung
    /// </summary>
    [XmlElement(ElementName = "template")]
    [ReadOnly(false)]
    [CategoryAttribute("0 Allgemeine Konfiguration"), DisplayName("Zeichnungstemplate")]
    [EditorAttribute(typeof(TemplateFileNameEditor), typeof(UITypeEditor))]
    [Description("Hier kann ein alternatives Template für die neuen DWGss angegeben werden")]
    public string DrawingTemplate
    {
      // An alternative template for new drawings, picked through a file-name editor.
      get { return drawingTemplate; }
      set { drawingTemplate = value; }
    }

    /// <summary>
    /// Die einzubindenden Gewerke
    /// </summary>
    [XmlElement(ElementName = "tradestoinclude")]
    [CategoryAttribute("0 Allgemeine Konfiguration"), DisplayName("Einzubindende Gewerke")]
    [Description("Eine Liste der einzubindenden Gewerke. Eingetragen werden müssen die jeweils benutzten Gewerkeabkürzungen, eines pro Zeile.")]
    [EditorAttribute(typeof(MultilineStringEditor), typeof(UITypeEditor))]
    public string TradesToInclude
    {
      // Lists trade shortcuts one per line rather than comma-separated, unlike wings and levels.
      get { return tradesToInclude; }
      set { tradesToInclude = value; }
    }

    /// <summary>
    /// Die Einheit der Zeichnung. Wichtig für verschiedene Gewerke, die im AutoCAD ECS vorliegen, aber im WCS erzeugt werden.
    /// </summary>
    [XmlElement(ElementName = "tradeunit")]
    [CategoryAttribute("0 Allgemeine Konfiguration"), DisplayName("Zeichnungseinheiten")]
    [Description("Die Einheiten der Zeichnungen. Muss gesetzt werden, wenn die Zeichnungen nicht im selben Format wie die Hostzeichnungen vorliegen.")]
    public Unit.UnitType TradeUnit
    {
      // Must be set when the trade drawings are not in the same units as the host drawings.
      get { return tradeUnit; }
      set { tradeUnit = value; }
    }

    /// <summary>
    /// Sollen Indexobjekte zugeordnet werden?
    /// </summary>
    [ReadOnly(false)]
    [CategoryAttribute("1 Konstruktionen Konfiguration"), DisplayName("Indexverwaltung aktivieren")]
    [Description("Soll für jede erzeugte Konstruktion die Indexverwaltung aktiviert werden?")]
    [XmlElement(ElementName = "generateIndexPac")]
    public bool GenerateIndexPac
    {
      get; set;
    }

    /// <summary>
    /// Das Zeichnungssubtype
    /// </summary>
    [XmlElement(ElementName = "dwgsubtype")]
    [ReadOnly(false)]
    [CategoryAttribute("2 Ansichts Konfiguration"), DisplayName("Zeichnungstyp")]
    [Description("Der Zeichnungstyp für dieses Verzeichnis. Wird nur von Ansichten genutzt.")]
    public DWGSubType DwgSubType
    {
      // Only view drawings use this value.
      get { return dwgSubType; }
      set { dwgSubType = value; }
    }

    /// <summary>
    /// Die ViewMaster Zeichnung
    /// </summary>
    [XmlElement(ElementName = "viewmaster")]
    [CategoryAttribute("2 Ansichts Konfiguration"), DisplayName("Viewmaster")]
    [Description("Hier muss für Ansichtszeichnungen die zu verwendende ViewMaster Zeichnung mit entsprechenden Modellbereichsansichten eingetragen werden!")]
    [EditorAttribute(typeof(ViewMasterFileNameEditor), typeof(UITypeEditor))]
    [ReadOnly(false)]
    public string DrawingViewMaster
    {
      // For view drawings, this must name a ViewMaster drawing that contains the model-space
      // views.
      get { return drawingViewMaster; }
      set { drawingViewMaster = value; }
    }

    /// <summary>
    /// Die Quellgruppe
    /// </summary>
    [DisplayName("Quelllayout")]
    [Description("Der Name des Quelllayouts in der Vorlagezeichnung. Dieses wird gesucht und mit dem aktuellen Dateinamen umbenannt.")]
    [ReadOnly(false)]
    [XmlElement(ElementName = "sheetSourceLayout")]
    [CategoryAttribute("3 Plan Konfiguration")]
    public string SheetSourceLayout
    {
      // The layout with this name is looked up in the template drawing and renamed to the current
      // file name.
      get
      {
        return sheetSourceLayout;
      }

      set
      {
        sheetSourceLayout = value;
      }
    }

    /// <summary>
    /// Die Anfangsnummer für den Plan
    /// </summary>
    [XmlElement(ElementName = "sheetNumberBase")]
    [ReadOnly(false)]
    [CategoryAttribute("3 Plan Konfiguration"), DisplayName("Plannummer Basis")]
    [Description("Die Basisnummer für den Plan. Wird zum Aufnummerieren mit dem Inkrement genutzt.")]
    public int SheetNumberBase
    {
      // Combined with the increment to number sheets in sequence; for example, base 100 with
      // increment 10 gives 100, 110, 120.
      get { return sheetNumberBase; }
      set { sheetNumberBase = value; }
    }

    /// <summary>
    /// Das Inkrement für die Nummerierung
    /// </summary>
    [DisplayName("Plannummer Increment")]
    [XmlElement(ElementName = "sheetNumberIncrement")]
    [ReadOnly(false)]
    [CategoryAttribute("3 Plan Konfiguration")]
    [Description("Die Schrittweite der Plannummer")]
    public int SheetNumberIncrement
    {
      // The step between consecutive sheet numbers.
      get { return sheetNumberIncrement; }
      set { sheetNumberIncrement = value; }
    }

    /// <summary>
    /// Views benutzen
    /// </summary>
    [XmlElement(ElementName = "sheetUseViews")]
    [CategoryAttribute("3 Plan Konfiguration")]
    [Description("Sollen die Einstellungen der Ansichten genutzt werden?")]
    [ReadOnly(false)]
    [DisplayName("Ansichten benutzen")]
    public bool SheetUseViews
    {
      get { return sheetUseViews; }
      set { sheetUseViews = value; }
    }

    /// <summary>
    /// Automatische aufnahme der Zeichnungsreferenzen in den Titleblock
    /// </summary>
    [XmlElement(ElementName = "sheetAddReferences")]
    [ReadOnly(false)]
    [CategoryAttribute("3 Plan Konfiguration"), DisplayName("Plan Xrefs")]
    [Description("Sollen die Xrefs automatisch zugeordnet werden?")]
    public bool SheetAddReferences
    {
      get { return sheetAddReferences; }
      set { sheetAddReferences = value; }
    }

    #endregion Properties
  }
}
