using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

[System.Serializable]
[GeneratedCode("xsd", "4.0.30319.1")]
[DebuggerStepThrough]
[DesignerCategory("code")]
[XmlType(AnonymousType = true)]
public class layerkeystylecollectionLayerkeystyleLayerkey
{
    private string nameField;

    private string descriptionField;

    private string layerField;

    private string colorField;

    private string linetypeField;

    private string lineweightField;

    [XmlAttribute]
    public string name
    {
        get { return this.nameField; }
        set { this.nameField = value; }
    }

    [XmlAttribute]
    public string description
    {
        get { return this.descriptionField; }
        set { this.descriptionField = value; }
    }

    [XmlAttribute]
    public string layer
    {
        get { return this.layerField; }
        set { this.layerField = value; }
    }

    [XmlAttribute]
    public string color
    {
        get { return this.colorField; }
        set { this.colorField = value; }
    }

    [XmlAttribute]
    public string linetype
    {
        get { return this.linetypeField; }
        set { this.linetypeField = value; }
    }

    [XmlAttribute]
    public string lineweight
    {
        get { return this.lineweightField; }
        set { this.lineweightField = value; }
    }
}
