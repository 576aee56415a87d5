/*
 * Builds a fixed-size Windows Forms dialog in code with prefix and suffix text boxes. The caller
 * can set the properties to prefill them, show the dialog and read them back after OK.
 */
using System.Windows.Forms;

namespace JalriTix.Cad.Rme.MEP.Vob
{
    /// <summary>
    /// Asks for the prefix and suffix of the VOB index numbers.
    /// </summary>
    public class dlgIndex : Form
    {
        private readonly TextBox _textBoxPrefix = new TextBox { Left = 70, Top = 12, Width = 200 };
        private readonly TextBox _textBoxSuffix = new TextBox { Left = 70, Top = 40, Width = 200 };

        public dlgIndex()
        {
            Text = "Index";
            ClientSize = new System.Drawing.Size(284, 102);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // Each button's DialogResult closes the form with that result, so no click handlers
            // are needed; AcceptButton and CancelButton map Enter and Esc onto them.
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 114, Top = 70 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 195, Top = 70 };
            Controls.AddRange(new Control[]
            {
                new Label { Text = "Prefix", Left = 12, Top = 15, Width = 55 }, _textBoxPrefix,
                new Label { Text = "Suffix", Left = 12, Top = 43, Width = 55 }, _textBoxSuffix, ok, cancel
            });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string IndexPrefix { get => _textBoxPrefix.Text; set => _textBoxPrefix.Text = value; }
        public string IndexSuffix { get => _textBoxSuffix.Text; set => _textBoxSuffix.Text = value; }
    }
}
