/*
 * Input form whose Input and InputLabel read and write the text box and label directly, so the
 * form keeps no copy of its own.
 */
using System.Windows.Forms;
namespace JalriTix.Windows.Forms {
 public partial class GenericInputFrm:Form {private System.ComponentModel.IContainer components;private System.Windows.Forms.Button cmd_Ok;private System.Windows.Forms.TextBox txt_Input;private System.Windows.Forms.Label label1;
  public string Input {get {return txt_Input.Text;}set {txt_Input.Text=value;}}
  public string InputLabel {get {return label1.Text;}set {label1.Text=value;}}
}}
