/*
 * View models for a settings screen that picks Revit families and types for slab cutouts and for
 * wall, floor and ceiling slits, plus a set of free-text parameter settings. Each chosen Family or
 * FamilySymbol is excluded from JSON, and only its integer element Id is saved. When a getter is
 * read and its Id is non-zero, it finds the matching object again in the current collections. This
 * rebuilds the selection after loading, but only in order: fill the family collection, read the
 * family selection (which fills its type lists), then read the type selections. Every setter
 * raises PropertyChanged with a string literal, so a renamed property must have its string changed
 * too.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Belmevex.Suite.RVT.Modules.PfvManager.Control;
using Newtonsoft.Json;
using Belmevex.Suite.RVT.Modules.PfvManager.Model;

namespace Belmevex.Suite.RVT.Modules.PfvManager.ViewModel
{
    /// <summary>
    /// Holds the family lists of the current project in a Collections object and exposes them as
    /// bindable properties, all excluded from JSON.
    /// </summary>
    public class FamiliesViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<FamilySymbol> _familySymbolsInFamily;
        private FamilySymbol _selectedFamilySymbol;
        private Family _selectedFamily;
        /// <summary>
        /// Backing store for both family lists, so FamiliesInProject and FamiliesWithSymbols read
        /// and write this object rather than fields of the view model.
        /// </summary>
        private Collections _families = new Collections();

        /// <summary>
        /// Starts both lists empty, so bindings and the FirstOrDefault lookups in the other view
        /// models see an empty collection instead of null before anything is loaded.
        /// </summary>
        public FamiliesViewModel()
        {
            _families.FamilyCollection = new ObservableCollection<Family>();
            _families.FamiliesWithFamilySymbols = new ObservableCollection<RevitFamily>();
        }

        /// <summary>
        /// Replacing the collection raises a notification for this name only; code that changes
        /// items in place relies on ObservableCollection's own change events instead.
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<Family> FamiliesInProject
        {
            get { return _families.FamilyCollection; }
            set
            {
                _families.FamilyCollection = value;
                OnPropertyChanged("FamiliesInProject");
            }
        }

        [JsonIgnore]
        public ObservableCollection<RevitFamily> FamiliesWithSymbols
        {
            get { return _families.FamiliesWithFamilySymbols; }
            set
            {
                _families.FamiliesWithFamilySymbols = value;
                OnPropertyChanged("FamiliesWithSymbols");
            }
        }

        /// <summary>
        /// Never set in the constructor, so this returns null until a caller assigns it.
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<FamilySymbol> FamilySymbolsBelongingSelectedFamily
        {
            get { return _familySymbolsInFamily; }
            set
            {
                _familySymbolsInFamily = value;
                OnPropertyChanged("FamilySymbolsBelongingSelectedFamily");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Internal rather than protected, so other code in the assembly can raise change
        /// notifications for this view model.
        /// </summary>
        internal void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
    
    /// <summary>
    /// Slab cutout settings: one slab family, plus a rectangular and a round type chosen from that
    /// family's types.
    /// </summary>
    [Serializable]
    public class FloorsConfigViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Each instance creates its own FamiliesViewModel, so the family list shown here is
        /// separate from the one in SlitsConfigViewModel unless a caller assigns the same
        /// collection to both.
        /// </summary>
        [JsonIgnore]
        public FamiliesViewModel fvm;
        private FamilySymbol _selectedRectangularCutoutSlab;
        private FamilySymbol _selectedRoundCutoutSlab;
        private ObservableCollection<FamilySymbol> _familySymbolsOfSlab1;
        private ObservableCollection<FamilySymbol> _familySymbolsOfSlab2;
        private Family _selectedSlabFamily;

        public FloorsConfigViewModel()
        {
            fvm = new FamiliesViewModel();
        }

        /// <summary>
        /// Passes through to fvm.FamiliesInProject; the notification is raised here under this
        /// property's name, and fvm raises its own under FamiliesInProject.
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<Family> FamiliesSlabsConfig
        {
            get { return fvm.FamiliesInProject; }
            set
            {
                fvm.FamiliesInProject = value;
                OnPropertyChanged("FamiliesSlabsConfig");
            }
        }

        /// <summary>
        /// Filled from the selected slab family's types by the SelectedSlabFamily getter and
        /// setter; SelectedRectangularCutoutSlab resolves its saved Id against this list.
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<FamilySymbol> FamilySymbolsBelongingSelectedSlabRectangular
        {
            get { return _familySymbolsOfSlab1; }
            set
            {
                _familySymbolsOfSlab1 = value;
                OnPropertyChanged("FamilySymbolsBelongingSelectedSlabRectangular");
            }
        }

        [JsonIgnore]
        public ObservableCollection<FamilySymbol> FamilySymbolsBelongingSelectedSlabRound
        {
            get { return _familySymbolsOfSlab2; }
            set
            {
                _familySymbolsOfSlab2 = value;
                OnPropertyChanged("FamilySymbolsBelongingSelectedSlabRound");
            }
        }

        /// <summary>
        /// The getter has side effects. With a non-zero saved Id, each read searches the family
        /// list again and replaces both type lists, which raises their change notifications.
        /// </summary>
        [JsonIgnore]
        public Family SelectedSlabFamily
        {
            get
            {
                if (SelectedSlabFamilyId != 0)
                {
                    // Example: SelectedSlabFamilyId is 1234 after loading JSON. If
                    // FamiliesSlabsConfig holds a family whose Id.IntegerValue is 1234, that
                    // family is stored and returned. If the list lacks it or is null, the field
                    // becomes null.
                    _selectedSlabFamily = FamiliesSlabsConfig?.FirstOrDefault(x => x.Id.IntegerValue == SelectedSlabFamilyId);
                    // The rectangular and round lists each get their own GetFamilySymbols call on
                    // the same family, so the two selections choose from the same types.
                    FamilySymbolsBelongingSelectedSlabRectangular = HelperMethods.GetFamilySymbols(_selectedSlabFamily);
                    FamilySymbolsBelongingSelectedSlabRound = HelperMethods.GetFamilySymbols(_selectedSlabFamily);
                }

                return _selectedSlabFamily;
            }

            // A null value leaves SelectedSlabFamilyId unchanged, so while that Id is non-zero the
            // next read resolves the earlier family again.
            set
            {
                _selectedSlabFamily = value;
                if(value!=null)
                {
                    FamilySymbolsBelongingSelectedSlabRectangular = HelperMethods.GetFamilySymbols(_selectedSlabFamily);
                    FamilySymbolsBelongingSelectedSlabRound = HelperMethods.GetFamilySymbols(_selectedSlabFamily);
                    // The Id is stored last, after the type lists are rebuilt, and it is the value
                    // that gets written to JSON in place of the Family object.
                    SelectedSlabFamilyId = _selectedSlabFamily.Id.IntegerValue;
                }
                    
                OnPropertyChanged("SelectedSlabFamily");
            }
        }
        /// <summary>
        /// Zero means no saved choice; the getter then returns the cached field without searching
        /// the list.
        /// </summary>
        public int SelectedSlabFamilyId { get; set; }

        /// <summary>
        /// Resolves against FamilySymbolsBelongingSelectedSlabRectangular. That list is only filled
        /// after SelectedSlabFamily has been read or set, so before that the lookup gives null.
        /// </summary>
        [JsonIgnore]
        public FamilySymbol SelectedRectangularCutoutSlab
        {
            get
            {
                if (SelectedRectangularCutoutSlabsId != 0)
                {
                    _selectedRectangularCutoutSlab = FamilySymbolsBelongingSelectedSlabRectangular?.FirstOrDefault(x => x.Id.IntegerValue == SelectedRectangularCutoutSlabsId);
                }

                return _selectedRectangularCutoutSlab;
            }

            set
            {
                _selectedRectangularCutoutSlab = value;
                // As with the family, a null value keeps the old Id.
                if(value != null)
                {
                    SelectedRectangularCutoutSlabsId = _selectedRectangularCutoutSlab.Id.IntegerValue;
                }
                    
                OnPropertyChanged("SelectedRectangularCutoutSlab");
            }
        }
        public int SelectedRectangularCutoutSlabsId { get; set; }

        /// <summary>
        /// Same pattern as the rectangular cutout, but it reads the round list and
        /// SelectedRoundCutoutSlabsId.
        /// </summary>
        [JsonIgnore]
        public FamilySymbol SelectedRoundCutoutSlab
        {
            get
            {
                if (SelectedRoundCutoutSlabsId != 0)
                {
                    _selectedRoundCutoutSlab = FamilySymbolsBelongingSelectedSlabRound?.FirstOrDefault(x => x.Id.IntegerValue == SelectedRoundCutoutSlabsId);
                }

                return _selectedRoundCutoutSlab;
            }

            set
            {
                _selectedRoundCutoutSlab = value;
                if (value != null)
                {
                    SelectedRoundCutoutSlabsId = _selectedRoundCutoutSlab.Id.IntegerValue;
                }
                OnPropertyChanged("SelectedRoundCutoutSlab");
            }
        }
        public int SelectedRoundCutoutSlabsId { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the event to a local before the null check, so a handler removed on another
        /// thread between the check and the call does not cause a null invocation.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    /// <summary>
    /// A set of settings stored as plain strings with no parsing or checks. Each setter stores the
    /// value as given and raises a notification. All of them are serialized.
    /// </summary>
    [Serializable]
    public class ParametersConfigViewModel : INotifyPropertyChanged
    {
        private string _pfvWidth;
        private string _pfvHeight;
        private string _pfvDepth;
        private string _pfvDiameter;
        private string _pfvBaseOffset;
        private string _pfvTrade;
        private string _offsetFromBaseLevel;
        private string _pfvOffSet;
        private string _pfvDepthOffSet;

        /// <summary>
        /// A public parameterless constructor lets JSON deserialization create the object and then
        /// fill the properties.
        /// </summary>
        public ParametersConfigViewModel()
        {

        }

        public string PfVWidth
        {
            get { return _pfvWidth; }
            set
            {
                _pfvWidth = value;
                OnPropertyChanged("PfVWidth");
            }
        }

        public string PfVHeight
        {
            get { return _pfvHeight; }
            set
            {
                _pfvHeight = value;
                OnPropertyChanged("PfVHeight");
            }
        }

        public string PfVDepth
        {
            get { return _pfvDepth; }
            set
            {
                _pfvDepth = value;
                OnPropertyChanged("PfVDepth");
            }
        }

        public string PfVDiameter
        {
            get { return _pfvDiameter; }
            set
            {
                _pfvDiameter = value;
                OnPropertyChanged("PfVDiameter");
            }
        }

        public string PfVBaseOffset
        {
            get { return _pfvBaseOffset; }
            set
            {
                _pfvBaseOffset = value;
                OnPropertyChanged("PfVBaseOffset");
            }
        }

        public string PfVTrade
        {
            get { return _pfvTrade; }
            set
            {
                _pfvTrade = value;
                OnPropertyChanged("PfVTrade");
            }
        }

       

        public string OffsetFromBaseLevel
        {
            get { return _offsetFromBaseLevel; }
            set
            {
                _offsetFromBaseLevel = value;
                OnPropertyChanged("OffsetFromBaseLevel");
            }
        }
        /// <summary>
        /// The lower-case property name is also the notification string, so a binding must use
        /// exactly this spelling.
        /// </summary>
        public string pfvOffSet
        {
            get { return _pfvOffSet; }

            set
            {
                _pfvOffSet = value;
                OnPropertyChanged("pfvOffSet");

            }
        }
        public string pfvDepthOffSet
        {
            get { return _pfvDepthOffSet; }

            set
            {
                _pfvDepthOffSet = value;
                OnPropertyChanged("pfvDepthOffSet");

            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

    }

    /// <summary>
    /// Slit settings: a family for wall slits with one type, and a family for floor and ceiling
    /// slits with separate floor and ceiling types.
    /// </summary>
    [Serializable]
    public class SlitsConfigViewModel : INotifyPropertyChanged
    {
        [JsonIgnore]
        public FamiliesViewModel fvm;
        private Family _selectedSlitWallFamily;
        private Family _selectedSlitFloorCeilingFamily;
        private FamilySymbol _selectedFloorSlitSymbol;
        private FamilySymbol _selectedCeilingSlitSymbol;
        private FamilySymbol _selectedWallSlitSymbol;
        private ObservableCollection<FamilySymbol> _familySymbolsOfSlit1;
        private ObservableCollection<FamilySymbol> _familySymbolsOfSlit2;
        private ObservableCollection<FamilySymbol> _familySymbolsOfSlitWall;


        public SlitsConfigViewModel()
        {
            fvm = new FamiliesViewModel();
        }

        /// <summary>
        /// FamiliesSlitsConfigforFloorandCeiling and FamiliesSlitsConfigforWall both read and write
        /// fvm.FamiliesInProject. Setting one changes what the other returns, but only the name
        /// that was set is notified.
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<Family> FamiliesSlitsConfigforFloorandCeiling
        {
            get { return fvm.FamiliesInProject; }
            set
            {
                fvm.FamiliesInProject = value;
                OnPropertyChanged("FamiliesSlitsConfigforFloorandCeiling");
            }
        }

        [JsonIgnore]
        public ObservableCollection<Family> FamiliesSlitsConfigforWall
        {
            get { return fvm.FamiliesInProject; }
            set
            {
                fvm.FamiliesInProject = value;
                OnPropertyChanged("FamiliesSlitsConfigforWall");
            }
        }

        /// <summary>
        /// Filled with FamilySymbolsBelongingSelectedSlitforCeiling from the same floor/ceiling
        /// family, each through its own GetFamilySymbols call.
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<FamilySymbol> FamilySymbolsBelongingSelectedSlitforFloor
        {
            get { return _familySymbolsOfSlit1; }
            set
            {
                _familySymbolsOfSlit1 = value;
                OnPropertyChanged("FamilySymbolsBelongingSelectedSlitforFloor");
            }
        }

        [JsonIgnore]
        public ObservableCollection<FamilySymbol> FamilySymbolsBelongingSelectedSlitforCeiling
        {
            get { return _familySymbolsOfSlit2; }
            set
            {
                _familySymbolsOfSlit2 = value;
                OnPropertyChanged("FamilySymbolsBelongingSelectedSlitforCeiling");
            }
        }

        [JsonIgnore]
        public ObservableCollection<FamilySymbol> FamilySymbolsBelongingSelectedSlitWall
        {
            get { return _familySymbolsOfSlitWall; }
            set
            {
                _familySymbolsOfSlitWall = value;
                OnPropertyChanged("FamilySymbolsBelongingSelectedSlitWall");
            }
        }

        /// <summary>
        /// Resolves SelectedSlitWallFamilyId against the shared family list. Each read with a
        /// non-zero Id rebuilds the wall type list, which SelectedWallSlitSymbol then searches.
        /// </summary>
        [JsonIgnore]
        public Family SelectedSlitWallFamily
        {
            get
            {
                if (SelectedSlitWallFamilyId != 0)
                {
                    _selectedSlitWallFamily = FamiliesSlitsConfigforWall?.FirstOrDefault(x => x.Id.IntegerValue == SelectedSlitWallFamilyId);
                    FamilySymbolsBelongingSelectedSlitWall = HelperMethods.GetFamilySymbols(_selectedSlitWallFamily);
                }
                return _selectedSlitWallFamily;
            }

            set
            {
                _selectedSlitWallFamily = value;
                if (value != null)
                {
                    FamilySymbolsBelongingSelectedSlitWall = HelperMethods.GetFamilySymbols(_selectedSlitWallFamily);
                    SelectedSlitWallFamilyId = _selectedSlitWallFamily.Id.IntegerValue;
                }

                OnPropertyChanged("SelectedSlitWallFamily");
            }
        }
        public int SelectedSlitWallFamilyId { get; set; }

        /// <summary>
        /// One family serves both floor and ceiling slits. A read with a non-zero Id, or setting a
        /// non-null value, refills both the floor and ceiling type lists before the Id is stored.
        /// </summary>
        [JsonIgnore]
        public Family SelectedSlitFloorCeilingFamily
        {
            get
            {
                if (SelectedSlitFloorCeilingFamilyId != 0)
                {
                    _selectedSlitFloorCeilingFamily = FamiliesSlitsConfigforFloorandCeiling?.FirstOrDefault(x => x.Id.IntegerValue == SelectedSlitFloorCeilingFamilyId);
                    FamilySymbolsBelongingSelectedSlitforFloor = HelperMethods.GetFamilySymbols(_selectedSlitFloorCeilingFamily);
                    FamilySymbolsBelongingSelectedSlitforCeiling = HelperMethods.GetFamilySymbols(_selectedSlitFloorCeilingFamily);
                }
                return _selectedSlitFloorCeilingFamily;
            }

            set
            {
                _selectedSlitFloorCeilingFamily = value;
                if(value != null)
                {
                    FamilySymbolsBelongingSelectedSlitforFloor = HelperMethods.GetFamilySymbols(_selectedSlitFloorCeilingFamily);
                    FamilySymbolsBelongingSelectedSlitforCeiling = HelperMethods.GetFamilySymbols(_selectedSlitFloorCeilingFamily);
                    SelectedSlitFloorCeilingFamilyId = _selectedSlitFloorCeilingFamily.Id.IntegerValue;
                }
               
                OnPropertyChanged("SelectedSlitFloorCeilingFamily");
            }
        }
        public int SelectedSlitFloorCeilingFamilyId { get; set; }

        /// <summary>
        /// Returns null until SelectedSlitWallFamily has been read or set, because the wall type
        /// list stays null until then.
        /// </summary>
        [JsonIgnore]
        public FamilySymbol SelectedWallSlitSymbol
        {
            get
            {
                if (SelectedWallSlitSymbolId != 0)
                {
                    _selectedWallSlitSymbol = FamilySymbolsBelongingSelectedSlitWall?.FirstOrDefault(x => x.Id.IntegerValue == SelectedWallSlitSymbolId);
                }

                return _selectedWallSlitSymbol;
            }

            set
            {
                _selectedWallSlitSymbol = value;
                if (value != null)
                {
                    SelectedWallSlitSymbolId = _selectedWallSlitSymbol.Id.IntegerValue;
                }

                OnPropertyChanged("SelectedWallSlitSymbol");
            }
        }
        public int SelectedWallSlitSymbolId { get; set; }

        /// <summary>
        /// Resolves SelectedFloorSlitSymbolId in the floor list. The ceiling type is kept
        /// separately, so the floor and ceiling choices can differ within the one family.
        /// </summary>
        [JsonIgnore]
        public FamilySymbol SelectedFloorSlitSymbol
        {
            get
            {
                if (SelectedFloorSlitSymbolId != 0)
                {
                    _selectedFloorSlitSymbol = FamilySymbolsBelongingSelectedSlitforFloor?.FirstOrDefault(x => x.Id.IntegerValue == SelectedFloorSlitSymbolId);
                }

                return _selectedFloorSlitSymbol;
            }

            set
            {
                _selectedFloorSlitSymbol = value;
                if(value != null)
                {
                    SelectedFloorSlitSymbolId = _selectedFloorSlitSymbol.Id.IntegerValue;
                }
                OnPropertyChanged("SelectedFloorSlitSymbol");
            }
        }
        public int SelectedFloorSlitSymbolId { get; set; }

        /// <summary>
        /// Same pattern as the floor type, using the ceiling list and SelectedCeilingSlitSymbolId.
        /// </summary>
        [JsonIgnore]
        public FamilySymbol SelectedCeilingSlitSymbol
        {
            get
            {
                if (SelectedCeilingSlitSymbolId != 0)
                {
                    _selectedCeilingSlitSymbol = FamilySymbolsBelongingSelectedSlitforCeiling?.FirstOrDefault(x => x.Id.IntegerValue == SelectedCeilingSlitSymbolId);
                }

                return _selectedCeilingSlitSymbol;
            }

            set
            {
                _selectedCeilingSlitSymbol = value;
                if (value != null)
                {
                    SelectedCeilingSlitSymbolId = _selectedCeilingSlitSymbol.Id.IntegerValue;
                }
                OnPropertyChanged("SelectedCeilingSlitSymbol");
            }
        }
        public int SelectedCeilingSlitSymbolId { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Same notification helper as the other view models; the name passed must match a property
        /// name for bindings to update.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
