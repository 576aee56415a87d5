/*
 * Shows the appSettings of the file named by ConfigFilename in a two-column grid and writes them
 * back. OnLoad rebuilds the grid and reopens the configuration each time the form loads. The save
 * handler depends on that: it rewrites the whole appSettings section from the grid through that
 * same Configuration object. Close cancels the dialog without saving, and help starts
 * HelpContentLocation.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace JalriTix.ConfigManager.Editor
{
    /// <summary>
    /// Edits the appSettings of a .config file: one row per key, saved back into the file.
    /// </summary>
    public class ConfigEditor : Form
    {
        /// <summary>
        /// Null until OnLoad opens an existing file; the save button is enabled only after it is
        /// set.
        /// </summary>
        private Configuration m_Configuration;
        private DataGridView gridSettings;
        private DataGridViewTextBoxColumn columnKey;
        private DataGridViewTextBoxColumn columnValue;
        private Button buttonSave;
        private Button buttonClose;
        private Button buttonHelp;
        private Label labelFile;

        public ConfigEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The .config file to edit
        /// </summary>
        public string ConfigFilename { get; set; }

        /// <summary>
        /// True when an application (the CAD host) opens the editor for its own configuration
        /// </summary>
        public bool RunFromApplication { get; set; }

        /// <summary>
        /// Address of the help pages; the help button opens it
        /// </summary>
        public string HelpContentLocation { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            labelFile.Text = ConfigFilename;
            buttonHelp.Enabled = !string.IsNullOrEmpty(HelpContentLocation);
            // Cleared on every load, so a form shown again reads the file anew instead of keeping
            // old rows.
            gridSettings.Rows.Clear();
            m_Configuration = null;
            if (string.IsNullOrEmpty(ConfigFilename) || !File.Exists(ConfigFilename))
            {
                // With no file to edit, save stays off, so ButtonSave_Click never runs with a null
                // m_Configuration.
                buttonSave.Enabled = false;
                return;
            }

            // The mapping opens the named file rather than the running program's own .config.
            ExeConfigurationFileMap map = new ExeConfigurationFileMap { ExeConfigFilename = ConfigFilename };
            m_Configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            foreach (KeyValueConfigurationElement setting in m_Configuration.AppSettings.Settings)
            {
                gridSettings.Rows.Add(setting.Key, setting.Value);
            }
            buttonSave.Enabled = true;
        }

        /// <summary>
        /// Writes the rows into the file: keys no longer listed are removed
        /// </summary>
        private void ButtonSave_Click(object sender, EventArgs e)
        {
            KeyValueConfigurationCollection settings = m_Configuration.AppSettings.Settings;
            settings.Clear();
            foreach (DataGridViewRow row in gridSettings.Rows)
            {
                string key = row.Cells[0].Value as string;
                // The grid's empty new-row line and rows without a key are skipped, so any values
                // typed in them are lost.
                if (row.IsNewRow || string.IsNullOrEmpty(key)) continue;
                // Remove before Add makes the last row win for a key typed twice, e.g. rows A=1
                // then A=2 save A=2.
                settings.Remove(key);
                settings.Add(key, row.Cells[1].Value as string ?? string.Empty);
            }
            // Modified writes only the changed settings back into the file.
            m_Configuration.Save(ConfigurationSaveMode.Modified);
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
            Process.Start(HelpContentLocation);
        }

        private void InitializeComponent()
        {
            this.gridSettings = new DataGridView();
            this.columnKey = new DataGridViewTextBoxColumn();
            this.columnValue = new DataGridViewTextBoxColumn();
            this.buttonSave = new Button();
            this.buttonClose = new Button();
            this.buttonHelp = new Button();
            this.labelFile = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.gridSettings)).BeginInit();
            this.SuspendLayout();
            // 
            // labelFile
            // 
            this.labelFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelFile.AutoEllipsis = true;
            this.labelFile.Location = new Point(12, 9);
            this.labelFile.Name = "labelFile";
            this.labelFile.Size = new Size(660, 20);
            // 
            // gridSettings
            // 
            this.gridSettings.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.gridSettings.Columns.AddRange(new DataGridViewColumn[] { this.columnKey, this.columnValue });
            this.gridSettings.Location = new Point(12, 32);
            this.gridSettings.Name = "gridSettings";
            this.gridSettings.Size = new Size(660, 320);
            this.columnKey.HeaderText = "Key";
            this.columnKey.Name = "columnKey";
            this.columnKey.Width = 220;
            this.columnValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.columnValue.HeaderText = "Value";
            this.columnValue.Name = "columnValue";
            // 
            // buttonHelp
            // 
            this.buttonHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.buttonHelp.Location = new Point(12, 362);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new Size(90, 27);
            this.buttonHelp.Text = "Help";
            this.buttonHelp.Click += new EventHandler(this.ButtonHelp_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonSave.Location = new Point(486, 362);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new Size(90, 27);
            this.buttonSave.Text = "Save";
            this.buttonSave.Click += new EventHandler(this.ButtonSave_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonClose.DialogResult = DialogResult.Cancel;
            this.buttonClose.Location = new Point(582, 362);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new Size(90, 27);
            this.buttonClose.Text = "Close";
            // 
            // ConfigEditor
            // 
            this.CancelButton = this.buttonClose;
            this.ClientSize = new Size(684, 401);
            this.Controls.Add(this.labelFile);
            this.Controls.Add(this.gridSettings);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonClose);
            this.Name = "ConfigEditor";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Configuration";
            ((System.ComponentModel.ISupportInitialize)(this.gridSettings)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
