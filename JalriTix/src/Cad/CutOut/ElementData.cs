/*
 * Read-only record of names, an integer id, three coordinates, a unique id and a folder.
 */
namespace Cad.CutOut {
 public class ElementData {private string document;private string element;private int id;private double x;private double y;private double z;private string uniqueId;private string folder;
  public string Document {get {return document;}}
  public string Element {get {return element;}}
  public int Id {get {return id;}}
  /// <summary>
  /// ToString() uses the current culture, so 1.5 may read "1,5" on some machines.
  /// </summary>
  public string X {get {return x.ToString();}}
  public string Y {get {return y.ToString();}}
  public string Z {get {return z.ToString();}}
  public string UniqueId {get {return uniqueId;}}
  public string Folder {get {return folder;}}
 }
}
