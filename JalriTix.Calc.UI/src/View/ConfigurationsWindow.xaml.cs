/*
 * Main dialog that lists each calculation configuration as a CardsPanel and edits the
 * configuration set held in CalculationConfigsVM. Changes go straight into that object. Adding
 * appends the config built in a ParameterConfigWindow, deleting removes the card's config by
 * reference, and import/export swaps in the shared StaticDataStructureVM object; each change
 * rebuilds the whole card stack. CalculationConfigsVM must be assigned before the add, delete,
 * import/export or auto-calculation controls are used, since their handlers dereference it. Save
 * only sets DialogResult to true, leaving persistence to whoever opened the window.
 */
using JalriTix.Calc.UI.DataStructure;
using JalriTix.Calc.UI.Helper;
using JalriTix.Calc.UI.Models;

using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace JalriTix.Calc.UI.View
{
    public partial class ConfigurationsWindow : Window
    {
        #region Constructors

        /// <summary>
        /// ApplyIcons and GetSetVersion use named controls created by InitializeComponent, so they
        /// run after it.
        /// </summary>
        public ConfigurationsWindow(List<BuiltInCategoryModel> builtinCategories)
        {
            InitializeComponent();
            ApplyIcons();
            GetSetVersion();

            // Passed to each ParameterConfigWindow and read by cards through FindAncestor.
            BuiltinCategories = builtinCategories;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Assigned by the opener; App wraps the same object that
        /// StaticDataStructureVM.ParameterCalculationConfigs holds.
        /// </summary>
        public DataStructureViewModel CalculationConfigsVM { get; set; }
        public List<BuiltInCategoryModel> BuiltinCategories { get; set; }

        #endregion Public Properties

        #region Private Properties

        /// <summary>
        /// Remembers the most recently opened add dialog so SettingsPanel_SaveSettings can read the
        /// config it built.
        /// </summary>
        private ParameterConfigWindow parameterConfigWindow;
        #endregion Private Properties

        #region WPF UI Events

        /// <summary>
        /// Click button Add new Configuration
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_AddSettings_Click(object sender, RoutedEventArgs e)
        {
            // A new dialog per click; its SaveSettings handler is attached before ShowDialog
            // blocks.
            parameterConfigWindow = new ParameterConfigWindow(BuiltinCategories);
            parameterConfigWindow.SaveSettings += SettingsPanel_SaveSettings;

            parameterConfigWindow.ShowDialog();
        }

        /// <summary>
        /// Runs when the add dialog raises SaveSettings. It appends that dialog's config to the
        /// list, rebuilds the cards and marks the event handled so it stops routing.
        /// </summary>
        private void SettingsPanel_SaveSettings(object sender, RoutedEventArgs e)
        {
            try
            {
                CalculationConfigsVM.ParameterCalculationConfigs.CalculationConfigs.Add(parameterConfigWindow.CalculationConfigsVM);

                FillCardsPanel(CalculationConfigsVM);

                e.Handled = true;
            }
            catch
            {
                // Any exception during the add or rebuild shows a translated message instead of
                // propagating.
                MessageBox.Show(Localizator.TranslationProvider.GetTranslation("The configuration could not be saved correctly!"));
            }
        }

        /// <summary>
        /// Rebuilds every card from CalculationConfigsVM; clearing first prevents duplicate cards,
        /// since this runs after each add, delete and import.
        /// </summary>
        public void FillCardsPanel(DataStructureViewModel dataVM)
        {
            this.stackPanelCards.Children.Clear();

            // Setting IsChecked can raise AutoCalcON_Checked or AutoCalcON_Unchecked, which only
            // write the same value back into the model.
            this.AutoCalcON.IsChecked = CalculationConfigsVM.ParameterCalculationConfigs.IsAutoCalculationOn;

            //Add Cards that has been created before in a JSON file
            foreach (CalculationConfig calculationConfigVM in CalculationConfigsVM.ParameterCalculationConfigs.CalculationConfigs)
            {
                //Create a card to add the settings to this card
                CardsPanel controlPanel = new CardsPanel(calculationConfigVM);
                // Each new card gets the delete handler; the old cards and their subscriptions are
                // dropped by the Clear above.
                controlPanel.DeleteNode += CardsPanel_DeleteNode;

                ///Fill the card with already existing data
                controlPanel.DataBind();

                //Card in all position
                this.stackPanelCards.Children.Add(controlPanel);
            }
        }

        /// <summary>
        /// Removes the config carried by the event. == compares references because
        /// CalculationConfig defines no operator, so only that exact object goes, even if another
        /// config has equal fields.
        /// </summary>
        private void CardsPanel_DeleteNode(object sender, RoutedEventArgs e)
        {
            CalculationConfig calculationConfigVM = (e as SendInfoEventArgs).CalculationConfigProp;

            foreach (CalculationConfig calculationConfig in CalculationConfigsVM.ParameterCalculationConfigs.CalculationConfigs)
            {
                if (calculationConfig == calculationConfigVM)
                {
                    this.CalculationConfigsVM.ParameterCalculationConfigs.CalculationConfigs.Remove(calculationConfig);
                    // Leaving the loop right after Remove is required, because continuing a
                    // foreach over a modified List throws InvalidOperationException.
                    break;
                }
            }

            // The rebuild drops the deleted card and re-binds the remaining ones.
            FillCardsPanel(this.CalculationConfigsVM);
        }

        /// <summary>
        /// Show Import Export Window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_ImportExport_Click(object sender, RoutedEventArgs e)
        {
            // After this dialog closes, the window takes its configs from
            // StaticDataStructureVM.ParameterCalculationConfigs.
            ImportExport importExport = new ImportExport();

            bool? ieProceeded = importExport.ShowDialog();

            // In WPF, ShowDialog returns false rather than null when a window closes without a
            // DialogResult, so this branch runs after each close and reloads the cards from the
            // shared object.
            if (ieProceeded.HasValue)
            {
                // Replaces the whole set by reference, so later edits here also change the shared
                // static object.
                CalculationConfigsVM.ParameterCalculationConfigs = StaticDataStructureVM.ParameterCalculationConfigs;

                FillCardsPanel(CalculationConfigsVM);
            }
        }

        private void Btn_Save_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window and makes the opener's ShowDialog
            // return true; nothing is written to disk here.
            this.DialogResult = true;
        }

        /// <summary>
        /// Set images to all buttons inside main window
        /// </summary>
        private void ApplyIcons()
        {
            string sourcePath_imp_exp = @"Content\importexport.png";
            string sourcePath_save = @"Content\save.png";
            string sourcePath_add = @"Content\add.png";
            string sourcePath_maintenance = @"Content\maintainance.ico";

            GetSourcesBase getSourcesBase = new GetSourcesBase();

            this.imgImportExport.Source = getSourcesBase.SourceImg(sourcePath_imp_exp);
            this.imgSave.Source = getSourcesBase.SourceImg(sourcePath_save);
            this.imgAdd.Source = getSourcesBase.SourceImg(sourcePath_add);
            this.imgIcon.Source = getSourcesBase.SourceImg(sourcePath_maintenance);
        }

        public void GetSetVersion()
        {
            // Reads the file version resource of the running assembly's file and appends it to the
            // title text.
            string versionString = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            this.txtblckTitle.Text = "JalriTix RVT.Calc - v" + versionString;
        }

        #endregion WPF UI Events

        #region ButtonsStyle


        private void Btn_ImportExport_MouseEnter(object sender, MouseEventArgs e)
        {

            GetSourcesBase getSourcesBase = new GetSourcesBase();

            string sourcePath_ie_mouseOver = @"Content\importexport_mouseover.png";

            this.imgImportExport.Source = getSourcesBase.SourceImg(sourcePath_ie_mouseOver);
            // This is the only hover handler here that also clears the button background.
            this.btn_ImportExport.Background = Brushes.Transparent;
        }

        private void Btn_ImportExport_MouseLeave(object sender, MouseEventArgs e)
        {
            GetSourcesBase getSourcesBase = new GetSourcesBase();

            string sourcePath_ie = @"Content\importexport.png";

            this.imgImportExport.Source = getSourcesBase.SourceImg(sourcePath_ie);
        }

        private void Btn_Save_MouseEnter(object sender, MouseEventArgs e)
        {

            GetSourcesBase getSourcesBase = new GetSourcesBase();

            string sourcePath_save_mouseOver = @"Content\save_mouseover.png";

            this.imgSave.Source = getSourcesBase.SourceImg(sourcePath_save_mouseOver);
        }

        private void Btn_Save_MouseLeave(object sender, MouseEventArgs e)
        {
            GetSourcesBase getSourcesBase = new GetSourcesBase();

            string sourcePath_save = @"Content\save.png";

            this.imgSave.Source = getSourcesBase.SourceImg(sourcePath_save);
        }

        private void Btn_AddSettings_MouseEnter(object sender, MouseEventArgs e)
        {
            GetSourcesBase getSourcesBase = new GetSourcesBase();

            string sourcePath_add_mouseOver = @"Content\add_mouseover.png";

            this.imgAdd.Source = getSourcesBase.SourceImg(sourcePath_add_mouseOver);
        }

        private void Btn_AddSettings_MouseLeave(object sender, MouseEventArgs e)
        {
            GetSourcesBase getSourcesBase = new GetSourcesBase();

            string sourcePath_add = @"Content\add.png";

            this.imgAdd.Source = getSourcesBase.SourceImg(sourcePath_add);
        }

        /// <summary>
        /// Closes without setting DialogResult, so the opener's ShowDialog returns false.
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        #endregion ButtonsStyle

        /// <summary>
        /// DragMove requires the left mouse button to be down, which this preview event guarantees;
        /// the window can be dragged from anywhere on the grid.
        /// </summary>
        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Writes the checkbox state straight into the model; the window keeps no separate copy to
        /// save.
        /// </summary>
        private void AutoCalcON_Unchecked(object sender, RoutedEventArgs e)
        {
            this.CalculationConfigsVM.ParameterCalculationConfigs.IsAutoCalculationOn = false;
        }

        /// <summary>
        /// Counterpart of the Unchecked handler, setting the flag to true.
        /// </summary>
        private void AutoCalcON_Checked(object sender, RoutedEventArgs e)
        {
            this.CalculationConfigsVM.ParameterCalculationConfigs.IsAutoCalculationOn = true;
        }
    }
}
