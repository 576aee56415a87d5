/*
 * Edits one calculation configuration, shown through the bindings to CalculationConfigsVM: a
 * config name, a category picked from the built-in categories sorted by value, and a list of
 * formulas, each shown as a FormulaPanel in StackPanelParameter. CalculationConfigsVM.Formulas
 * holds the data, and BindFormulas rebuilds the panels from it. Deleting a panel removes its
 * formula from the list and rebuilds the panels. Save raises the bubbling SaveSettings routed
 * event and then closes the window; nothing here writes the configuration to storage. The
 * constructor also loads an XSHD syntax file, which CreateHighlightingDefinition later turns into
 * an AvalonEdit highlighting definition.
 */
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalriTix.Calc.UI.DataStructure;
using JalriTix.Calc.UI.Models;
using JalriTix.Calc.UI.Helper;
using JalriTix.Utils;

namespace JalriTix.Calc.UI.View
{
    public partial class ParameterConfigWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by the icon loaders and LoadSyntaxHighlighter, so the constructor must create it
        /// before calling either of them.
        /// </summary>
        private GetSourcesBase getSourcesBase;
        /// <summary>
        /// Registered with Bubble routing, so handlers on this window or any element above it
        /// receive the event; the SaveSettings accessors below attach them.
        /// </summary>
        public static readonly RoutedEvent SaveSettingsEvent =
            EventManager.RegisterRoutedEvent("SaveSettings", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ParameterConfigWindow));

        public CalculationConfig CalculationConfigsVM { get; set; }
        public ObservableCollection<BuiltInCategoryModel> BuiltInCategories { get; set; }
        public ParameterConfigWindow(List<BuiltInCategoryModel> builtinCats)
        {
            CalculationConfigsVM = new CalculationConfig();
            getSourcesBase = new GetSourcesBase();

            // Must come after getSourcesBase is assigned, because it resolves the XSHD file path
            // through it.
            LoadSyntaxHighlighter();

            InitializeComponent();
            DataContext = this;

            // Runs after InitializeComponent because it sets the Source of image controls that are
            // only created there.
            ApplyIconsToControls();

            // Sorts by the BuiltInCategory value itself, not by any display text, before building
            // the bound collection.
            List<BuiltInCategoryModel> sortedBuiltinCats = builtinCats.OrderBy(x => x.BuiltInCategory).ToList();

            // BuiltInCategories is assigned after DataContext, so PropertyChanged is raised for
            // it to let the bindings read the new value.
            BuiltInCategories = sortedBuiltinCats.Convert();
            OnPropertyChanged(nameof(BuiltInCategories));
        }

        #region Eventhandler
        //Neuen Parameter erstellen
        private void BtnAddParameter_Click(object sender, RoutedEventArgs e)
        {
            // Each new formula gets a fresh GUID string as its Id, which
            // FormulaPanel_DeleteFormula later uses to find it. The panel is added directly,
            // without a call to BindFormulas.
            FormulaPanel uc = new FormulaPanel { FormulaVM = new Formula() };
            uc.FormulaVM.Id = Guid.NewGuid().ToString();
            uc.DeleteFormula += FormulaPanel_DeleteFormula;
            CalculationConfigsVM.Formulas.Add(uc.FormulaVM);
            StackPanelParameter.Children.Add(uc);
        }

        //Änderungen an der Konfiguration speichern
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // The event is raised before Close, so subscribers read CalculationConfigsVM while the
            // window is still open.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(ParameterConfigWindow.SaveSettingsEvent);
            RaiseEvent(newEventArgs);
            Close();
        }
        private void TxtBox_configName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Copies the text on every keystroke, so ConfigName is always current when Save is
            // clicked.
            CalculationConfigsVM.ConfigName = txtBox_configName.Text;
        }
        #endregion

        /// <summary>
        /// Clears the stack panel first so the panels are not doubled, then creates and wires one
        /// panel per formula, in list order.
        /// </summary>
        public void BindFormulas()
        {
            StackPanelParameter.Children.Clear();
            foreach (Formula item in CalculationConfigsVM.Formulas)
            {
                FormulaPanel uc = new FormulaPanel(item);

                // erstellte Daten an den Element binden
                uc.FormulaDataBind(item);

                uc.DeleteFormula += FormulaPanel_DeleteFormula;
                StackPanelParameter.Children.Add(uc);
            }
        }

        //Event zum Löschen von Parametern bindet
        private void FormulaPanel_DeleteFormula(object sender, RoutedEventArgs e)
        {
            // This cast only works if FormulaPanel raises DeleteFormula with SendInfoEventArgs;
            // any other args type throws InvalidCastException.
            var sendInfo = (SendInfoEventArgs)e;
            var formula = sendInfo.FormulaProp;

            if (CalculationConfigsVM != null)
            {
                foreach (var item in CalculationConfigsVM.Formulas)
                {
                    // The break is needed because the foreach would throw on its next step once
                    // the collection has been changed by the Remove call.
                    if (item.Id == formula.Id)
                    {
                        CalculationConfigsVM.Formulas.Remove(formula);
                        break;
                    }
                }
                // Rebuilds the panels so the deleted one disappears, and marks the event handled
                // so it bubbles no further.
                BindFormulas();
                e.Handled = true;
            }
        }
        public BuiltInCategoryModel _selectedBuiltInCategory { get; set; }
        /// <summary>
        /// Setting a category also writes its enum name into CalculationConfigsVM.Category. Setting
        /// null clears only the selection and leaves Category as it was.
        /// </summary>
        public BuiltInCategoryModel SelectedBuiltInCategory
        {
            get { return _selectedBuiltInCategory; }
            set
            {
                _selectedBuiltInCategory = value;
                if (value != null)
                {
                    CalculationConfigsVM.Category = SelectedBuiltInCategory.BuiltInCategory.ToString();
                }

                OnPropertyChanged(nameof(SelectedBuiltInCategory));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            // PropertyChanged is null while nothing is bound or subscribed, so it is checked
            // before it is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        // Provide CLR accessors for the event
        public event RoutedEventHandler SaveSettings
        {
            add { AddHandler(SaveSettingsEvent, value); }
            remove { RemoveHandler(SaveSettingsEvent, value); }
        }
        #region Syntax Highlighting
        // user defined properties from Syntax.Xshd XML-file
        public XshdSyntaxDefinition SyntaxXshd { get; set; }
        public IHighlightingDefinition SyntaxHighlightingDefinition { get; set; }
        // Load & Create xshd file, to be used in the avalonEdit text editor Control
        public void LoadSyntaxHighlighter()
        {
            // The path comes from GetFile; the using block closes the reader once the XSHD has
            // been parsed.
            var path = getSourcesBase.GetFile(@"Content\CSharpValidator.xshd");
            // extract the XSHD file from the App Resources
            using (XmlTextReader reader = new XmlTextReader(path))
            {
                // load the language syntax file into the xshd object
                SyntaxXshd = HighlightingLoader.LoadXshd(reader);
            }
        }
        /// <summary>
        /// Requires LoadSyntaxHighlighter to have filled SyntaxXshd. Each call builds a new
        /// definition, resolved against the global HighlightingManager.
        /// </summary>
        public IHighlightingDefinition CreateHighlightingDefinition()
        {
            // create the the syntax highlighting for the Editor object
            return HighlightingLoader.Load(SyntaxXshd, HighlightingManager.Instance);
        }
        #endregion
        //Icons für die Programmoberfläche bereitstellen
        private void ApplyIconsToControls()
        {
            var pathCancel = @"Content\x-button.png";
            var pathSave = @"Content\save.png";
            var pathAdd = @"Content\add.png";
            var pathicon = @"Content\maintainance.ico";

            imgAddParameter.Source = getSourcesBase.SourceImg(pathAdd);
            imgCancel.Source = getSourcesBase.SourceImg(pathCancel);
            imgSave.Source = getSourcesBase.SourceImg(pathSave);
            imgIcon.Source = getSourcesBase.SourceImg(pathicon);
        }
        #region mouseE/LButton
        /// <summary>
        /// The enter and leave handlers swap between the hover image and the normal image that
        /// ApplyIconsToControls set.
        /// </summary>
        private void BtnAddParameter_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var path = @"Content\add_mouseover.png";
            imgAddParameter.Source = getSourcesBase.SourceImg(path);
        }
        private void BtnAddParameter_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var path = @"Content\add.png";
            imgAddParameter.Source = getSourcesBase.SourceImg(path);
        }
        private void CancelButton_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var path = @"Content\x-button_mouseover.png";
            imgCancel.Source = getSourcesBase.SourceImg(path);
        }
        private void CancelButton_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var path = @"Content\x-button.png";
            imgCancel.Source = getSourcesBase.SourceImg(path);
        }
        private void SaveButton_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var path = @"Content\save_mouseover.png";
            imgSave.Source = getSourcesBase.SourceImg(path);
        }
        private void SaveButton_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var path = @"Content\save.png";
            imgSave.Source = getSourcesBase.SourceImg(path);
        }
        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void Grid_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Lets the window be dragged by this grid. DragMove only works while the left button
            // is down, which this event ensures.
            DragMove();
        }
        #endregion
    }
}
