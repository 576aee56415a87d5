namespace JalriTix.Cad.Acd.RegDL.Register
{
    partial class RegisterDLG
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.DataGridView _dataGridView;
        private System.Windows.Forms.PropertyGrid _propertyGridObjects;
        private System.Windows.Forms.SplitContainer _splitContainer;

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
            _dataGridView = new System.Windows.Forms.DataGridView();
            _propertyGridObjects = new System.Windows.Forms.PropertyGrid();
            _splitContainer = new System.Windows.Forms.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)_dataGridView).BeginInit();
            _splitContainer.Panel1.SuspendLayout();
            _splitContainer.Panel2.SuspendLayout();
            _splitContainer.SuspendLayout();
            SuspendLayout();
            // 
            // _dataGridView
            // 
            _dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _dataGridView.Location = new System.Drawing.Point(3, 50);
            _dataGridView.Name = "_dataGridView";
            _dataGridView.Size = new System.Drawing.Size(159, 101);
            _dataGridView.TabIndex = 0;
            // 
            // _propertyGridObjects
            // 
            _propertyGridObjects.Location = new System.Drawing.Point(47, 32);
            _propertyGridObjects.Name = "_propertyGridObjects";
            _propertyGridObjects.Size = new System.Drawing.Size(109, 137);
            _propertyGridObjects.TabIndex = 1;
            // 
            // _splitContainer
            // 
            _splitContainer.Location = new System.Drawing.Point(116, 12);
            _splitContainer.Name = "_splitContainer";
            // 
            // _splitContainer.Panel1
            // 
            _splitContainer.Panel1.Controls.Add(_dataGridView);
            // 
            // _splitContainer.Panel2
            // 
            _splitContainer.Panel2.Controls.Add(_propertyGridObjects);
            _splitContainer.Size = new System.Drawing.Size(292, 214);
            _splitContainer.SplitterDistance = 97;
            _splitContainer.TabIndex = 2;
            // 
            // RegisterDLG
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(599, 336);
            Controls.Add(_splitContainer);
            Name = "RegisterDLG";
            Text = "RegisterDLG";
            Load += new System.EventHandler(RegisterDLG_Load);
            ((System.ComponentModel.ISupportInitialize)_dataGridView).EndInit();
            _splitContainer.Panel1.ResumeLayout(false);
            _splitContainer.Panel2.ResumeLayout(false);
            _splitContainer.ResumeLayout(false);
            ResumeLayout(false);

        }

        #endregion
    }
}
