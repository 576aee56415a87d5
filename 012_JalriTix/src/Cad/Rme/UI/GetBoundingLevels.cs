using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JalriTix.Cad.Rme.UI
{
    /// <summary>
    /// Asks for the bottom and top level (or a single level) of the document, ordered by elevation.
    /// </summary>
    public class GetBoundingLevels : Form
    {
        private readonly ComboBox bottom = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        private readonly ComboBox top = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        private readonly Level[] levels;

        public GetBoundingLevels(UIDocument uidoc) : this(uidoc, false)
        {
        }

        public GetBoundingLevels(UIDocument uidoc, bool singleLevel)
        {
            levels = new FilteredElementCollector(uidoc.Document).OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.ProjectElevation).ToArray();
            Text = singleLevel ? "Level" : "Bottom and top level";
            Width = 300;
            Height = singleLevel ? 120 : 150;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(ok);
            AcceptButton = ok;
            if (!singleLevel)
            {
                top.Items.AddRange(levels.Select(l => (object)l.Name).ToArray());
                top.SelectedIndex = levels.Length - 1;
                Controls.Add(top);
            }
            bottom.Items.AddRange(levels.Select(l => (object)l.Name).ToArray());
            bottom.SelectedIndex = levels.Length > 0 ? 0 : -1;
            Controls.Add(bottom);
        }

        public Level LevelBottom { get { return bottom.SelectedIndex < 0 ? null : levels[bottom.SelectedIndex]; } }

        public Level LevelTop { get { return top.SelectedIndex < 0 ? null : levels[top.SelectedIndex]; } }
    }
}
