/*
 * Binds the wall config view to one static view model shared by every instance, and sets its fvm
 * from DataHolder.FamiliesHolder each time an instance is built.
 */
using System.Windows.Controls;
using Belmevex.Suite.RVT.Modules.PfvManager.ViewModel;

namespace Belmevex.Suite.RVT.Modules.PfvManager.UI
{
	public partial class WallsConfigControl : UserControl
	{
		public static WallsConfigViewModel wallsVM;

		public WallsConfigControl()
		{
			InitializeComponent();
			if (wallsVM == null)
			{
				wallsVM = new WallsConfigViewModel();
			}
			wallsVM.fvm = Control.DataHolder.FamiliesHolder;
			base.DataContext = wallsVM;
		}
	}
}
