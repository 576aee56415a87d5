using System;
using System.Windows.Controls;

namespace LicenseManagement.Activator
{
	/// <summary>
	/// Interaction logic for OptionPanel.xaml
	/// </summary>
	public partial class OptionPanel : UserControl
	{
	}
}
