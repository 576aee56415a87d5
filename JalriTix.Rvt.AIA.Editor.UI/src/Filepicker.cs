/*
 * Shows WinForms open and save dialogs filtered to JSON and XML files, and reports the chosen path
 * through an out parameter. The return value is true only when the user confirms with OK. On any
 * other dialog result, the out string carries a translated status message instead of a path, so
 * callers must check the return value before using the string as a path. If showing a dialog
 * throws, the exception text appears in a message box and the method returns false.
 */
using System;
using JalriTix.Localizator;
using System.Windows.Forms;

namespace JalriTix.Rvt.AIA.Editor.UI
{
    public class Filepicker
    {
        /// <summary>
        /// Description and pattern alternate, separated by '|'. FilterIndex is 1-based, so index 1
        /// preselects the JSON pair.
        /// </summary>
        private const string filter = "Json Files (*.json)|*.json| XML Files (*.xml)|*.xml";

        public bool OpenFileDialog(out string filePath)
        {
            var fileFound = false;
            // Assigned before the try so the out parameter is set on every path; it stays empty if
            // constructing or showing the dialog throws.
            filePath = string.Empty;
            try
            {
                var openFileDialog = new OpenFileDialog
                {
                    Filter = filter,
                    FilterIndex = 1,
                    RestoreDirectory = true
                };
                // Blocks until the user closes the dialog.
                var result = openFileDialog.ShowDialog();
                switch (result)
                {
                    case DialogResult.OK:
                        fileFound = true;
                        filePath = openFileDialog.FileName;
                        break;

                    // Cancel and None put a translated message into the same out parameter that
                    // otherwise holds the path.
                    case DialogResult.Cancel:
                        filePath = TranslationProvider.GetTranslation("The Process has been cancelled");
                        break;

                    case DialogResult.None:
                        filePath = TranslationProvider.GetTranslation("No file has been chosen");
                        break;

                    default:
                        filePath = TranslationProvider.GetTranslation("Something went wrong, Please try again.");
                        break;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

            return fileFound;
        }

        /// <summary>
        /// Joins the process's current working directory with a fixed XML file name. Returns null
        /// if Path.Combine throws, for example on invalid path characters.
        /// </summary>
        public string FilePath()
        {
            var path = string.Empty;
            try
            {
                path = System.IO.Path.Combine(Environment.CurrentDirectory, "createdummyXML.xml");
            }
            catch (Exception)
            {
                return null;
            }

            return path;
        }

        /// <summary>
        /// Same contract as OpenFileDialog: true plus a path on OK, otherwise false plus a
        /// translated message.
        /// </summary>
        public bool SaveFileDialog(out string filePath)
        {
            var fileFound = false;
            filePath = string.Empty;
            try
            {
                var saveFileDialog = new SaveFileDialog
                {
                    Filter = filter,
                    FilterIndex = 1,
                    RestoreDirectory = true
                };
                var result = saveFileDialog.ShowDialog();
                switch (result)
                {
                    case DialogResult.OK:
                        fileFound = true;
                        filePath = saveFileDialog.FileName;
                        break;

                    case DialogResult.Cancel:
                        filePath = TranslationProvider.GetTranslation("The Process has been cancelled");
                        break;

                    case DialogResult.None:
                        filePath = TranslationProvider.GetTranslation("No file has been chosen");
                        break;

                    default:
                        filePath = TranslationProvider.GetTranslation("Something went wrong, Please try again.");
                        break;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

            return fileFound;
        }
    }
}
