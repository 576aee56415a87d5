/*
 * View model with observable lists of system types, pipe types and levels, a selected item for
 * each, and two collections of mapping rows. Rows raise PropertyChanged when their selections
 * change; the view model hooks those events to OnMappingSelectionChanged or
 * OnLevelMappingSelectionChanged when a mapping collection or selected mapping is assigned, or
 * when a selected mapping is read.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using JalriTix.Windows.WPF.Model;
namespace JalriTix.Windows.WPF.ViewModel {
 public partial class TypeSelectorViewModel:INotifyPropertyChanged {private ObservableCollection<SelectorObject>systemTypes;private ObservableCollection<SelectorObject>pipeTypes;private ObservableCollection<SelectorObject>levels;private SelectorObject m_selectedSystemType;private SelectorObject selectedPipeType;private SelectorObject selectedLevel;private IfcPipeToRevit selectedGroupingMapping;private ObservableCollection<IfcPipeToRevit>groupingMapping;private IfcLevelToRevit selectedLevelMapping;private ObservableCollection<IfcLevelToRevit>levelMapping;public event System.EventHandler SelectionChanged;public ObservableCollection<JalriTix.Windows.WPF.Model.SelectorObject> PipeTypes{get {
  return pipeTypes;}set {pipeTypes=value;}}
  public ObservableCollection<JalriTix.Windows.WPF.Model.SelectorObject> SystemTypes{get {
  return systemTypes;}set {systemTypes=value;}}
  public ObservableCollection<JalriTix.Windows.WPF.Model.SelectorObject> Levels{get {
  return levels;}set {levels=value;}}
  public JalriTix.Windows.WPF.Model.SelectorObject SelectedSystemType{get {return m_selectedSystemType;}set {m_selectedSystemType=value;}}
  public JalriTix.Windows.WPF.Model.SelectorObject SelectedPipeType{get {return selectedPipeType;}set {selectedPipeType=value;
  }}public JalriTix.Windows.WPF.Model.SelectorObject SelectedLevel{get {
   return selectedLevel;}set {selectedLevel=value;
  }}public IfcPipeToRevit SelectedGroupingMapping{get {
   // Reading re-hooks the selected row: remove then add leaves one subscription if none existed
   // and keeps any existing count, since removal drops one matching delegate. Writing stores the
   // row and hooks it; null hooks nothing.
   if(selectedGroupingMapping!=null) {selectedGroupingMapping.PropertyChanged-=new PropertyChangedEventHandler(OnMappingSelectionChanged);selectedGroupingMapping.PropertyChanged+=new PropertyChangedEventHandler(OnMappingSelectionChanged);}return selectedGroupingMapping;}set {selectedGroupingMapping=value;if(selectedGroupingMapping!=null) {selectedGroupingMapping.PropertyChanged+=new PropertyChangedEventHandler(OnMappingSelectionChanged);
  }}}public System.Collections.ObjectModel.ObservableCollection<IfcPipeToRevit> GroupingMapping{get {return groupingMapping;}set {if(groupingMapping!=null) {foreach(IfcPipeToRevit item in groupingMapping) {item.PropertyChanged-=new PropertyChangedEventHandler(OnMappingSelectionChanged);}}
  // Old rows were unhooked above; removing with a new delegate works because delegates compare by
  // target and method. Only rows present now are hooked; rows added later get no handler here.
  groupingMapping=value;if(groupingMapping!=null) {foreach(IfcPipeToRevit item in groupingMapping) {item.PropertyChanged+=new PropertyChangedEventHandler(OnMappingSelectionChanged);
  }}}}public IfcLevelToRevit SelectedLevelMapping{get {
   // Same read and write hooking as SelectedGroupingMapping, using OnLevelMappingSelectionChanged.
   if(selectedLevelMapping!=null) {selectedLevelMapping.PropertyChanged-=new PropertyChangedEventHandler(OnLevelMappingSelectionChanged);selectedLevelMapping.PropertyChanged+=new PropertyChangedEventHandler(OnLevelMappingSelectionChanged);}return selectedLevelMapping;}set {selectedLevelMapping=value;if(selectedLevelMapping!=null) {selectedLevelMapping.PropertyChanged+=new PropertyChangedEventHandler(OnLevelMappingSelectionChanged);
  }}}public System.Collections.ObjectModel.ObservableCollection<IfcLevelToRevit> LevelMapping{get {return levelMapping;}set {if(levelMapping!=null) {foreach(IfcLevelToRevit item in levelMapping) {item.PropertyChanged-=new PropertyChangedEventHandler(OnLevelMappingSelectionChanged);}}
  // Mirrors GroupingMapping's unhook-then-hook steps for level rows.
  levelMapping=value;if(levelMapping!=null) {foreach(IfcLevelToRevit item in levelMapping) {item.PropertyChanged+=new PropertyChangedEventHandler(OnLevelMappingSelectionChanged);
  }}}}public event PropertyChangedEventHandler PropertyChanged;}
 /// <summary>
 /// Row mapping a level name to a chosen level; only SelectedLevel notifies.
 /// </summary>
 public class IfcLevelToRevit:INotifyPropertyChanged {private SelectorObject selectedLevel;public event PropertyChangedEventHandler PropertyChanged;
  public string LevelName {get;set;}
  public JalriTix.Windows.WPF.Model.SelectorObject SelectedLevel{get {
   return selectedLevel;}set {selectedLevel=value;
   // The local copy avoids invoking a handler that becomes null between test and call; it fires on
   // every assignment, even for null or the same object.
   PropertyChangedEventHandler handler=PropertyChanged;if(handler!=null) {handler(this,new PropertyChangedEventArgs("SelectedLevel"));}
  }}}
 /// <summary>
 /// Row mapping a group name to a pipe type and a system type; each selection setter raises
 /// PropertyChanged with its own property name.
 /// </summary>
 public class IfcPipeToRevit:INotifyPropertyChanged {private SelectorObject selectedPipeType;private SelectorObject selectedSystemType;public event PropertyChangedEventHandler PropertyChanged;
  public string GroupName {get;set;}
  public SelectorObject SelectedPipeType{get {
   return selectedPipeType;}set {selectedPipeType=value;
   PropertyChangedEventHandler handler=PropertyChanged;if(handler!=null) {handler(this,new PropertyChangedEventArgs("SelectedPipeType"));}
  }}public SelectorObject SelectedSystemType{get {
   return selectedSystemType;}set {selectedSystemType=value;
   PropertyChangedEventHandler handler=PropertyChanged;if(handler!=null) {handler(this,new PropertyChangedEventArgs("SelectedSystemType"));}
  }}}
}
