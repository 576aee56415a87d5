/*
 * Offers the demo or activation choice inside Activator. On Continue it hides itself and asks the
 * host window to open the matching page.
 */
using System.Windows;
using System.Windows.Controls;


namespace LicenseManagement.Activator
{
	/// <summary>
	/// Interaction logic for LicenseActionControl.xaml
	/// </summary>
	public partial class LicenseActionControl : UserControl
	{
		public LicenseActionControl()
		{
			InitializeComponent();
		}

        private void OnClickContinue(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;

            var parentWindow = Window.GetWindow(this) as Activator;

            // With neither button checked, the control still hides but no page is opened.
            if (RadioDemo.IsChecked.Value)
            {
                parentWindow.Navigate("demo");
            }
            else if (RadioActivate.IsChecked.Value)
            {
                parentWindow.Navigate("activation");
            }
        }
    }
}
