namespace JalriTix.Windows.Forms
{
  public partial class GenericInputFrm
  {
    public GenericInputFrm()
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
      this.label1 = new System.Windows.Forms.Label();
      this.txt_Input = new System.Windows.Forms.TextBox();
      this.cmd_Ok = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(12, 12);
      this.label1.Name = "label1";
      // 
      // txt_Input
      // 
      this.txt_Input.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.txt_Input.Location = new System.Drawing.Point(12, 36);
      this.txt_Input.Name = "txt_Input";
      this.txt_Input.Size = new System.Drawing.Size(260, 20);
      this.txt_Input.TabIndex = 0;
      // 
      // cmd_Ok
      // 
      this.cmd_Ok.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
      this.cmd_Ok.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.cmd_Ok.Location = new System.Drawing.Point(197, 66);
      this.cmd_Ok.Name = "cmd_Ok";
      this.cmd_Ok.Size = new System.Drawing.Size(75, 25);
      this.cmd_Ok.TabIndex = 1;
      this.cmd_Ok.Text = "OK";
      // 
      // GenericInputFrm
      // 
      this.AcceptButton = this.cmd_Ok;
      this.ClientSize = new System.Drawing.Size(284, 101);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.txt_Input);
      this.Controls.Add(this.cmd_Ok);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "GenericInputFrm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
