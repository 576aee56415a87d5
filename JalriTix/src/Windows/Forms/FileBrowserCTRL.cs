/*
 * Windows Forms user control with a list view, a favourites list, a path box, back and
 * add-favourite buttons, a folder dialog and tooltips; DirectoryList holds DirectoryInfo entries,
 * currentIndex starts at 0, and ExtensionsList is a single string.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
namespace JalriTix.Windows.Forms {
 public class FileBrowserCTRL:UserControl {private System.ComponentModel.IContainer components;private System.Windows.Forms.ListView lstView;private System.Windows.Forms.SplitContainer splitContainer1;private System.Windows.Forms.TextBox txtPath;private System.Windows.Forms.Button btnBack;private System.Windows.Forms.ListView lstFavs;private System.Windows.Forms.Button btn_AddFav;private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;private System.Windows.Forms.ColumnHeader col_Name;private System.Windows.Forms.ToolTip toolTip1;
  public List<DirectoryInfo>DirectoryList{get;set;}
  private int currentIndex;
  public string ExtensionsList{get;set;}
 }
}
