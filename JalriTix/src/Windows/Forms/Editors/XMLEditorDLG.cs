/*
 * Form that keeps an XmlEditor, a panel, a saved window title and a components container, plus a
 * settable file name.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace JalriTix.Windows.Forms.Editors
{
    public partial class XMLEditorDLG : Form
    {
        private XmlEditor xmlEditor1;
        private string oldWindowsText;
        private IContainer components;
        private Panel panel1;

        public string Filename { get; set; }
    }    
}
