using System;
using System.IO;
using System.Windows.Forms;

namespace JalriTix.Windows.Forms.Editors
{
    public partial class XMLEditorDLG
    {
        /// <summary>
        /// The file's text as read, to tell whether it was changed
        /// </summary>
        private string loadedText;

        public XMLEditorDLG()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the file into the editor; the title names the file
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.oldWindowsText = this.Text;
            if (!string.IsNullOrEmpty(Filename) && File.Exists(Filename))
            {
                this.loadedText = File.ReadAllText(Filename);
                this.xmlEditor1.Text = this.loadedText;
                this.Text = this.oldWindowsText + " - " + Filename;
            }
        }

        /// <summary>
        /// Changed text is written back to the file if the user agrees
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (this.loadedText != null && this.xmlEditor1.Text != this.loadedText)
            {
                DialogResult answer = MessageBox.Show(this, "Save changes to " + Filename + "?", this.oldWindowsText, MessageBoxButtons.YesNoCancel);
                if (answer == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
                else if (answer == DialogResult.Yes)
                {
                    File.WriteAllText(Filename, this.xmlEditor1.Text);
                }
            }
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.xmlEditor1 = new XmlEditor();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.xmlEditor1);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Name = "panel1";
            // 
            // xmlEditor1
            // 
            this.xmlEditor1.Dock = DockStyle.Fill;
            this.xmlEditor1.Name = "xmlEditor1";
            // 
            // XMLEditorDLG
            // 
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.panel1);
            this.Name = "XMLEditorDLG";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "XML Editor";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
