/*
 * Hosts the classification tree and the families grid together and pairs a picked classification
 * with the selected families. The data constructor fills both controls from the same items.
 * Connect writes the classification name onto each selected family. Save collects the families
 * flagged for re-initialization and closes the dialog with a true result.
 */
using JalriTix.Rvt.AIA.Editor.Interfaces;
using JalriTix.Rvt.AIA.Editor.UI.Properties;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Guideline.Model.Model;
using JalriTix.Rvt.AIA.Editor.UI;

namespace JalriTix.Rvt.AIA.Editor.UI.Classifier
{
    /// <summary>
    /// Interaction logic for ClassifierMainWindow.xaml
    /// </summary>
    public partial class ClassifierMainWindow : Window
    {
        public IEnumerable<OutFamilyTypeInfo> familiesToBeInitialized { get; set; }
        public List<OutFamilyTypeInfo> outFamilyInfos { get; set; } = new List<OutFamilyTypeInfo>();
        
        public ClassifierMainWindow()
        {
            InitializeComponent();
        }

        public ClassifierMainWindow(IDomain domain, IEnumerable<OutFamilyTypeInfo> items)
        {
            InitializeComponent();
            _classificationsControl.SetDomain(domain);
            _familiesControl.SetFamilies(items);
            // Copies only references to the same row objects, so names written by Connect also
            // show up through outFamilyInfos.
            outFamilyInfos = items.ToList();
        }

        public void Connect(IClassification selectedClassification)
        {
            if (selectedClassification == null)
                return;

            foreach (var item in _familiesControl.SelectedItems())
            {
                ((OutFamilyTypeInfo)item).modelParam = selectedClassification.Name;
            }

            // modelParam raises no change notification, so the grid is refreshed to show the new
            // names.
            this._familiesControl.dataGrid.Items.Refresh();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            familiesToBeInitialized = _familiesControl.ItemsToInitialize();
            DialogResult = true;
        }
    }
}
