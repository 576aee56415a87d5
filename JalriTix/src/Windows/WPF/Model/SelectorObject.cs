/*
 * Plain settable pair of a name and an integer id.
 */
namespace JalriTix.Windows.WPF.Model {
 public class SelectorObject {
  public string Name {get;set;}
  public int Id {get;set;}
 }
}
