namespace JalriTix.Cad.Rme.UI
{
    partial class VOBSettingsDLG
    {
        private System.ComponentModel.IContainer components = null;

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
            this._buttonOK = new System.Windows.Forms.Button();
            this._checkBoxVOBlength = new System.Windows.Forms.CheckBox();
            this._checkBoxVOBarea = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // _buttonOK
            // 
            this._buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._buttonOK.Location = new System.Drawing.Point(295, 138);
            this._buttonOK.Name = "_buttonOK";
            this._buttonOK.Size = new System.Drawing.Size(75, 23);
            this._buttonOK.TabIndex = 0;
            this._buttonOK.Text = "OK";
            this._buttonOK.UseVisualStyleBackColor = true;
            // 
            // _checkBoxVOBlength
            // 
            this._checkBoxVOBlength.AutoSize = true;
            this._checkBoxVOBlength.Location = new System.Drawing.Point(12, 32);
            this._checkBoxVOBlength.Name = "_checkBoxVOBlength";
            this._checkBoxVOBlength.Size = new System.Drawing.Size(170, 17);
            this._checkBoxVOBlength.TabIndex = 1;
            this._checkBoxVOBlength.Text = JalriTix.Localizator.TranslationProvider.GetTranslation("Enable VOB length calculation");
            this._checkBoxVOBlength.UseVisualStyleBackColor = true;
            // 
            // _checkBoxVOBarea
            // 
            this._checkBoxVOBarea.AutoSize = true;
            this._checkBoxVOBarea.Location = new System.Drawing.Point(12, 87);
            this._checkBoxVOBarea.Name = "_checkBoxVOBarea";
            this._checkBoxVOBarea.Size = new System.Drawing.Size(161, 17);
            this._checkBoxVOBarea.TabIndex = 2;
            this._checkBoxVOBarea.Text = JalriTix.Localizator.TranslationProvider.GetTranslation("Enable VOB area calculation");
            this._checkBoxVOBarea.UseVisualStyleBackColor = true;
            // 
            // VOBSettingsDLG
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(382, 173);
            this.Controls.Add(this._checkBoxVOBarea);
            this.Controls.Add(this._checkBoxVOBlength);
            this.Controls.Add(this._buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "VOBSettingsDLG";
            this.Text = "VOB " + JalriTix.Localizator.TranslationProvider.GetTranslation("Settings");
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.VOBSettingsDLG_FormClosed);
            this.Load += new System.EventHandler(this.VOBSettingsDLG_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button _buttonOK;
        private System.Windows.Forms.CheckBox _checkBoxVOBlength;
        private System.Windows.Forms.CheckBox _checkBoxVOBarea;
    }
}
