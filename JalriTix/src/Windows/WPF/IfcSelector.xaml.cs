/*
 * WPF user control; setting SelectorViewModel also makes it the DataContext, so XAML bindings read
 * from it, and the view-model constructor runs InitializeComponent first through this().
 */
using System.Windows;
using System.Windows.Controls;
using JalriTix.Windows.WPF.ViewModel;
namespace JalriTix.Windows.WPF {
 public partial class IfcSelector:UserControl {private JalriTix.Windows.WPF.ViewModel.IfcSelectorViewModel selectorViewModel;
  public IfcSelector() {InitializeComponent();}
  public IfcSelector(JalriTix.Windows.WPF.ViewModel.IfcSelectorViewModel viewModel):this() {SelectorViewModel=viewModel;}
  public JalriTix.Windows.WPF.ViewModel.IfcSelectorViewModel SelectorViewModel {get {return selectorViewModel;}set {selectorViewModel=value;this.DataContext=value;}}
 }
}
