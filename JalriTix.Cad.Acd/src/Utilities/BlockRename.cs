/*
 * Builds a fixed-size modal dialog whose two public text boxes the caller fills and reads.
 * NameCurrent is shown read-only and NameNew is edited. The OK and Cancel buttons close the form
 * with DialogResult.OK or DialogResult.Cancel.
 */
using System.Windows.Forms;

namespace JalriTix.Cad.Acd.Utilities
{
    /// <summary>
    /// Asks for the new name of a block definition: shows the current name and an editable new name;
    /// OK returns DialogResult.OK.
    /// </summary>
    public class BlockRename : Form
    {
        /// <summary>
        /// Public so the caller can set the current name before showing the dialog and read NameNew
        /// after it closes.
        /// </summary>
        public TextBox NameCurrent = new TextBox();
        public TextBox NameNew = new TextBox();

        public BlockRename()
        {
            var labelCurrent = new Label { Text = "Current name", Location = new System.Drawing.Point(12, 15), AutoSize = true };
            var labelNew = new Label { Text = "New name", Location = new System.Drawing.Point(12, 45), AutoSize = true };
            NameCurrent.SetBounds(110, 12, 220, 20);
            NameCurrent.ReadOnly = true;
            NameNew.SetBounds(110, 42, 220, 20);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(174, 75) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(255, 75) };
            Text = "Rename block";
            ClientSize = new System.Drawing.Size(342, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            // Enter presses OK and Escape presses Cancel, so the dialog result is set without any
            // click handler.
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { labelCurrent, NameCurrent, labelNew, NameNew, ok, cancel });
        }
    }
}
