/*
 * Default settings for one viewport, held entirely as strings for XML serialization. No element
 * name is given, so each element is named after its property. Every property is nullable, so a
 * null value is written as an xsi:nil element instead of being dropped.
 */
using System.Xml.Serialization;

namespace JalriTix.Windows.Forms.Project
{
  /// <remarks/>
  [System.SerializableAttribute()]

  public class FileViewViewportDefault
  {
    #region Fields

    /// <summary>
    /// All ten fields start as null and are only filled by the serializer or by a caller. No value
    /// is parsed or checked here, so handles, the scale and the type name stay plain text, whatever
    /// their content.
    /// </summary>
    private string descriptionField;

    private string layerSnapshotField;

    private string viewDirectionField;

    private string dispConfigField;

    private string bgnDispConfigField;

    private string viewportScaleField;

    private string modelSpaceViewHandleField;

    private string sheetViewIdField;

    private string titleBlockHandleField;

    private string defaultSheetViewNumberTypeField;

    #endregion Fields

    #region Properties

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
    public string Description
    {
      get { return descriptionField; }
      set { descriptionField = value; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
    public string LayerSnapshot
    {
      get { return layerSnapshotField; }
      set { layerSnapshotField = value; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
    public string ViewDirection
    {
      get { return viewDirectionField; }
      set { viewDirectionField = value; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
    public string DispConfig
    {
      get { return dispConfigField; }
      set { dispConfigField = value; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
    public string BgnDispConfig
    {
      get { return bgnDispConfigField; }
      set { bgnDispConfigField = value; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
    public string ViewportScale
    {
      get { return viewportScaleField; }
      set { viewportScaleField = value; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
    public string ModelSpaceViewHandle
    {
      // The handle is kept as the exact text read, and nothing here converts it.
      get { return modelSpaceViewHandleField; }
      set { modelSpaceViewHandleField = value; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
    public string SheetViewId
    {
      get { return sheetViewIdField; }
      set { sheetViewIdField = value; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
    public string TitleBlockHandle
    {
      get { return titleBlockHandleField; }
      set { titleBlockHandleField = value; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
    public string DefaultSheetViewNumberType
    {
      get { return defaultSheetViewNumberTypeField; }
      set { defaultSheetViewNumberTypeField = value; }
    }

    #endregion Properties
  }
}
