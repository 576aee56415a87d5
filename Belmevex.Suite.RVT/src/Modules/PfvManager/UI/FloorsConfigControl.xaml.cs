/*
 * Code-behind that binds the control to a static floors view model, created once and shared by all
 * instances. Its family source is reset to DataHolder.FamiliesHolder each time a control is built.
 */
using Belmevex.Suite.RVT.Modules.PfvManager.Control;
using Belmevex.Suite.RVT.Modules.PfvManager.ViewModel;
using System.Windows.Controls;

namespace Belmevex.Suite.RVT.Modules.PfvManager.UI
{
    /// <summary>
    /// Interaction logic for FloorsConfigControl.xaml
    /// </summary>
    public partial class FloorsConfigControl : UserControl
    {
        public static FloorsConfigViewModel floorsVM;
        public FloorsConfigControl()
        {
            InitializeComponent();
            if (floorsVM == null)
                floorsVM = new FloorsConfigViewModel();
            floorsVM.fvm = DataHolder.FamiliesHolder;  
            DataContext = floorsVM;
        }
    }
}
