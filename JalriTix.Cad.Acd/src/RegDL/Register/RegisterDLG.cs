/*
 * Dialog showing a data grid beside a property grid in a split pane, built from the designer
 * layout.
 */
using System;
using System.Windows.Forms;

namespace JalriTix.Cad.Acd.RegDL.Register
{
    public partial class RegisterDLG : Form
    {
        RegisterCollection _regcoll;

        public RegisterDLG()
        {
            InitializeComponent();

            // Fill docking, set after InitializeComponent, overrides the designer's fixed sizes so
            // the panes resize with the form.
            _dataGridView.Dock = DockStyle.Fill;
            _propertyGridObjects.Dock = DockStyle.Fill;
            _splitContainer.Dock = DockStyle.Fill;

        }

        private void RegisterDLG_Load(object sender, EventArgs e)
        {

        }
    }
}
