/*
 * Dialog with user and password boxes; UserName and Password return the TextBox controls, not
 * their text, so callers read Text and may change other settings themselves.
 */
using System.Windows.Forms;
namespace JalriTix.Windows.Forms.UAC {
 public class UAC_DLG:Form {private System.ComponentModel.IContainer components;private System.Windows.Forms.Button btn_OK;private System.Windows.Forms.Label label1;private System.Windows.Forms.Label label2;private System.Windows.Forms.TextBox txtUser;private System.Windows.Forms.TextBox txtPassword;private System.Windows.Forms.TextBox textBox1;private System.Windows.Forms.Button btn_abort;
  public TextBox UserName {get {return txtUser;}}
  public TextBox Password {get {return txtPassword;}}
}}
