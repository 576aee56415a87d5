/*
 * Builds a modal confirm dialog in code; ConfirmCutout puts the PfV text in the label and reports
 * whether OK closed the dialog.
 */
using System.Windows.Forms;
using Cad.CutOut.PfV;

namespace JalriTix.Cad.CutOut.PfV
{
    /// <summary>
    /// Shows a PfV's data with OK and Cancel.
    /// </summary>
    public class PfVViewDLG : Form, IPfVView
    {
        private readonly Label data = new Label { Dock = DockStyle.Fill, AutoSize = false };

        public PfVViewDLG()
        {
            Text = "PfV";
            Width = 360;
            Height = 240;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            // The fill label is added first so that the two bottom-docked buttons claim their
            // strips before it fills the rest.
            Controls.Add(data);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public bool ConfirmCutout(string pfvData)
        {
            data.Text = pfvData;
            // Cancel, Esc or closing the window all give false.
            return ShowDialog() == DialogResult.OK;
        }
    }
}
