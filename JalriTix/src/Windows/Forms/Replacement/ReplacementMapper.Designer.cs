using System.IO;
namespace JalriTix.Windows.Forms.Replacement
{
  public partial class ReplacementMapper : System.Windows.Forms.Form
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.replacersDirectory = new System.IO.DirectoryInfo(@"B:\Offline\Default\WorkSupply\Replacers");
      this.components = new System.ComponentModel.Container();
      this.propertyGrid = new System.Windows.Forms.PropertyGrid();
      this.listViewReplacements = new System.Windows.Forms.ListView();
      this.splitContainer = new System.Windows.Forms.SplitContainer();
      this.buttonOk = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonLoadFromBlocks = new System.Windows.Forms.Button();
      this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
      this.buttonClear = new System.Windows.Forms.Button();
      this.buttonRemove = new System.Windows.Forms.Button();
      this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
      this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
      this.buttonSave = new System.Windows.Forms.Button();
      this.labelStatus = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
      this.splitContainer.Panel1.SuspendLayout();
      this.splitContainer.Panel2.SuspendLayout();
      this.splitContainer.SuspendLayout();
      this.SuspendLayout();
      // 
      // propertyGrid
      // 
      this.propertyGrid.Location = new System.Drawing.Point(3, 87);
      this.propertyGrid.Name = "propertyGrid";
      this.propertyGrid.Size = new System.Drawing.Size(571, 415);
      this.propertyGrid.TabIndex = 6;
      // 
      // listViewReplacements
      // 
      this.listViewReplacements.Dock = System.Windows.Forms.DockStyle.Fill;
      this.listViewReplacements.Location = new System.Drawing.Point(0, 0);
      this.listViewReplacements.Name = "listViewReplacements";
      this.listViewReplacements.Size = new System.Drawing.Size(386, 502);
      this.listViewReplacements.TabIndex = 7;
      this.listViewReplacements.UseCompatibleStateImageBehavior = false;
      // 
      // splitContainer
      // 
      this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitContainer.Location = new System.Drawing.Point(0, 0);
      this.splitContainer.Name = "splitContainer";
      // 
      // splitContainer.Panel1
      // 
      this.splitContainer.Panel1.Controls.Add(this.propertyGrid);
      this.splitContainer.Panel1.Controls.Add(this.buttonOk);
      this.splitContainer.Panel1.Controls.Add(this.buttonCancel);
      this.splitContainer.Panel1.Controls.Add(this.buttonLoadFromBlocks);
      // 
      // splitContainer.Panel2
      // 
      this.splitContainer.Panel2.Controls.Add(this.buttonSave);
      this.splitContainer.Panel2.Controls.Add(this.labelStatus);
      this.splitContainer.Panel2.Controls.Add(this.buttonRemove);
      this.splitContainer.Panel2.Controls.Add(this.buttonClear);
      this.splitContainer.Panel2.Controls.Add(this.listViewReplacements);
      this.splitContainer.Size = new System.Drawing.Size(963, 506);
      this.splitContainer.SplitterDistance = 577;
      this.splitContainer.TabIndex = 8;
      // 
      // buttonOk
      // 
      this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOk.Location = new System.Drawing.Point(495, 9);
      this.buttonOk.Name = "buttonOk";
      this.buttonOk.Size = new System.Drawing.Size(75, 33);
      this.buttonOk.TabIndex = 1;
      this.buttonOk.Text = "Ja";
      this.buttonOk.UseVisualStyleBackColor = true;
      this.buttonOk.Click += new System.EventHandler(this.ButtonOk_Click);
      // 
      // buttonCancel
      // 
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Location = new System.Drawing.Point(414, 9);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 33);
      this.buttonCancel.TabIndex = 2;
      this.buttonCancel.Text = "Abbrechen";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
      // 
      // buttonLoadFromBlocks
      // 
      this.buttonLoadFromBlocks.Location = new System.Drawing.Point(8, 9);
      this.buttonLoadFromBlocks.Name = "buttonLoadFromBlocks";
      this.buttonLoadFromBlocks.Size = new System.Drawing.Size(120, 33);
      this.buttonLoadFromBlocks.TabIndex = 3;
      this.buttonLoadFromBlocks.Text = "Aus Blöcken laden";
      this.buttonLoadFromBlocks.UseVisualStyleBackColor = true;
      // 
      // buttonClear
      // 
      this.buttonClear.Location = new System.Drawing.Point(8, 15);
      this.buttonClear.Name = "buttonClear";
      this.buttonClear.Size = new System.Drawing.Size(75, 23);
      this.buttonClear.TabIndex = 8;
      this.buttonClear.Text = "Clear";
      this.buttonClear.UseVisualStyleBackColor = true;
      this.buttonClear.Click += new System.EventHandler(this.ButtonClear_Click);
      // 
      // buttonRemove
      // 
      this.buttonRemove.Location = new System.Drawing.Point(86, 15);
      this.buttonRemove.Name = "buttonRemove";
      this.buttonRemove.Size = new System.Drawing.Size(75, 23);
      this.buttonRemove.TabIndex = 9;
      this.buttonRemove.Text = "Remove";
      this.buttonRemove.UseVisualStyleBackColor = true;
      this.buttonRemove.Click += new System.EventHandler(this.ButtonRemove_Click);
      // 
      // buttonSave
      // 
      this.buttonSave.Location = new System.Drawing.Point(301, 15);
      this.buttonSave.Name = "buttonSave";
      this.buttonSave.Size = new System.Drawing.Size(75, 23);
      this.buttonSave.TabIndex = 11;
      this.buttonSave.Text = "SAVE";
      this.buttonSave.UseVisualStyleBackColor = true;
      this.buttonSave.Click += new System.EventHandler(this.ButtonSave_Click);
      // 
      // labelStatus
      // 
      this.labelStatus.Location = new System.Drawing.Point(166, 13);
      this.labelStatus.Name = "labelStatus";
      this.labelStatus.Size = new System.Drawing.Size(129, 28);
      this.labelStatus.TabIndex = 12;
      this.labelStatus.Text = "bjkbgjhfinkuyhtg";
      this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // ReplacementMapper
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(963, 506);
      this.Controls.Add(this.splitContainer);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.Name = "ReplacementMapper";
      this.Text = "Replacement Mapper";
      this.TopMost = true;
      this.splitContainer.Panel1.ResumeLayout(false);
      this.splitContainer.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
      this.splitContainer.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    private System.IO.DirectoryInfo replacersDirectory;
    private static ContentReplacementCollection contentReplacements;
    private System.Windows.Forms.Button buttonOk;
    private System.Windows.Forms.ListView listViewReplacements;
    private System.Windows.Forms.PropertyGrid propertyGrid;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonLoadFromBlocks;
    private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
    private System.Windows.Forms.SplitContainer splitContainer;
    private System.Windows.Forms.Button buttonClear;
    private System.Windows.Forms.Button buttonRemove;
    private System.Windows.Forms.OpenFileDialog openFileDialog;
    private System.Windows.Forms.SaveFileDialog saveFileDialog;
    private System.Windows.Forms.Button buttonSave;
    private System.Windows.Forms.Label labelStatus;

    public System.Windows.Forms.Button ButtonLoadFromBlocks
    {
      get
      {
        return this.buttonLoadFromBlocks;
      }
    }
  }
}
