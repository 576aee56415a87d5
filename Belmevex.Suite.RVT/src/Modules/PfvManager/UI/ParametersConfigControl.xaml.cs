/*
 * Code-behind that binds the control to a static parameters view model. The first instance creates
 * it, and every later instance reuses it as its DataContext.
 */
using Belmevex.Suite.RVT.Modules.PfvManager.ViewModel;
using System.Windows.Controls;

namespace Belmevex.Suite.RVT.Modules.PfvManager.UI
{
    /// <summary>
    /// Interaction logic for ParametersConfigControl.xaml
    /// </summary>
    public partial class ParametersConfigControl : UserControl
    {
        public static ParametersConfigViewModel parameterVM;
        public ParametersConfigControl()
        {
            InitializeComponent();
            if (parameterVM == null)
                parameterVM = new ParametersConfigViewModel();

            DataContext = parameterVM;
        }
    }
}
