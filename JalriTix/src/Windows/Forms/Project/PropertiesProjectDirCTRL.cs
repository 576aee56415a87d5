/*
 * User control that edits a directory configuration collection in a property grid. It has buttons
 * to add, remove, open, save, import and export.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace JalriTix.Windows.Forms.Project
{
  public class PropertiesProjectDirCTRL : UserControl
  {
    #region Fields

    private DirectoryConfColl myConfig;

    private string dirPath;

    private IContainer components;
    private PropertyGrid propertyGrid;
    private Button buttonAdd;
    private Button buttonRemove;
    private ToolTip toolTip;
    private Button buttonOpen;
    private Button buttonSave;
    private Button buttonImport;
    private Button buttonExport;

    #endregion Fields

    /// <summary>
    /// Die Konfigurationen
    /// </summary>
    public DirectoryConfColl MyConfig {
      // Auto-property; null until assigned.
      get; set;
    }

    /// <summary>
    /// Der Verzeichnispfad
    /// </summary>
    public string DirPath
    {
      // Auto-property; null until assigned.
      get; set;
    }
  }
}
