using System.Drawing;
using System.Xml.Serialization;

namespace JalriTix.Windows.Forms.Index
{
  public partial class IndexContainer
  {
    /// <summary>
    /// The image captured before the current change, null until one is captured
    /// </summary>
    [XmlIgnore]
    public Image UpdateStartImage { get; set; }

    /// <summary>
    /// The image captured after the current change, null until one is captured
    /// </summary>
    [XmlIgnore]
    public Image UpdatedEndImage { get; set; }
  }
}
