/*
 * Edits the guideline settings in a dialog: the guideline file, the shared parameter file, the
 * classification parameter name, and whether classifications are identified by identifier. On
 * load, the text boxes are filled from the settings manager. The browse buttons pick files with an
 * open-file dialog. OK writes every value back to the manager and to the project settings storage,
 * then closes with a true result.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using JalriTix.Rvt.AIA.Editor.Interfaces;
using JalriTix.AIA.Editor.Lib;
using JalriTix.AIA.Editor.Lib.Interfaces.Storage;
using JalriTix.Localizator;

namespace JalriTix.Rvt.AIA.Editor.UI.View
{
    /// <summary>
    /// Interaction logic for BimQSettings.xaml
    /// </summary>
    public partial class BimQSettings
    {

        /// <summary>
        /// Project-level storage that receives a copy of the same values when OK is pressed.
        /// </summary>
        IXStorage<AIAProjectSettings> settings;
        public BimQSettings(IGuidelineSettingsManager mngr, IXStorage<AIAProjectSettings> settings)
        {
            BimQSettingsManager = mngr;
            this.settings = settings;
            InitializeComponent();
        }

        private IGuidelineSettingsManager BimQSettingsManager { get; set; }

        /// <summary>
        /// Both targets get identical values. An indeterminate check box, whose IsChecked is null,
        /// is stored as false through GetValueOrDefault.
        /// </summary>
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            BimQSettingsManager.GuidelineFile = TxtboxfilebrowserXML.Text;
            BimQSettingsManager.SharedParameterFile = TxtboxfilebrowserTXT.Text;
            BimQSettingsManager.ClassificationParameter = TxtboxClassifyPropTXT.Text;
            BimQSettingsManager.IsIdentifiedById = CheckBoxClassificationIdentifier.IsChecked.GetValueOrDefault();
            BimQSettingsManager.SaveSettings();
            settings.SaveSettings(new AIAProjectSettings() { AIAClassifyProperty = TxtboxClassifyPropTXT.Text, AIAFile = TxtboxfilebrowserXML.Text, AIASharedParamFile = TxtboxfilebrowserTXT.Text, IsIdentifiedById = CheckBoxClassificationIdentifier.IsChecked.GetValueOrDefault() });
            DialogResult = true;
            Close();
        }

        private Filepicker m_filePicker = new Filepicker();

        /// <summary>
        /// Empty manager values leave the text boxes as the XAML initialised them. The check box is
        /// always set from the manager.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(BimQSettingsManager.GuidelineFile))
            {
                TxtboxfilebrowserXML.Text = BimQSettingsManager.GuidelineFile;
            }
            if (!string.IsNullOrEmpty(BimQSettingsManager.SharedParameterFile))
            {
                TxtboxfilebrowserTXT.Text = BimQSettingsManager.SharedParameterFile;
            }
            if (!string.IsNullOrEmpty(BimQSettingsManager.ClassificationParameter))
            {
                TxtboxClassifyPropTXT.Text = BimQSettingsManager.ClassificationParameter;

            }

            // Changing IsChecked raises the check box's Checked or Unchecked event, so a handler
            // attached there refreshes the label text.
            CheckBoxClassificationIdentifier.IsChecked = BimQSettingsManager.IsIdentifiedById;
        }

        private void BtnopenfilebrowserXML_Click(object sender, RoutedEventArgs e)
        {
            // Any exception raised while showing the dialog is reported in a message box instead
            // of propagating.
            try
            {
                // Although the controls are named XML, the filter offers only .json files.
                var dialog = new System.Windows.Forms.OpenFileDialog
                {
                    Filter = "JSON Files (*.json)|*.json",
                    FilterIndex = 1,
                    RestoreDirectory = true
                };
                if(dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    TxtboxfilebrowserXML.Text = dialog.FileName;
                    // The manager is updated as soon as a file is picked. Nothing is persisted
                    // until OK calls SaveSettings.
                    BimQSettingsManager.GuidelineFile = TxtboxfilebrowserXML.Text;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show($"{ex.Message}");
            }
        }

        private void BtnopenfilebrowserTXT_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dialog = new System.Windows.Forms.OpenFileDialog
                {
                    Filter = "TXT Files (*.txt)|*.txt",
                    FilterIndex = 1,
                    RestoreDirectory = true
                };

                // Follows the same flow as the guideline browse, limited to .txt files, and fills
                // the shared parameter path.
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    TxtboxfilebrowserTXT.Text = dialog.FileName;
                    BimQSettingsManager.SharedParameterFile = TxtboxfilebrowserTXT.Text;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show($"{ex.Message}");
            }
        }

        /// <summary>
        /// Chooses the label text from the box's state. The English phrases serve as localization
        /// keys for the translation provider.
        /// </summary>
        private void CheckBoxClassificationIdentifier_Checked(object sender, RoutedEventArgs e)
        {
            if (CheckBoxClassificationIdentifier.IsChecked.Value)
                ClassificationPropertyValueText.Content = GetTranslation("Identified by classification property identifier");
            else
                ClassificationPropertyValueText.Content = GetTranslation("Identified by classification property name");
        }

        /// <summary>
        /// Thin wrapper so that both label texts go through TranslationProvider.
        /// </summary>
        private static string GetTranslation(string localizationKey)
        {
            return TranslationProvider.GetTranslation(localizationKey);
        }
    }
}
