using System.Windows;
using System.Windows.Controls;

namespace JalriTix.Windows.WPF
{
    /// <summary>
    /// A check box per module of the list in DataContext (DisplayName, Visible); OK closes the
    /// hosting window with true.
    /// </summary>
    public partial class ModuleViewManager : UserControl
    {
        public ModuleViewManager()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).DialogResult = true;
        }
    }
}
