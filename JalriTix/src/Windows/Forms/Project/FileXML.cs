/*
 * Root type for one File element. Name is an attribute, Version and Description are nullable child
 * elements, region cells sit inside a Region wrapper, and views repeat as View elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

namespace JalriTix.Windows.Forms.Project
{
  /// <remarks/>
  [System.Xml.Serialization.XmlRoot("File", Namespace = "", IsNullable = false)]
  public class FileXML
  {
    #region Fields

    /// <summary>
    /// XmlNamespaceDeclarations makes the serializer declare the prefixes held here when writing
    /// and fill them in when reading.
    /// </summary>
    [XmlNamespaceDeclarations]
    public XmlSerializerNamespaces xmlns = new XmlSerializerNamespaces();

    private string descriptionField;

    private string versionField;

    private List<FileRegionCell> regionField;

    private List<FileView> viewField;

    private string nameField;

    #endregion Fields

    #region Properties

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("Version", IsNullable = true)]
    public string Version
    {
      get { return versionField; }
      set { versionField = value; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("Description", IsNullable = true)]
    public string Description
    {
      get { return descriptionField; }
      set { descriptionField = value; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlArrayAttribute("Region")]
    [System.Xml.Serialization.XmlArrayItemAttribute("Cell", typeof(FileRegionCell), IsNullable = false)]
    public List<FileRegionCell> Region
    {
      // XmlArray writes one Region element that wraps a Cell element for each entry.
      get { return regionField; }
      set { regionField = value; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("View", IsNullable = true)]
    public List<FileView> View
    {
      get { return viewField; }
      set { viewField = value; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlAttributeAttribute("Name")]
    public string Name
    {
      get { return nameField; }
      set { nameField = value; }
    }

    #endregion Properties
  }
}
