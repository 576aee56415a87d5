/*
 * Builds a single-text-box dialog in code. The caller may prefill MyId, show the dialog and parse
 * the raw text after OK, because the form itself does no splitting or checking.
 */
using System.Windows.Forms;

namespace JalriTix.Cad.Rme.UI
{
    /// <summary>
    /// Asks for element ids, typed comma-separated.
    /// </summary>
    public class GetIdDLG : Form
    {
        private readonly TextBox _textBoxId = new TextBox { Left = 12, Top = 12, Width = 260 };

        public GetIdDLG()
        {
            Text = "Element Id";
            ClientSize = new System.Drawing.Size(284, 75);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 116, Top = 42 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 197, Top = 42 };
            Controls.AddRange(new Control[] { _textBoxId, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Returns the text exactly as typed, including separators and spaces.
        /// </summary>
        public string MyId { get => _textBoxId.Text; set => _textBoxId.Text = value; }
    }
}
