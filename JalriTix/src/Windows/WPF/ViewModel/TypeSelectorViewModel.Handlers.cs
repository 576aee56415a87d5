/*
 * Builds the type selector with five empty observable collections for the caller to fill, and
 * turns property changes of mapping items into one SelectionChanged event.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JalriTix.Windows.WPF.Model;
namespace JalriTix.Windows.WPF.ViewModel {
 public partial class TypeSelectorViewModel {
  /// <summary>
  /// Starts with empty lists, which the caller fills.
  /// </summary>
  public TypeSelectorViewModel() {SystemTypes=new ObservableCollection<SelectorObject>();PipeTypes=new ObservableCollection<SelectorObject>();Levels=new ObservableCollection<SelectorObject>();GroupingMapping=new ObservableCollection<IfcPipeToRevit>();LevelMapping=new ObservableCollection<IfcLevelToRevit>();}
  /// <summary>
  /// Any property change raises SelectionChanged, whatever the property name, and keeps the changed
  /// item as sender.
  /// </summary>
  private void OnMappingSelectionChanged(object sender,PropertyChangedEventArgs e) {SelectionChanged?.Invoke(sender,EventArgs.Empty);}
  /// <summary>
  /// Does the same as the handler above, so listeners cannot tell which mapping changed except by
  /// the sender.
  /// </summary>
  private void OnLevelMappingSelectionChanged(object sender,PropertyChangedEventArgs e) {SelectionChanged?.Invoke(sender,EventArgs.Empty);}
 }
}
