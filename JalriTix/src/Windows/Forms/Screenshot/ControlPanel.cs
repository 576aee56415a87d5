/*
 * Form with abort, rescale, screenshot and save-output controls and a message box; isRunning is
 * static, so all instances share it.
 */
using System.ComponentModel;
using System.Windows.Forms;
namespace JalriTix.Windows.Forms.Screenshot {
 public class ControlPanel:Form {private string fileName;private static bool isRunning;private System.ComponentModel.IContainer components;private Button cmd_Abort;private Button cmd_Rescale;private SaveFileDialog saveOutPut;private Button btn_DoScreenShot;private RichTextBox txt_Messages;
  public Form InstanceRef {get;set;}
 }
}
