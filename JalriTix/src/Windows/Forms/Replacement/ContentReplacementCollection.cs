/*
 * XML root whose untyped ArrayList is written as a myreplacementobjects element, with each item
 * written as ReplacementDescriptionObject.
 */
using System.Collections;
using System.Xml.Serialization;
namespace JalriTix.Windows.Forms.Replacement {
 [XmlRoot("contentreplacementcollection")]public partial class ContentReplacementCollection {
  [XmlArrayItem(typeof(ReplacementDescriptionObject))][XmlArray("myreplacementobjects")]public ArrayList ReplacementObjects {get;set;}
 }
}
