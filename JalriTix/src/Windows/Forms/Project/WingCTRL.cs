/*
 * User control that gives outside code its grid of wings.
 */
using System.Windows.Forms;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;

namespace JalriTix.Windows.Forms.Project
{
  public class WingCTRL : UserControl
  {
    #region Fields

    private System.Windows.Forms.Design.IWindowsFormsEditorService editorService = null;
    private IContainer components;
    private System.Windows.Forms.DataGridView dataGridViewWings;

    #endregion Fields

    /// <summary>
    /// Die Datentabelle der Bauabschnitte
    /// </summary>
    public DataGridView DataTableWings
    {
      // Read-only access to the designer-created grid; callers fill or read its rows.
      get { return dataGridViewWings; }
    }
  }
}
