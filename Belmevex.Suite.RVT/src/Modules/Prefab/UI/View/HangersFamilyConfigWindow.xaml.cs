/*
 * A WPF dialog that picks the family and family type to use for profile bars, round hangers and
 * rectangular hangers. Every instance of the window binds to one static view model, so selections
 * carry over from one opening to the next. Save hands that view model to
 * HangerConfigurationsHolder. Export writes the selected names to a JSON file. Import reads names
 * back, turns them into ids against the project's families, and reopens the dialog with the
 * result.
 */
using JalriTix.Cad.Rme.Utils;
using JalriTix.Localizator;
using JalriTix.Rvt.AIA.Editor.UI;

using Belmevex.Suite.RVT.Modules.Prefab.DataHold;
using Belmevex.Suite.RVT.Modules.Prefab.UI.ViewModel;
using Belmevex.Suite.RVT.Utils;

using System.IO;
using System.Windows;

using Application = System.Windows.Application;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;

namespace Belmevex.Suite.RVT.Modules.Prefab.UI.View
{
    /// <summary>
    /// Interaction logic for HangersFamilyConfigWindow.xaml
    /// </summary>
    public partial class HangersFamilyConfigWindow : Window
    {
        /// <summary>
        /// Shared by all instances and created only once, by the first constructor call; a change
        /// made through one window shows up in the next window opened.
        /// </summary>
        public static HangersFamilyConfigsVM hangersVM;
        public HangersFamilyConfigWindow()
        {
            InitializeComponent();
            // Reusing an existing view model is what keeps earlier selections when the window is
            // opened again.
            if (hangersVM == null)
            {
                hangersVM = new HangersFamilyConfigsVM();
            }
            // The family list is reassigned on every construction, so the view model sees the
            // holder's current families even when it was created earlier.
            hangersVM.fvm = HangerConfigurationsHolder.FamiliesHolder;
            this.DataContext = hangersVM;
        }
        /// <summary>
        /// Copies only the six id values, not names or the family list, and writes them into the
        /// static view model, so calling it on any instance changes what every window shows.
        /// </summary>
        public void InitializeSettings(HangersFamilyConfigsVM xConfigs)
        {
            hangersVM.SelectedProfileBarFamilyId = xConfigs.SelectedProfileBarFamilyId;
            hangersVM.SelectedProfileBarFamilySymbolId = xConfigs.SelectedProfileBarFamilySymbolId;
            hangersVM.SelectedRoundHangerFamilyId = xConfigs.SelectedRoundHangerFamilyId;
            hangersVM.SelectedRoundHangerFamilySymbolId = xConfigs.SelectedRoundHangerFamilySymbolId;
            hangersVM.SelectedRectangularHangerFamilyId = xConfigs.SelectedRectangularHangerFamilyId;
            hangersVM.SelectedRectangularHangerFamilySymbolId = xConfigs.SelectedRectangularHangerFamilySymbolId;
        }

        private void Save_Button_Click(object sender, RoutedEventArgs e)
        {
            // The message tells the user that the settings stay only once the project itself is
            // saved.
            MessageBox.Show(TranslationProvider.GetTranslation("Please save your project to keep your settings."), "Hangers - Family Configurator", MessageBoxButtons.OK);
            HangerConfigurationsHolder.HangersFamilyConfigs = new HangersFamilyConfigsVM();
            HangerConfigurationsHolder.HangersFamilyConfigs = hangersVM;
        }

        private void Close_Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Export_Button_Click(object sender, RoutedEventArgs e)
        {
            // Returning from the picker without a path ends the export before anything is written.
            string folderPath = string.Empty;
            Filepicker filePicker = new Filepicker();
            // Cancelling the dialog ends the export without writing anything.
            if (!filePicker.SaveFileDialog(out folderPath))
            {
                return;
            }

            string path = folderPath.ToString();

            // Names are written rather than ids, and import maps them back to ids. A
            // null-conditional gives a null name for any slot with nothing selected.
            HangersFamilyConfigNames hangerFamilyConfigurationNames = new HangersFamilyConfigNames
            {
                ProfileBarFamilyName = hangersVM.SelectedProfileBarFamily?.Name,
                ProfileBarFamilySymbolName = hangersVM.SelectedProfileBarFamilySymbol?.Name,
                RoundHangerFamilyName = hangersVM.SelectedRoundHangerFamily?.Name,
                RoundHangerFamilySymbolName = hangersVM.SelectedRoundHangerFamilySymbol?.Name,
                RectangularHangerFamilyName = hangersVM.SelectedRectangularHangerFamily?.Name,
                RectangularHangerFamilySymbolName = hangersVM.SelectedRectangularHangerFamilySymbol?.Name,
            };

            // The object is first serialized to a JSON string, and that string is then written to
            // the chosen path.
            string jsonObject = SerializationUtils.WriteObjToString(hangerFamilyConfigurationNames);

            SerializationUtils.WriteToJsonFile(jsonObject, path);

            MessageBox.Show(TranslationProvider.GetTranslation("Family Configurations are exported successfully."), "Hangers - Family Configurator", MessageBoxButtons.OK);
        }

        private void Import_Button_Click(object sender, RoutedEventArgs e)
        {
            string folderPath;
            Filepicker filePicker = new Filepicker();
            if (filePicker.OpenFileDialog(out folderPath))
            {
                // Despite its name, this variable holds the file's text, which is then
                // deserialized.
                string path = File.ReadAllText(folderPath);
                HangersFamilyConfigNames hangersFamilyConfigNames = SerializationUtils.ReadStringToObj<HangersFamilyConfigNames>(path);

                // A fresh view model supplies the default ids that are kept for any slot whose
                // lookup fails.
                HangersFamilyConfigsVM hangersFamilyConfigurations = new HangersFamilyConfigsVM();

                // The same family and type name pair is looked up twice in the project's families:
                // with true for the family id and with false for the type id.
                int profileBarFamilyId = RmeUtils.GetElementId(true, hangersFamilyConfigNames.ProfileBarFamilyName, hangersFamilyConfigNames.ProfileBarFamilySymbolName, HangerConfigurationsHolder.FamiliesHolder.FamiliesInProject);
                int profileBarFamilySymbolId = RmeUtils.GetElementId(false, hangersFamilyConfigNames.ProfileBarFamilyName, hangersFamilyConfigNames.ProfileBarFamilySymbolName, HangerConfigurationsHolder.FamiliesHolder.FamiliesInProject);
                // A lookup result of 0 keeps the fresh view model's default. For example, if the
                // file names a profile bar family that is not in the project, GetElementId gives 0
                // and the default id stays.
                hangersFamilyConfigurations.SelectedProfileBarFamilyId = profileBarFamilyId == 0 ? hangersFamilyConfigurations.SelectedProfileBarFamilyId : profileBarFamilyId;
                hangersFamilyConfigurations.SelectedProfileBarFamilySymbolId = profileBarFamilySymbolId == 0 ? hangersFamilyConfigurations.SelectedProfileBarFamilySymbolId : profileBarFamilySymbolId;

                int roundHangerFamilyId = RmeUtils.GetElementId(true, hangersFamilyConfigNames.RoundHangerFamilyName, hangersFamilyConfigNames.RoundHangerFamilySymbolName, HangerConfigurationsHolder.FamiliesHolder.FamiliesInProject);
                int roundHangerFamilySymbolId = RmeUtils.GetElementId(false, hangersFamilyConfigNames.RoundHangerFamilyName, hangersFamilyConfigNames.RoundHangerFamilySymbolName, HangerConfigurationsHolder.FamiliesHolder.FamiliesInProject);
                hangersFamilyConfigurations.SelectedRoundHangerFamilyId = roundHangerFamilyId == 0 ? hangersFamilyConfigurations.SelectedRoundHangerFamilyId : roundHangerFamilyId;
                hangersFamilyConfigurations.SelectedRoundHangerFamilySymbolId = roundHangerFamilySymbolId == 0 ? hangersFamilyConfigurations.SelectedRoundHangerFamilySymbolId : roundHangerFamilySymbolId;

                int rectangularHangerFamilyId = RmeUtils.GetElementId(true, hangersFamilyConfigNames.RectangularHangerFamilyName, hangersFamilyConfigNames.RectangularHangerFamilySymbolName, HangerConfigurationsHolder.FamiliesHolder.FamiliesInProject);
                int rectangularHangerFamilySymbolId = RmeUtils.GetElementId(false, hangersFamilyConfigNames.RectangularHangerFamilyName, hangersFamilyConfigNames.RectangularHangerFamilySymbolName, HangerConfigurationsHolder.FamiliesHolder.FamiliesInProject);
                hangersFamilyConfigurations.SelectedRectangularHangerFamilyId = rectangularHangerFamilyId == 0 ? hangersFamilyConfigurations.SelectedRectangularHangerFamilyId : rectangularHangerFamilyId;
                hangersFamilyConfigurations.SelectedRectangularHangerFamilySymbolId = rectangularHangerFamilySymbolId == 0 ? hangersFamilyConfigurations.SelectedRectangularHangerFamilySymbolId : rectangularHangerFamilySymbolId;

                // Copies the resolved ids into the shared view model, so any window built from it
                // starts with the imported values.
                InitializeSettings(hangersFamilyConfigurations);

                HangerConfigurationsHolder.HangersFamilyConfigs = hangersFamilyConfigurations;
                // Setting DialogResult closes this modal dialog.
                this.DialogResult = true;

                // The new window is constructed from the static view model, which already holds
                // the imported ids. ShowDialog blocks inside this handler until that window is
                // closed.
                HangersFamilyConfigWindow hangersFamilyConfigWindow = new HangersFamilyConfigWindow();
                if (hangersFamilyConfigurations != null)
                {
                    hangersFamilyConfigWindow.InitializeSettings(hangersFamilyConfigurations);
                }
                hangersFamilyConfigWindow.ShowDialog();
            }
        }
    }
}
