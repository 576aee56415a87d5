/*
 * Root holder for several File entries, serialized as repeated File elements directly under the
 * root.
 */
using System.Xml.Serialization;

namespace JalriTix.Windows.Forms.Project
{
  /// <remarks/>
  [System.SerializableAttribute()]
  [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = true)]
  public class NewDataSet
  {
    #region Fields

    private FileXML[] itemsField;

    #endregion Fields

    #region Properties

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("File", IsNullable = true)]
    public FileXML[] Items

    {
      get
      {
        // A null array writes no File elements.
        return this.itemsField;
      }

      set
      {
        this.itemsField = value;
      }
    }

    #endregion Properties
  }
}
