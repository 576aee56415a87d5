namespace JalriTix.Windows.Forms
{
  public partial class GenericPropertiesDLG
  {
    public GenericPropertiesDLG()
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
      this.grd_Properties = new System.Windows.Forms.PropertyGrid();
      this.SuspendLayout();
      // 
      // grd_Properties
      // 
      this.grd_Properties.Dock = System.Windows.Forms.DockStyle.Fill;
      this.grd_Properties.Name = "grd_Properties";
      this.grd_Properties.TabIndex = 0;
      // 
      // GenericPropertiesDLG
      // 
      this.ClientSize = new System.Drawing.Size(420, 560);
      this.Controls.Add(this.grd_Properties);
      this.Name = "GenericPropertiesDLG";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Properties";
      this.ResumeLayout(false);
    }
  }
}
