/*
 * Shows the IsoObject entries of an IsoContainer in a list, with OK, Remove and Cancel buttons.
 * The caller assigns MyIsoContainer before showing the form. It then reads the DialogResult (OK,
 * No or Cancel) and takes the chosen entry from GetSelectedIsoItem.
 */
using System.Windows.Forms;

namespace JalriTix.Cad.Ame.Insulation
{
    /// <summary>
    /// Lists the insulation types of the configuration; OK applies the selected one, "Remove"
    /// answers No (insulation is taken off), Cancel changes nothing.
    /// </summary>
    public class IsoDLG : Form
    {
        private readonly ListBox listIso = new ListBox { Dock = DockStyle.Fill };
        private IsoContainer _isoContainer;

        public IsoDLG()
        {
            Text = "Insulation";
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 35 };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Name = "buttonOK" };
            Button remove = new Button { Text = "Remove", DialogResult = DialogResult.No, Name = "buttonRemove" };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Name = "buttonCancel" };
            buttons.Controls.AddRange(new Control[] { ok, remove, cancel });
            Controls.Add(listIso);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public IsoContainer MyIsoContainer
        {
            get { return _isoContainer; }
            // Replaces the list contents with the container's objects and preselects the first, so
            // OK on an untouched list returns the first entry; assigning null throws when
            // IsoObjects is read.
            set
            {
                _isoContainer = value;
                listIso.Items.Clear();
                foreach (IsoObject iso in value.IsoObjects)
                    listIso.Items.Add(iso);
                if (listIso.Items.Count > 0)
                    listIso.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Null when the list is empty and so nothing is selected.
        /// </summary>
        public IsoObject GetSelectedIsoItem()
        {
            return listIso.SelectedItem as IsoObject;
        }
    }
}
