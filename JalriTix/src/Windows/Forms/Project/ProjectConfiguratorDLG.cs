/*
 * Dialog that combines a directory-properties control with an explorer control in a split layout.
 */
using System.Windows.Forms;
using System.ComponentModel;
using JalriTix.Windows.Forms.ExplorerTree;

namespace JalriTix.Windows.Forms.Project
{
  public class ProjectConfiguratorDLG : Form
  {
    #region Fields

    private PropertiesProjectDirCTRL propertiesDlg;
    private ExplorerCTRL explorerCtrl;
    private IContainer components;
    private FolderBrowserDialog folderBrowserDialog;
    private SplitContainer splitContainer;

    #endregion Fields

    #region Properties

    /// <summary>
    /// Das Dialogobjekt mit den Properties
    /// </summary>
    public PropertiesProjectDirCTRL PropertiesDlg
    {
      // Auto-property that stays null until a caller assigns it.
      get;
      set;
    }

    #endregion Properties
  }
}
