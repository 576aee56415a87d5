/*
 * Card control that shows one CalculationConfig (name, category, active flag) inside
 * ConfigurationsWindow and edits that same object in place. The edit button opens a
 * ParameterConfigWindow on the config, and the checkbox writes IsConfigOn directly. Deletion is
 * not done here: the card raises the bubbling DeleteNode routed event carrying its config, and the
 * window that subscribed removes it and rebuilds every card. DataBind and the edit button do
 * nothing while the config is null. The edit and delete icons switch to mouse-over images on enter
 * and back on leave.
 */
using JalriTix.Calc.UI.DataStructure;
using JalriTix.Calc.UI.Helper;
using JalriTix.Calc.UI.Models;
using JalriTix.Utils;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalriTix.Calc.UI.View
{
    public partial class CardsPanel : UserControl
    {
        #region Constructors

        /// <summary>
        /// Leaves calculationConfigVM null until it is assigned through the public field.
        /// </summary>
        public CardsPanel()
        {
            InitializeComponent();
            ApplyIcons();
        }

        /// <summary>
        /// Keeps a reference, not a copy, so changes made through this card alter the config held
        /// in the window's list.
        /// </summary>
        public CardsPanel(CalculationConfig VM_CalculationConfig)
        {
            calculationConfigVM = VM_CalculationConfig;
            InitializeComponent();
            ApplyIcons();
        }

        #endregion Constructors

        #region Public Properties

        //Link to ViewModel
        public CalculationConfig calculationConfigVM;

        #endregion Public Properties

        #region UI Events

        /// <summary>
        /// Click event to open Parameter Configuration window
        /// to modify or visualize existed Parameter Configuration
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_EditParameterConfig_Click(object sender, RoutedEventArgs e)
        {
            // Walks up the visual tree to the hosting ConfigurationsWindow to reuse its category
            // list; the card must be placed inside such a window.
            ConfigurationsWindow parentWindow = WPFUtils.FindAncestor<ConfigurationsWindow>(this);

            if (calculationConfigVM != null)
            {
                // The dialog receives the same CalculationConfig object, so its changes apply to
                // the stored configuration directly. SelectedBuiltInCategory is the first category
                // whose BuiltInCategory string equals the config's Category, or null if none
                // matches.
                ParameterConfigWindow settingsPanel = new ParameterConfigWindow(parentWindow.BuiltinCategories)
                {
                    CalculationConfigsVM = calculationConfigVM,
                    SelectedBuiltInCategory = parentWindow.BuiltinCategories.Find(x => string.Equals(x.BuiltInCategory, calculationConfigVM.Category)),
                    txtBox_configName = { Text = calculationConfigVM.ConfigName }
                };

                // The formula panel is emptied before BindFormulas fills it from the assigned
                // config.
                settingsPanel.StackPanelParameter.Children.Clear();
                settingsPanel.BindFormulas();

                // Modal; after it closes, this card's labels change only when DataBind runs again,
                // for example through the window's FillCardsPanel.
                settingsPanel.ShowDialog();

            }


        }

        /// <summary>
        /// Delete the Parameter Configuration card from the stack panel
        /// And also delete the configuration from the Parameter Calculation Configurations
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Delete_Click(object sender, RoutedEventArgs e)
        {
            // Carries this card's config so the handler can locate it in the list by reference.
            SendInfoEventArgs args = new SendInfoEventArgs(DeleteNodeEvent, this.calculationConfigVM);
            // Bubbles up from the card; ConfigurationsWindow attaches its handler to the card
            // through the DeleteNode wrapper.
            RaiseEvent(args);
        }

        /// <summary>
        /// Apply and Remove Parameter Configuration
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IsConfigActive_Checked(object sender, RoutedEventArgs e)
        {
            // Can also fire when DataBind sets IsChecked, which only writes the model's own value
            // back.
            calculationConfigVM.IsConfigOn = true;
        }

        /// <summary>
        /// Fires on any change to unchecked, whether from the user or from DataBind; either way the
        /// model receives the box's state.
        /// </summary>
        private void IsConfigActive_Unchecked(object sender, RoutedEventArgs e)
        {
            calculationConfigVM.IsConfigOn = false;
        }

        #endregion UI Events

        #region Public Methods

        /// <summary>
        /// Fill the cards that are in the card panel
        /// with Parameter Configurations
        /// </summary>
        public void DataBind()
        {
            // With no config, the fields are left unchanged.
            if (this.calculationConfigVM != null)
            {
                //Bind the checkbox with the model property
                this.IsConfigActive.IsChecked = calculationConfigVM.IsConfigOn;

                this.txtblk_configName.Text = calculationConfigVM.ConfigName;

                this.txtblk_Category.Text = calculationConfigVM.Category;
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Icon paths are relative and resolved by GetSourcesBase.SourceImg.
        /// </summary>
        private void ApplyIcons()
        {
            string sourcePath_edit = @"Content\edit.png";
            string sourcePath_delete = @"Content\delete.png";

            GetSourcesBase getSourcesBase = new GetSourcesBase();

            this.imgEdit.Source = getSourcesBase.SourceImg(sourcePath_edit);
            this.imgDelete.Source = getSourcesBase.SourceImg(sourcePath_delete);
        }

        #endregion Private Methods

        #region Events

        /// <summary>
        /// Registered once for the type; Bubble routing lets the event travel from the card up
        /// through its parents, and listeners must match RoutedEventHandler.
        /// </summary>
        public static readonly RoutedEvent DeleteNodeEvent = EventManager.RegisterRoutedEvent("DeleteNode", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CardsPanel));

        /// <summary>
        /// CLR wrapper that lets handlers be attached with +=, as FillCardsPanel does.
        /// </summary>
        public event RoutedEventHandler DeleteNode
        {
            add { AddHandler(DeleteNodeEvent, value); }
            remove { RemoveHandler(DeleteNodeEvent, value); }
        }

        /// <summary>
        /// Hover swaps in the highlighted delete icon; MouseLeave restores the normal one.
        /// </summary>
        private void Btn_Delete_MouseEnter(object sender, MouseEventArgs e)
        {
            string sourcePath_delete_mouseOver = @"Content\delete_mouseover.png";

            GetSourcesBase getSourcesBase = new GetSourcesBase();

            this.imgDelete.Source = getSourcesBase.SourceImg(sourcePath_delete_mouseOver);
        }

        private void Btn_Delete_MouseLeave(object sender, MouseEventArgs e)
        {
            string sourcePath_delete = @"Content\delete.png";

            GetSourcesBase getSourcesBase = new GetSourcesBase();
            this.imgDelete.Source = getSourcesBase.SourceImg(sourcePath_delete);
        }

        /// <summary>
        /// Same hover swap for the edit icon.
        /// </summary>
        private void Btn_EditParameterConfig_MouseEnter(object sender, MouseEventArgs e)
        {
            string sourcePath_edit_mouseOver = @"Content\edit_mouseover.png";

            GetSourcesBase getSourcesBase = new GetSourcesBase();

            this.imgEdit.Source = getSourcesBase.SourceImg(sourcePath_edit_mouseOver);
        }

        private void Btn_EditParameterConfig_MouseLeave(object sender, MouseEventArgs e)
        {
            string sourcePath_edit = @"Content\edit.png";

            GetSourcesBase getSourcesBase = new GetSourcesBase();

            this.imgEdit.Source = getSourcesBase.SourceImg(sourcePath_edit);
        }

        #endregion Events
    }
}
