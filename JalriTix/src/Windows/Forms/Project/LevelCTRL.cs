/*
 * User control that gives outside code its grid of levels.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace JalriTix.Windows.Forms.Project
{
  public class LevelCTRL : UserControl
  {
    #region Fields

    private System.Windows.Forms.Design.IWindowsFormsEditorService editorService = null;
    private IContainer components;
    private System.Windows.Forms.DataGridView dataGridViewLevels;

    #endregion Fields

    /// <summary>
    /// Die Tabelle der Geschosse
    /// </summary>
    public DataGridView DataTableLevels
    {
      // Read-only access to the designer-created grid.
      get { return dataGridViewLevels; }
    }
  }
}
