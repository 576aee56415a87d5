/*
 * Holds the architect cutout choices of the PfV settings: which family and which type are used for
 * rectangular cutouts and for circular cutouts. The Revit Family and FamilySymbol members are
 * marked JsonIgnore, so only the four integer element ids are serialized. After loading, each
 * object getter resolves its object from the stored id against the current lists. The family
 * getters also refill the matching symbol list, which the symbol getters then search, so a family
 * must be read before its symbol can resolve. Every setter raises PropertyChanged so that bindings
 * refresh.
 */
using Autodesk.Revit.DB;
using Belmevex.Suite.RVT.Modules.PfvManager.Control;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Belmevex.Suite.RVT.Modules.PfvManager.ViewModel
{
    [System.Serializable]
    public class ArchitectCuoutConfigViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// fvm supplies the families of the project. It is created together with the view model and
        /// is left out of the JSON.
        /// </summary>
        [JsonIgnore] public FamiliesViewModel fvm;
        public ArchitectCuoutConfigViewModel()
        {
            this.fvm = new FamiliesViewModel();
        }

        [JsonIgnore]
        public ObservableCollection<Family> ArchitectCutoutRectangleFamilies
        {
            // Both family lists return and replace the same fvm.FamiliesInProject, so assigning
            // either property changes what both of them expose. Each setter raises the
            // notification only for its own property name.
            get => this.fvm.FamiliesInProject;
            set
            {
                this.fvm.FamiliesInProject = value;
                this.OnPropertyChanged("ArchitectCutoutRectangleFamilies");
            }
        }

        [JsonIgnore]
        public ObservableCollection<Family> ArchitectCutoutCircularFamilies
        {
            get => this.fvm.FamiliesInProject;
            set
            {
                this.fvm.FamiliesInProject = value;
                this.OnPropertyChanged("ArchitectCutoutCircularFamilies");
            }
        }

        [JsonIgnore]
        public ObservableCollection<FamilySymbol> FamilySymbolsOfRectangular
        {
            get => this._familySymbolsOfRectangular;
            set
            {
                this._familySymbolsOfRectangular = value;
                this.OnPropertyChanged("FamilySymbolsOfRectangular");
            }
        }
        [JsonIgnore]
        public ObservableCollection<FamilySymbol> FamilySymbolsOfCircular
        {
            get => this._familySymbolsOfCircular;
            set
            {
                this._familySymbolsOfCircular = value;
                this.OnPropertyChanged("FamilySymbolsOfCircular");
            }
        }

        [JsonIgnore]
        public Family SelectedRectangularFamily
        {
            get
            {
                // An id of 0 means nothing is stored, so the cached field is returned unchanged.
                // Any other id triggers a fresh lookup on every read. For example, id 4711 finds
                // the family whose Id.IntegerValue is 4711, and the result is null if no family
                // matches or if the list is null.
                if (this.SelectedRectangularFamilyId != 0)
                {
                    this._selectedRectangularFamily = this.ArchitectCutoutRectangleFamilies?.FirstOrDefault(x => x.Id.IntegerValue == this.SelectedRectangularFamilyId);
                    // The symbol list is assigned through its property, which raises
                    // FamilySymbolsOfRectangular, so reading this getter also notifies bindings.
                    this.FamilySymbolsOfRectangular = HelperMethods.GetFamilySymbols(this._selectedRectangularFamily);
                }
                return this._selectedRectangularFamily;
            }
            set
            {
                this._selectedRectangularFamily = value;
                // A null value clears the cached family but leaves SelectedRectangularFamilyId
                // unchanged, so the next read with a non-zero id resolves the previous family
                // again.
                if (value != null)
                {
                    this.FamilySymbolsOfRectangular = HelperMethods.GetFamilySymbols(this._selectedRectangularFamily);
                    this.SelectedRectangularFamilyId = _selectedRectangularFamily.Id.IntegerValue;
                }
                OnPropertyChanged("SelectedRectangularFamily");
            }
        }
        public int SelectedRectangularFamilyId { get; set; }

        [JsonIgnore]
        public Family SelectedCircularFamily
        {
            get
            {
                if (this.SelectedCircularFamilyId != 0)
                {
                    // The circular family is looked up in ArchitectCutoutRectangleFamilies, which
                    // is the same fvm.FamiliesInProject collection that the circular list returns.
                    this._selectedCircularFamily = this.ArchitectCutoutRectangleFamilies
                        ?.FirstOrDefault((Family x) => x.Id.IntegerValue == this.SelectedCircularFamilyId);
                    this.FamilySymbolsOfCircular = Control.HelperMethods.GetFamilySymbols(this._selectedCircularFamily);
                }
                return this._selectedCircularFamily;
            }
            set
            {
                this._selectedCircularFamily = value;
                if (value != null)
                {
                    this.FamilySymbolsOfCircular = Control.HelperMethods.GetFamilySymbols(this._selectedCircularFamily);
                    this.SelectedCircularFamilyId = _selectedCircularFamily.Id.IntegerValue;
                }
                OnPropertyChanged("SelectedCircularFamily");
            }
        }
        public int SelectedCircularFamilyId { get; set; }

        [JsonIgnore]
        public FamilySymbol SelectedRectangularSymbol
        {
            get
            {
                // This searches FamilySymbolsOfRectangular, which is filled by the rectangular
                // family getter or setter, or by assigning the list directly. While that list is
                // null, the result stays null.
                if (this.SelectedRectangularSymbolId != 0)
                    this._selectedRectangularFS = this.FamilySymbolsOfRectangular?.FirstOrDefault(x => x.Id.IntegerValue == this.SelectedRectangularSymbolId);
                return this._selectedRectangularFS;
            }
            set
            {
                this._selectedRectangularFS = value;
                // As with the families, assigning null keeps the stored id.
                if (value != null)
                    this.SelectedRectangularSymbolId = _selectedRectangularFS.Id.IntegerValue;
                OnPropertyChanged("SelectedRectangularSymbol");
            }
        }
        public int SelectedRectangularSymbolId { get; set; }

        [JsonIgnore]
        public FamilySymbol SelectedCircularSymbol
        {
            get
            {
                if (this.SelectedCircularSymbolId != 0)
                    this._selectedCircularFS = this.FamilySymbolsOfCircular?.FirstOrDefault(x => x.Id.IntegerValue == this.SelectedCircularSymbolId);
                return this._selectedCircularFS;
            }
            set
            {
                this._selectedCircularFS = value;
                if (value != null)
                    this.SelectedCircularSymbolId = _selectedCircularFS.Id.IntegerValue;
                OnPropertyChanged("SelectedCircularSymbol");
            }
        }
        public int SelectedCircularSymbolId { get; set; }

        private Family _selectedRectangularFamily;
        private Family _selectedCircularFamily;
        private FamilySymbol _selectedRectangularFS;
        private FamilySymbol _selectedCircularFS;
        private ObservableCollection<FamilySymbol> _familySymbolsOfRectangular;
        private ObservableCollection<FamilySymbol> _familySymbolsOfCircular;

        // ########## Ereignisse und Benachrichtigung ##########
        // Ereignis für die Änderung einer Eigenschaft
        public event PropertyChangedEventHandler PropertyChanged;

        // Methode zum Auslösen des Ereignisses für eine Eigenschaft
        protected void OnPropertyChanged(string name)
        {
            // The delegate is copied to a local before the null check, so a handler that
            // unsubscribes on another thread between the check and the call does not cause a
            // NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
