namespace JalriTix.Windows.Forms.Editors
{
    public partial class XmlEditor
    {
        public XmlEditor()
        {
            InitializeComponent();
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
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // richTextBox1
            // 
            this.richTextBox1.AcceptsTab = true;
            this.richTextBox1.DetectUrls = false;
            this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox1.Font = new System.Drawing.Font("Courier New", 9F);
            this.richTextBox1.ForeColor = xmlValueColor;
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.WordWrap = false;
            this.richTextBox1.TextChanged += (s, e) => this.BTextChanged = true;
            // 
            // XmlEditor
            // 
            this.Controls.Add(this.richTextBox1);
            this.Name = "XmlEditor";
            this.Size = new System.Drawing.Size(600, 400);
            this.ResumeLayout(false);
        }
    }
}
