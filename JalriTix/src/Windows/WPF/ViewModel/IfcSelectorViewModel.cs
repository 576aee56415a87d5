/*
 * Plain holder for a property set name and a diameter parameter name.
 */
namespace JalriTix.Windows.WPF.ViewModel {
 public class IfcSelectorViewModel {
  public string PropertySetName {get;set;}
  public string DiameterParameterName {get;set;}
 }
}
