/*
 * Form showing a PropertyRowCollection in a PropertyGrid; setting MySelectedObjects stores it and
 * at once makes it the grid's SelectedObject, so the grid displays it.
 */
using System.Windows.Forms;
using JalriTix.Utils;
namespace JalriTix.Windows.Forms {
 public partial class GenericPropertiesDLG:Form {private JalriTix.Utils.PropertyRowCollection mySelectedObjects;private System.ComponentModel.IContainer components;private System.Windows.Forms.PropertyGrid grd_Properties;
  public JalriTix.Utils.PropertyRowCollection MySelectedObjects {
 get {return mySelectedObjects;}set {mySelectedObjects=value;grd_Properties.SelectedObject=mySelectedObjects;}}
}}
