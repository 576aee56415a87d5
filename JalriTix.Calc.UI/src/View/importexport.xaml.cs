/*
 * Imports and exports the shared parameter calculation configurations as encrypted .configenc
 * files. Import clears both stored paths, runs the file picker, and if it yields a local path,
 * decrypts and parses the file and replaces StaticDataStructureVM.ParameterCalculationConfigs with
 * the result. Export asks for a target file and writes the current shared configurations through
 * DataManager, then reports success or failure. The status text block shows the last chosen path,
 * and the button images swap on mouse hover.
 */
using JalriTix.Calc.UI.DataStructure;
using JalriTix.Calc.UI.Helper;
using JalriTix.Localizator;
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

namespace JalriTix.Calc.UI.View
{
    /// <summary>
    /// Interaction logic for ImportExport.xaml
    /// </summary>
    public partial class ImportExport : Window
    {
        /// <summary>
        /// Has one member, so the default branch in OpenFileDialog only runs for a cast integer
        /// value.
        /// </summary>
        public enum FileFormat { configenc }

        public string ImportPath { get; set; }
        public string ExportPath { get; set; }
        public ImportExport()
        {
            InitializeComponent();
            ApplyIcons();
            this.txtBlock_Status.Text = string.Empty;
        }

        /// <summary>
        /// On OK this returns the chosen file name; for the other results it returns translated
        /// message text instead of a path. If an exception occurs it shows the message and returns
        /// the empty string. The caller uses Uri.TryCreate with UriKind.Absolute to tell a real
        /// path from message text.
        /// </summary>
        private string OpenFileDialog(FileFormat format)
        {
            string path = string.Empty;
            try
            {
                OpenFileDialog openFileDialog;
                switch (format)
                {
                    case FileFormat.configenc:
                        openFileDialog = new OpenFileDialog
                        {
                            DefaultExt = ".configenc",
                            Filter = $@"{TranslationProvider.GetTranslation("Encoded Config Files")}(*.configenc)|*.configenc",
                            RestoreDirectory = true
                        };
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                var openFileDialogReturn = openFileDialog.ShowDialog();
                if (openFileDialogReturn == System.Windows.Forms.DialogResult.OK)
                    path = openFileDialog.FileName;
                else if (openFileDialogReturn == System.Windows.Forms.DialogResult.Cancel)
                    path = TranslationProvider.GetTranslation("Cancelled");
                else if (openFileDialogReturn == System.Windows.Forms.DialogResult.None)
                    path = TranslationProvider.GetTranslation("You have not selected any files");
                else
                    path = TranslationProvider.GetTranslation("Unexpected Error");
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
            return path;
        }

        private void FilePickerCtrl_OnClickbtnBrowser_Clicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // A path such as C:\data\a.configenc parses as a file URI, and LocalPath turns it
                // back into C:\data\a.configenc. If parsing fails, ImportPath keeps the empty
                // value set by Btn_Import_Click.
                if (Uri.TryCreate(OpenFileDialog(FileFormat.configenc), UriKind.Absolute, out Uri uri))
                {
                    ImportPath = new Uri(uri.ToString()).LocalPath;
                    this.txtBlock_Status.Text = ImportPath;
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        private void Btn_Import_Click(object sender, RoutedEventArgs e)
        {
            string importMessage = TranslationProvider.GetTranslation("The configuration has been successfully imported!");
            string importTitle = TranslationProvider.GetTranslation("Import");

            // Both paths are cleared first, so a cancelled dialog cannot reuse the path from an
            // earlier import or export.
            ExportPath = string.Empty;
            ImportPath = string.Empty;
            FilePickerCtrl_OnClickbtnBrowser_Clicked(sender, e);

            // Only a path set by the picker gets past this check; cancel or error leaves the
            // string empty and nothing is loaded.
            if (ImportPath != null && ImportPath != string.Empty)
            {
                // The load is done in two steps, decrypting the file and then parsing it into
                // configurations. The parsed result replaces the shared configurations completely.
                var file = DataManager.LoadJsonAsEncryptedFile(ImportPath);
                StaticDataStructureVM.ParameterCalculationConfigs = JalriTix.Calc.UI.DataStructure.DataManager.LoadJSONFromExtensibleStorage(file);
                System.Windows.MessageBox.Show(importMessage, importTitle);
            }
        }
        private void Btn_Export_Click(object sender, RoutedEventArgs e)
        {
            string exportMessage = TranslationProvider.GetTranslation("The configuration has been successfully exported!");
            string exportTitle = TranslationProvider.GetTranslation("Export");
            string exportFailMessage = TranslationProvider.GetTranslation("The file could not be exported!");

            var saveFileDialog = new System.Windows.Forms.SaveFileDialog
            {
                Filter = $@"{TranslationProvider.GetTranslation("Encoded Config Files")}(*.configenc)|*.configenc",
                DefaultExt = ".configenc",
                AddExtension = true,
            };

            // Any dialog result other than OK leaves the paths and the status text unchanged.
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ImportPath = string.Empty;
                ExportPath = saveFileDialog.FileName;
                ParameterCalculationConfigs conf = StaticDataStructureVM.ParameterCalculationConfigs;

                // When no configurations are loaded, nothing is written and no message appears,
                // but the status text still shows the chosen path.
                if (conf != null)
                {
                    // A false result from the save is reported with the failure message, without a
                    // title.
                    if (DataManager.SaveJsonAsEncryptedFile(ExportPath, conf))
                    {
                        System.Windows.MessageBox.Show(exportMessage, exportTitle);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(exportFailMessage);
                    }
                }
                this.txtBlock_Status.Text = ExportPath;
            }
        }
        private void ApplyIcons()
        {
            var pathImport = @"Content\import.png";
            var pathExport = @"Content\export.png";
            var pathImportExport = @"Content\importexport_mouseover.png";

            // Each icon method and hover handler creates its own GetSourcesBase; no instance is
            // shared across this window.
            GetSourcesBase sourcesImportExport = new GetSourcesBase();

            this.img_Import.Source = sourcesImportExport.SourceImg(pathImport);
            this.img_Export.Source = sourcesImportExport.SourceImg(pathExport);
            this.imgIcon.Source = sourcesImportExport.SourceImg(pathImportExport);
        }

        private void Btnopenfilebrowser_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            GetSourcesBase sourcesImportExport = new GetSourcesBase();
            var pathOpenFileBrowser = @"Content\import_mouseover.png";
            this.img_Import.Source = sourcesImportExport.SourceImg(pathOpenFileBrowser);
        }
        private void Btnopenfilebrowser_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            GetSourcesBase sourcesImportExport = new GetSourcesBase();
            var pathOpenFileBrowser = @"Content\import.png";
            this.img_Import.Source = sourcesImportExport.SourceImg(pathOpenFileBrowser);
        }

        private void Btn_Export_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            GetSourcesBase sourcesImportExport = new GetSourcesBase();
            var pathExport = @"Content\export_mouseover.png";
            this.img_Export.Source = sourcesImportExport.SourceImg(pathExport);
        }
        private void Btn_Export_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var pathExport = @"Content\export.png";
            GetSourcesBase sourcesImportExport = new GetSourcesBase();
            this.img_Export.Source = sourcesImportExport.SourceImg(pathExport);
        }
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = System.Windows.WindowState.Minimized;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be dragged by this element while the left button is held down.
            DragMove();
        }

    }
}
