/*
 * Form exposing its RichTextBox control so callers fill or read it directly.
 */
using System.ComponentModel;
using System.Windows.Forms;
namespace JalriTix.Windows.Forms.Versions {
 public class DLG_Modules:Form {private System.ComponentModel.IContainer components;private System.Windows.Forms.RichTextBox myTextBox;
  public RichTextBox MyTextBox{get{return myTextBox;}}
}}
