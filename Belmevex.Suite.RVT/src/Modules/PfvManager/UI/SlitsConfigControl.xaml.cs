/*
 * Binds the slit config view to one static view model shared by every instance, and sets its fvm
 * from DataHolder.FamiliesHolder each time an instance is built.
 */
using System.Windows.Controls;
using Belmevex.Suite.RVT.Modules.PfvManager.ViewModel;

namespace Belmevex.Suite.RVT.Modules.PfvManager.UI
{
	public partial class SlitsConfigControl : UserControl
	{
		public static SlitsConfigViewModel slitsVM;

		public SlitsConfigControl()
		{
			InitializeComponent();
			if (slitsVM == null)
			{
				slitsVM = new SlitsConfigViewModel();
			}
			slitsVM.fvm = Control.DataHolder.FamiliesHolder;
			base.DataContext = slitsVM;
		}
	}
}
