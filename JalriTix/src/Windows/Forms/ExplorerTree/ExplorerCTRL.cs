using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;
using JalriTix.Windows.Forms.Editors;

namespace JalriTix.Windows.Forms.ExplorerTree
{
    /// <summary>
    /// Folder tree picker made of a tree view, a path text box and a browse button backed by a
    /// folder browser dialog.
    /// </summary>
    public class ExplorerCTRL : UserControl
    {
        bool bInit;
        string[] ArrImpordFile;
        string Depo;

        private IContainer components;
        private TreeView TVDirectories;
        private TextBox TBDirectory;
        private Button BTBrowse;
        private FolderBrowserDialog folderBrowserDialog1;
        private ImageList imageList1;

        #region Properties...
        /// <summary>
        /// Gibt an ob Dateien eingearbeitet werden können oder nur als Info angezeigt werden
        /// </summary>
        public bool ImportFiles { get; set; }

        /// <summary>
        /// Plain auto-property; setting it does not by itself change Tree.CheckBoxes.
        /// </summary>
        public bool CheckBoxes { get; set; }

        /// <summary>
        /// Gibt den Baum Control zum weiteren bearbeiten heraus
        /// </summary>
        public TreeView Tree { get { return this.TVDirectories; } }

        /// <summary>
        /// Null until assigned; the array reference is stored as given.
        /// </summary>
        public string[] ImportFilesExtensions { get; set; }

        /// <summary>
        /// Gibt das Verzeichnis an welches standartmässig geöffnet wird 
        /// </summary>
        public string StartDirectory { get; set; }
        #endregion
    }
}
