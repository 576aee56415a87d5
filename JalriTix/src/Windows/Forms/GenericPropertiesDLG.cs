using System.Windows.Forms;
using JalriTix.Utils;
namespace JalriTix.Windows.Forms {
 public partial class GenericPropertiesDLG:Form {private JalriTix.Utils.PropertyRowCollection mySelectedObjekts;private System.ComponentModel.IContainer components;private System.Windows.Forms.PropertyGrid grd_Properties;
  public JalriTix.Utils.PropertyRowCollection MySelectedObjekts {
 // The setter also binds the collection to the property grid, refreshing what it shows.
 get {return mySelectedObjekts;}set {mySelectedObjekts=value;grd_Properties.SelectedObject=mySelectedObjekts;}}
}}
