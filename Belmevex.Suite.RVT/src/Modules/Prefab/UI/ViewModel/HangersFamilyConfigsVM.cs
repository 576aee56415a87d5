/*
 * View model for choosing a profile bar family, a round hanger family and a rectangular hanger
 * family, each with one of its symbols, bound to a WPF window through INotifyPropertyChanged.
 * Revit Family and FamilySymbol objects are marked JsonIgnore, so only the integer ids reach the
 * JSON. The object getters turn an id back into an object by searching FamiliesHangersConfig or
 * the matching symbol list. Setting a family sets its id and refreshes its symbol list, and
 * setting a nonzero id loads the symbol list through the family getter.
 */
using Autodesk.Revit.DB;
using JalriTix.Cad.Rme.Utils;
using Belmevex.Suite.RVT.Modules.PfvManager.ViewModel;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
namespace Belmevex.Suite.RVT.Modules.Prefab.UI.ViewModel
{
    [System.Serializable]
    public class HangersFamilyConfigsVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Cached objects; the getters overwrite them from the ids whenever an id is nonzero, so an
        /// id of 0 leaves the last cached object in place.
        /// </summary>
        private Family _selectedProfileBarFamily;
        private FamilySymbol _selectedProfileBarFamilySymbol;
        private Family _selectedRoundHangerFamily;
        private FamilySymbol _selectedRoundHangerFamilySymbol;
        private Family _selectedRectangularHangerFamily;
        private FamilySymbol _selectedRectangularHangerFamilySymbol;
        private ObservableCollection<FamilySymbol> _profileBarFamilySymbols;
        private ObservableCollection<FamilySymbol> _roundHangerFamilySymbols;
        private ObservableCollection<FamilySymbol> _rectangularHangerFamilySymbols;
        /// <summary>
        /// Source of FamiliesHangersConfig, created in the constructor so the families list can be
        /// reached before any id is set; it is left out of the JSON.
        /// </summary>
        [JsonIgnore]
        public FamiliesViewModel fvm;
        /// <summary>
        /// Every getter that reads these ids treats 0 as no stored choice and skips the lookup.
        /// </summary>
        private int _selectedProfileBarFamilyId;
        public int _selectedRoundHangerFamilyId;
        public int _selectedRectangularHangerFamilyId;
        public HangersFamilyConfigsVM()
        {
            fvm = new FamiliesViewModel();
        }
        /// <summary>
        /// Reads and writes go straight to fvm.FamiliesInProject; replacing the collection raises a
        /// change notice but does not resolve any selected family again.
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<Family> FamiliesHangersConfig
        {
            get { return fvm.FamiliesInProject; }
            set
            {
                fvm.FamiliesInProject = value;
                OnPropertyChanged("FamiliesHangersConfig");
            }
        }
        public int SelectedProfileBarFamilyId
        {
            get
            {
                return _selectedProfileBarFamilyId;
            }
            // A nonzero id loads the symbol list. The family getter finds the family with this id
            // in FamiliesHangersConfig, so id 42 selects the family whose Id.IntegerValue is 42.
            // No change notice is raised for the id itself, only for the new symbol list.
            set
            {
                _selectedProfileBarFamilyId = value;
                if(_selectedProfileBarFamilyId != 0)
                    ProfileBarFamilySymbols = RmeUtils.GetFamilySymbols(SelectedProfileBarFamily);
            }
        }
        [JsonIgnore]
        public Family SelectedProfileBarFamily
        {
            get
            {
               // With a nonzero id the lookup runs on every read and replaces the cached field,
               // with null if the id is not in the list; with id 0 the cached field is returned as
               // is.
               if (SelectedProfileBarFamilyId != 0)
                    this._selectedProfileBarFamily = FamiliesHangersConfig?.FirstOrDefault(x => x.Id.IntegerValue == SelectedProfileBarFamilyId);
               return _selectedProfileBarFamily;
            }
            set
            {
                _selectedProfileBarFamily = value;
                // A null value clears only the cached field. The id keeps its value, so while it
                // is nonzero the next read looks the family up again.
                if (_selectedProfileBarFamily != null)
                {
                    // Setting the id already reloads the symbols through the id setter; the next
                    // line loads them again from the assigned object.
                    SelectedProfileBarFamilyId = _selectedProfileBarFamily.Id.IntegerValue;
                    ProfileBarFamilySymbols = RmeUtils.GetFamilySymbols(_selectedProfileBarFamily);
                }
                OnPropertyChanged("SelectedProfileBarFamily");
            }
        }

        [JsonIgnore]
        public ObservableCollection<FamilySymbol> ProfileBarFamilySymbols
        {
            get
            {
                return _profileBarFamilySymbols;
            }
            set
            {
                this._profileBarFamilySymbols = value;
                OnPropertyChanged("ProfileBarFamilySymbols");
            }
        }

        /// <summary>
        /// Plain auto-property: changing it raises no notice and reloads nothing, and the symbol
        /// getter uses it on the next read.
        /// </summary>
        public int SelectedProfileBarFamilySymbolId
        {
            set;get;
        }
        [JsonIgnore]
        public FamilySymbol SelectedProfileBarFamilySymbol
        {
            get
            {
                // Looks the symbol up in ProfileBarFamilySymbols, so it only resolves once that
                // list has been loaded for the chosen family; a null list gives null.
                if (SelectedProfileBarFamilySymbolId != 0)
                    _selectedProfileBarFamilySymbol = ProfileBarFamilySymbols?.FirstOrDefault(x => x.Id.IntegerValue == SelectedProfileBarFamilySymbolId);
                return _selectedProfileBarFamilySymbol; 
            }
            set
            {
                _selectedProfileBarFamilySymbol = value;
                if (_selectedProfileBarFamilySymbol != null)
                    SelectedProfileBarFamilySymbolId = _selectedProfileBarFamilySymbol.Id.IntegerValue;
                OnPropertyChanged("SelectedProfileBarFamilySymbol");
            }
        }
        /// <summary>
        /// Same pattern as SelectedProfileBarFamilyId, applied to the round hanger family and its
        /// symbol list.
        /// </summary>
        public int SelectedRoundHangerFamilyId
        {
            get
            {
                return _selectedRoundHangerFamilyId;
            }
            set
            {
                _selectedRoundHangerFamilyId = value;
                if (_selectedRoundHangerFamilyId != 0)
                    RoundHangerFamilySymbols = RmeUtils.GetFamilySymbols(SelectedRoundHangerFamily);
            }
        }
        [JsonIgnore]
        public Family SelectedRoundHangerFamily
        {
            get
            {
                if (SelectedRoundHangerFamilyId != 0)
                    this._selectedRoundHangerFamily = FamiliesHangersConfig?.FirstOrDefault(x => x.Id.IntegerValue == SelectedRoundHangerFamilyId);
                return _selectedRoundHangerFamily;
            }
            set
            {
                _selectedRoundHangerFamily = value;
                if (_selectedRoundHangerFamily != null)
                {
                    SelectedRoundHangerFamilyId = _selectedRoundHangerFamily.Id.IntegerValue;
                    RoundHangerFamilySymbols = RmeUtils.GetFamilySymbols(_selectedRoundHangerFamily);
                }
                OnPropertyChanged("SelectedRoundHangerFamily");
            }
        }
        [JsonIgnore]
        public ObservableCollection<FamilySymbol> RoundHangerFamilySymbols
        {
            get
            {
                return _roundHangerFamilySymbols;
            }
            set
            {
                this._roundHangerFamilySymbols = value;
                OnPropertyChanged("RoundHangerFamilySymbols");
            }
        }

        public int SelectedRoundHangerFamilySymbolId
        {
            set; get;
        }
        [JsonIgnore]
        public FamilySymbol SelectedRoundHangerFamilySymbol
        {
            get
            {
                // Resolved from RoundHangerFamilySymbols in the same way as the profile bar
                // symbol, so the round family has to be chosen first.
                if (SelectedRoundHangerFamilySymbolId != 0)
                    _selectedRoundHangerFamilySymbol = RoundHangerFamilySymbols?.FirstOrDefault(x => x.Id.IntegerValue == SelectedRoundHangerFamilySymbolId);
                return _selectedRoundHangerFamilySymbol;
            }
            set
            {
                _selectedRoundHangerFamilySymbol = value;
                if (_selectedRoundHangerFamilySymbol != null)
                    SelectedRoundHangerFamilySymbolId = _selectedRoundHangerFamilySymbol.Id.IntegerValue;
                OnPropertyChanged("SelectedRoundHangerFamilySymbol");
            }
        }
        /// <summary>
        /// Same pattern again, for the rectangular hanger family and its symbol list.
        /// </summary>
        public int SelectedRectangularHangerFamilyId
        {
            get
            {
                return _selectedRectangularHangerFamilyId;
            }
            set
            {
                _selectedRectangularHangerFamilyId = value;
                if (_selectedRectangularHangerFamilyId != 0)
                    RectangularHangerFamilySymbols = RmeUtils.GetFamilySymbols(SelectedRectangularHangerFamily);
            }
        }
        [JsonIgnore]
        public Family SelectedRectangularHangerFamily
        {
            get
            {
                if (SelectedRectangularHangerFamilyId != 0)
                    this._selectedRectangularHangerFamily = FamiliesHangersConfig?.FirstOrDefault(x => x.Id.IntegerValue == SelectedRectangularHangerFamilyId);
                return _selectedRectangularHangerFamily;
            }
            set
            {
                _selectedRectangularHangerFamily = value;
                if (_selectedRectangularHangerFamily != null)
                {
                    SelectedRectangularHangerFamilyId = _selectedRectangularHangerFamily.Id.IntegerValue;
                    RectangularHangerFamilySymbols = RmeUtils.GetFamilySymbols(_selectedRectangularHangerFamily);
                }
                OnPropertyChanged("SelectedRectangularHangerFamily");
            }
        }
        [JsonIgnore]
        public ObservableCollection<FamilySymbol> RectangularHangerFamilySymbols
        {
            get
            {
                return _rectangularHangerFamilySymbols;
            }
            set
            {
                this._rectangularHangerFamilySymbols = value;
                OnPropertyChanged("RectangularHangerFamilySymbols");
            }
        }
        /// <summary>
        /// Like the other symbol ids, this is a plain value that the getter below reads lazily.
        /// </summary>
        public int SelectedRectangularHangerFamilySymbolId { set; get; }
        [JsonIgnore]
        public FamilySymbol SelectedRectangularHangerFamilySymbol
        {
            get
            {
                if (SelectedRectangularHangerFamilySymbolId != 0)
                    _selectedRectangularHangerFamilySymbol = RectangularHangerFamilySymbols?.FirstOrDefault(x => x.Id.IntegerValue == SelectedRectangularHangerFamilySymbolId);
                return _selectedRectangularHangerFamilySymbol;
            }
            set
            {
                this._selectedRectangularHangerFamilySymbol = value;
                if (_selectedRectangularHangerFamilySymbol != null)
                    SelectedRectangularHangerFamilySymbolId = _selectedRectangularHangerFamilySymbol.Id.IntegerValue;
                OnPropertyChanged("SelectedRectangularHangerFamilySymbol");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local before the null check, so a subscriber leaving
            // between the check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
