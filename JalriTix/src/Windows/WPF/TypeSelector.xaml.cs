/*
 * WPF user control; setting SelectorViewModel also makes it the DataContext, so XAML bindings read
 * from it, and the view-model constructor runs InitializeComponent first through this().
 */
using System.Windows.Controls;
using JalriTix.Windows.WPF.Model;
using JalriTix.Windows.WPF.ViewModel;
namespace JalriTix.Windows.WPF {
 public partial class TypeSelector:UserControl {private JalriTix.Windows.WPF.ViewModel.TypeSelectorViewModel selectorViewModel;
  public TypeSelector() {InitializeComponent();}
  public TypeSelector(JalriTix.Windows.WPF.ViewModel.TypeSelectorViewModel viewModel):this() {SelectorViewModel=viewModel;}
  public JalriTix.Windows.WPF.ViewModel.TypeSelectorViewModel SelectorViewModel {get {return selectorViewModel;}set {selectorViewModel=value;this.DataContext=value;}}
 }
}
