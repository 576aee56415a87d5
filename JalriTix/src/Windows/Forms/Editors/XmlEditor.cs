using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Resources;

namespace JalriTix.Windows.Forms.Editors
{
    /// <summary>
    /// User control wrapping a RichTextBox for XML editing, with one colour per token kind.
    /// </summary>
    public partial class XmlEditor : UserControl
    {


        #region Consts

        /// <summary>
        /// The colours are static, so changing one affects every editor in the process.
        /// </summary>
        private static Color xmlTagColor = Color.Blue;
        private static Color xmlAttributeColor = Color.Red;
        private static Color xmlValueColor = Color.Black;
        private static Color xmlCommentColor = Color.Green;

        private static Color xmlSyntaxErrorColor = Color.Crimson;
        private static Color xmlValidateErrorColor = Color.MediumTurquoise;
        #endregion

        /// <summary>
        /// Exposed read-only through TextHasChanged.
        /// </summary>
        private bool BTextChanged;
        private bool BTextPasted;

        private System.ComponentModel.IContainer components;
        private RichTextBox richTextBox1;
               

      
        /// <summary>
        /// Passes straight through to the inner RichTextBox, so the base Control.Text is never
        /// used.
        /// </summary>
        public override string Text
        {
            get
            {
                return this.richTextBox1.Text;
            }
            set
            {
                this.richTextBox1.Text = value;
            }
        }

        /// <summary>
        /// Gibt an ob der Xml Code unformatiert sein kann oder erzwingt ein formatieren
        /// </summary>
        public bool AllowXmlFormatting { get; set; }

        /// <summary>
        /// Schreibgeschützt ja nein ?
        /// </summary>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Gibt an ob am Text beim waren von TextChanged und Formatierung etwas im Text gändert wurde
        /// wenn das Flag gesetzt ist  bedeutet dies das u.U. der Text an einer Stelle im Text gändert wurde.
        /// der Flag wird erst mit dem nächsten Formatstring zurrückgesetzt
        /// </summary>
        public bool TextHasChanged { get { return this.BTextChanged; } }
    }
}
