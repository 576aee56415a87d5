/*
 * One region cell. When serialized, Level and Division are written as XML attributes of the cell
 * element instead of child elements.
 */
using System.Xml.Serialization;

namespace JalriTix.Windows.Forms.Project
{
  /// <remarks/>
  public class FileRegionCell
  {
    #region Fields

    private string divisionField;

    private string levelField;

    #endregion Fields

    #region Properties

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute("Level")]
    public string Level
    {
      get { return levelField; }
      set { levelField = value; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute("Division")]
    public string Division
    {
      get { return divisionField; }
      set { divisionField = value; }
    }

    #endregion Properties
  }
}
