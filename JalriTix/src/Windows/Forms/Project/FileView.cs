/*
 * One view entry of a file description for XML serialization. Its scalar settings are nullable
 * string elements, and it holds a list of viewport defaults.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JalriTix.Windows.Forms.Project
{
  /// <remarks/>
  [System.SerializableAttribute()]
  public class FileView
  {
    #region Fields

    private string viewTypeField;

    private string drawingScaleField;

    private string includeConstructsField;

    private string viewCategoryField;

    /// <summary>
    /// With XmlElement on a list, each item is written as a repeated ViewportDefault element with
    /// no wrapper around the list.
    /// </summary>
    private List<FileViewViewportDefault> viewportDefaultField;

    #endregion Fields

    #region Properties

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("ViewportDefault", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
    public List<FileViewViewportDefault> ViewportDefault
    {
      get { return viewportDefaultField; }
      set { viewportDefaultField = value; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("ViewType", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
    public string ViewType
    {
      // IsNullable = true makes a null value appear as an element marked xsi:nil instead of being
      // left out.
      get { return viewTypeField; }
      set { viewTypeField = value; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("DrawingScale", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
    public string DrawingScale
    {
      get { return drawingScaleField; }
      set { drawingScaleField = value; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("IncludeConstructs", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
    public string IncludeConstructs
    {
      get { return includeConstructsField; }
      set { includeConstructsField = value; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("ViewCategory", IsNullable = true)]
    public string ViewCategory
    {
      get { return viewCategoryField; }
      set { viewCategoryField = value; }
    }

    #endregion Properties
  }
}
