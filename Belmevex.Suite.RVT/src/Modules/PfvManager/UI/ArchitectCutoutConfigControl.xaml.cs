/*
 * Code-behind that binds this control to a view model held in a static field. Every instance of
 * the control therefore shares one view model, which the first instance creates.
 */
using Belmevex.Suite.RVT.Modules.PfvManager.Control;
using Belmevex.Suite.RVT.Modules.PfvManager.ViewModel;
using System.Windows.Controls;

namespace Belmevex.Suite.RVT.Modules.PfvManager.UI
{
    /// <summary>
    /// Interaction logic for ArchitectCutoutConfigControl.xaml
    /// </summary>
    public partial class ArchitectCutoutConfigControl : UserControl
    {
        public static ArchitectCuoutConfigViewModel architectVM;

        public ArchitectCutoutConfigControl()
        {
            InitializeComponent();
            if (architectVM == null)
                architectVM = new ArchitectCuoutConfigViewModel();
            // On each construction, the shared view model is pointed back at the shared families
            // holder.
            architectVM.fvm = DataHolder.FamiliesHolder;
            DataContext = architectVM;
        }
    }
}
