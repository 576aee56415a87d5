/*
 * Loads the VOB length and area flags from JALRITIXSettings into two check boxes, and writes the
 * check box states back when the dialog closes with OK.
 */
using System;
using System.Windows.Forms;
using JalriTix.Localizator;

namespace JalriTix.Cad.Rme.UI
{
    /// <summary>
    /// Dialog for VOB calculation settings
    /// </summary>
    public partial class VOBSettingsDLG : Form
    {
        public VOBSettingsDLG()
        {
            InitializeComponent();
        }

        private void VOBSettingsDLG_Load(object sender, EventArgs e)
        {
            this._checkBoxVOBlength.Checked = JALRITIXSettings.VOBLength;
            this._checkBoxVOBarea.Checked = JALRITIXSettings.VOBArea;
        }

        private void VOBSettingsDLG_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The OK button's DialogResult property sets this to OK on click, so closing by other
            // means keeps the stored settings.
            if (DialogResult == DialogResult.OK)
            {
                JALRITIXSettings.VOBLength = this._checkBoxVOBlength.Checked;
                JALRITIXSettings.VOBArea = this._checkBoxVOBarea.Checked;
            }
        }

    }
}
