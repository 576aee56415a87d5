/*
 * Shows families in a filterable data grid where the user flags which ones to re-initialize. The
 * control's FamiliesViewModel holds the collection that SetFamilies replaces. The filter box
 * narrows the grid by category, and the select-all box sets every family's flag. ItemsToInitialize
 * and SelectedItems let the host window read the outcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JalriTix.Rvt.AIA.Editor.UI.Classifier
{
    /// <summary>
    /// Interaction logic for FamiliesControl.xaml
    /// </summary>
    public partial class FamiliesControl : UserControl
    {
        FamiliesViewModel _familiesViewModel;
        public FamiliesControl()
        {
            InitializeComponent();
            _familiesViewModel = new FamiliesViewModel();
            DataContext = _familiesViewModel;
        }

        /// <summary>
        /// SetFamilies is called to set what families are shown in listbox.
        /// </summary>
        /// <param name="families"></param>
        public void SetFamilies(IEnumerable<OutFamilyTypeInfo> families)
        {
            _familiesViewModel.Families = new ObservableCollection<OutFamilyTypeInfo>(families);
        }

        /// <summary>
        /// ItemsToInitialize is called after user has pressed Save button.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<OutFamilyTypeInfo> ItemsToInitialize()
        {
            // Returns a deferred query, so the flags are read when the caller enumerates the
            // result, not when this method is called.
            return _familiesViewModel.Families.Where(x => x.ReInitialize);
        }
        
        public IList SelectedItems()
        {
            return dataGrid.SelectedItems;
        }

        /// <summary>
        /// Matches categories without regard to case, so the filter 'cat' accepts 'Category 1', and
        /// empty text accepts every item. A null category leaves Accepted at its default of true,
        /// so that item stays visible.
        /// </summary>
        private void Filter(object sender, FilterEventArgs e)
        {
            OutFamilyTypeInfo item = e.Item as OutFamilyTypeInfo;
            if(item.Category != null)
                e.Accepted = item.Category.ToUpper().Contains(filterText.Text.ToUpper());
        }

        private void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Refreshing the view re-runs the filter over every item with the new text.
            CollectionViewSource.GetDefaultView(dataGrid.ItemsSource).Refresh();            
        }

        private void selectAll_Checked(object sender, RoutedEventArgs e)
        {
            // Each ReInitialize setter raises PropertyChanged, so bound check boxes update without
            // a grid refresh.
            foreach(OutFamilyTypeInfo familyInfo in _familiesViewModel.Families)
            {
                familyInfo.ReInitialize = true;
            }
        }

        private void selectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (OutFamilyTypeInfo familyInfo in _familiesViewModel.Families)
            {
                familyInfo.ReInitialize = false;
            }
        }
    }
}
