/*
 * Shows the given stock items in a window bound to their list, lets a checkbox make the rest
 * column editable, and reports save as a true dialog result.
 */
using belmevex.Cutter.Model;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace belmevex.Cutter.UI
{
    public partial class MainWindow : Window
    {
        public bool _isChecked = false;
        public List<IStockItem> StockItems { get; set; } = new List<IStockItem>();
        public MainWindow(IEnumerable<IStockItem> items)
        {
            InitializeComponent();
            // The sequence is enumerated once into a list, and the window binds to that list.
            StockItems = items.ToList();
            DataContext = StockItems;
        }
        private void saveButton_click(object sender, RoutedEventArgs e)
        {
            // When the window was opened with ShowDialog, this closes it and makes ShowDialog
            // return true.
            DialogResult = true;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {

            restcolumn.IsReadOnly = false;
            // This flag mirrors the checkbox state alongside the column's read-only setting.
            _isChecked = true;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            restcolumn.IsReadOnly = true;
            _isChecked = false;
        }
    }
}
