/*
 * One replacement rule from a source object to a target object, stored as plain get/set
 * properties. XmlElement gives each property its lowercase XML name, while DisplayName, Category
 * and Description label it in a PropertyGrid and group it under Source or Target; the German
 * descriptions are shown as written.
 */
using System.ComponentModel;
using System.Xml.Serialization;
namespace JalriTix.Windows.Forms.Replacement {
 /// <summary>
 /// Has only the implicit parameterless constructor and public get/set properties, which
 /// XmlSerializer needs to read it back.
 /// </summary>
 public class ReplacementDescriptionObject {
  [XmlElement("sourcename")][DisplayName("SourceName")][Category("Source")][Description("Der Name für das Sourceobjekt")]public string SourceName {get;set;}
  [Description("Der Objekttyp für das Sourceobjekt")][Category("Source")][XmlElement("sourcetype")][DisplayName("SourceType")]public ReplacementObjectType SourceType {get;set;}
  /// <summary>
  /// Per its description, true means a matching system mapping must exist; this class does not
  /// check it.
  /// </summary>
  [XmlElement("uselayer")][DisplayName("Layer2System")][Category("Source")][Description("Soll der Layer als Mapping für ein System verwendet werden? Wenn ja, muss auch ein entsprechendes Mapping für das System existieren!")]public bool UseLayerForSystemMapping {get;set;}
  [XmlElement("usesubstring")][DisplayName("UseSubString")][Description("Soll der Sourcename als Teilstring gesucht werden?")][Category("Source")]public bool UseSubString {get;set;}
  /// <summary>
  /// Given in degrees, per its description; as a double, fractional angles such as 22.5 round-trip
  /// through XML.
  /// </summary>
  [XmlElement("addrotation")][DisplayName("Add additional Rotation")][Category("Source")][Description("Zusätzlicher Rotationswinkel, wenn Source und Target unterschiedlich ausgerichtet sind. Angabe in Grad")]public double AddOnForRotation {get;set;}
  [Category("Source")][Description("Soll der Wert einer Eigenschaft in eine andere übertragen werden? Wird nur für Eigenschaften genutzt.")][XmlElement("transfervalue")][DisplayName("Transfer Value")]public bool TransferValue {get;set;}
  [XmlElement("targettype")][Category("Target")][Description("Der Objekttyp für das Targetobjekt")][DisplayName("Targettype")]public ReplacementObjectType TargetType {get;set;}
  [XmlElement("targetstylename")][DisplayName("Targetstylename")][Description("Der Style für das Targetobjekt")][Category("Target")]public string TargetStyleName {get;set;}
  [Category("Target")][XmlElement("targetstylesourcefile")][DisplayName("Targetstylesource")][Description("Der Filename für den Style des Targetobjekt")]public string TargetStyleSourceFile {get;set;}
  [XmlElement("forcereloadstyle")][DisplayName("ReloadStyle")][Category("Target")][Description("Soll der Stil des Zielobjektes auf jeden Fall neu geladen werden?")]public bool ForceReloadStyle {get;set;}
 }
}
