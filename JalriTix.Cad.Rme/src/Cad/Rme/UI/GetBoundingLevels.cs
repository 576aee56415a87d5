/*
 * Builds a level-picking dialog in code. It collects every level of the document, sorts them by
 * elevation and offers them in two drop-down lists, hiding the second one when singleLevel is set.
 * The selected levels are read through LevelBottom and LevelTop after the dialog closes.
 */
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JalriTix.Cad.Rme.UI
{
    /// <summary>
    /// Asks for a bottom and a top level of the document, or for one level only.
    /// </summary>
    public class GetBoundingLevels : Form
    {
        /// <summary>
        /// DisplayMember shows each level by its Name, and DropDownList allows no free text entry.
        /// </summary>
        private readonly ComboBox _comboBottom = new ComboBox { Left = 12, Top = 12, Width = 260, DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name" };
        private readonly ComboBox _comboTop = new ComboBox { Left = 12, Top = 42, Width = 260, DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name" };

        public GetBoundingLevels(UIDocument uidoc, bool singleLevel = false)
        {
            Text = "Levels";
            ClientSize = new System.Drawing.Size(284, 105);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Level[] levels = new FilteredElementCollector(uidoc.Document).OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.Elevation).ToArray();
            _comboBottom.Items.AddRange(levels);
            _comboTop.Items.AddRange(levels);
            _comboTop.Visible = !singleLevel;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 116, Top = 72 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 197, Top = 72 };
            Controls.AddRange(new Control[] { _comboBottom, _comboTop, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Null when no level was picked in this list.
        /// </summary>
        public Level LevelBottom => _comboBottom.SelectedItem as Level;

        /// <summary>
        /// In single-level mode this list is hidden and stays empty, so the value is null.
        /// </summary>
        public Level LevelTop => _comboTop.SelectedItem as Level;
    }
}
