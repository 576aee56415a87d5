/*
 * Holds the wall cutout settings chosen in the UI: a wall family plus one round and one
 * rectangular cutout type from that family. Each choice is kept both as a live Revit object for
 * binding and as an integer element Id. Only the Ids lack JsonIgnore, so they are what gets saved
 * and loaded. While its Id is nonzero, each object getter looks the object up again by that Id.
 * After loading, reading SelectedWallFamily therefore fills the symbol lists that the two cutout
 * getters search. Setters raise PropertyChanged for WPF bindings.
 */
using Autodesk.Revit.DB;
using Belmevex.Suite.RVT.Modules.PfvManager.Control;
using Belmevex.Suite.RVT.Modules.PfvManager.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Belmevex.Suite.RVT.Modules.PfvManager.ViewModel
{
    [Serializable]
    public class WallsConfigViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Source of the project's families. It is excluded from JSON, so only the selection Ids
        /// persist.
        /// </summary>
        [JsonIgnore]
        public FamiliesViewModel fvm;

        private ObservableCollection<FamilySymbol> _familySymbolsOfWall1;
        private ObservableCollection<FamilySymbol> _familySymbolsOfWall2;
        private Family _selectedWallFamily;
        private FamilySymbol _selectedRectangularCutoutWalls;
        private FamilySymbol _selectedRoundCutoutWalls;

        public WallsConfigViewModel()
        {
            // Starts with a private FamiliesViewModel so fvm is non-null until a caller assigns a
            // shared one.
            fvm = new FamiliesViewModel();
        }

        [JsonIgnore]
        public ObservableCollection<Family> FamiliesWallsConfig
        {
            // There is no backing field; reads and writes go straight through to
            // fvm.FamiliesInProject.
            get => fvm.FamiliesInProject;
            set
            {
                fvm.FamiliesInProject = value;
                OnPropertyChanged(nameof(FamiliesWallsConfig));
            }
        }

        /// <summary>
        /// Both symbol lists are filled from the same selected family, so the round and rectangular
        /// choices draw on the same symbols.
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<FamilySymbol> FamilySymbolsBelongingSelectedWallforRoundCutout
        {
            get => _familySymbolsOfWall1;
            set
            {
                _familySymbolsOfWall1 = value;
                OnPropertyChanged(nameof(FamilySymbolsBelongingSelectedWallforRoundCutout));
            }
        }

        [JsonIgnore]
        public ObservableCollection<FamilySymbol> FamilySymbolsBelongingSelectedWallforRectangularCutout
        {
            get => _familySymbolsOfWall2;
            set
            {
                _familySymbolsOfWall2 = value;
                OnPropertyChanged(nameof(FamilySymbolsBelongingSelectedWallforRectangularCutout));
            }
        }

        [JsonIgnore]
        public Family SelectedWallFamily
        {
            get
            {
                // An Id of 0 means nothing has been chosen or loaded, and the cached field is
                // returned unchanged.
                if (SelectedWallFamilyId != 0)
                {
                    // Resolves the family by Id on every read. If the list is null or lacks that
                    // Id, the result is null.
                    _selectedWallFamily = FamiliesWallsConfig?
                              .FirstOrDefault(x => x.Id.IntegerValue == SelectedWallFamilyId);
                    // Assigning here raises PropertyChanged for both lists on every read. It is
                    // also what fills them before the cutout getters search them.
                    FamilySymbolsBelongingSelectedWallforRoundCutout = HelperMethods.GetFamilySymbols(_selectedWallFamily);
                    FamilySymbolsBelongingSelectedWallforRectangularCutout = HelperMethods.GetFamilySymbols(_selectedWallFamily);
                }
                return _selectedWallFamily;
            }
            set
            {
                _selectedWallFamily = value;
                if (value != null)
                {
                    FamilySymbolsBelongingSelectedWallforRoundCutout = HelperMethods.GetFamilySymbols(_selectedWallFamily);
                    FamilySymbolsBelongingSelectedWallforRectangularCutout = HelperMethods.GetFamilySymbols(_selectedWallFamily);

                    // Recording the Id lets the choice be serialized and later resolved again by
                    // the getter.
                    SelectedWallFamilyId = _selectedWallFamily.Id.IntegerValue;
                }
                OnPropertyChanged(nameof(SelectedWallFamily));
            }
        }

        public int SelectedWallFamilyId { get; set; } = 0;

        [JsonIgnore]
        public FamilySymbol SelectedRectangularCutoutWalls
        {
            get
            {
                // Searches the rectangular list, so it finds nothing until SelectedWallFamily has
                // filled that list. For example, with Id 12345 and no symbol carrying it, the
                // result is null.
                if (SelectedRectangularCutoutWallsId != 0)
                {
                    _selectedRectangularCutoutWalls = FamilySymbolsBelongingSelectedWallforRectangularCutout?
                              .FirstOrDefault(x => x.Id.IntegerValue == SelectedRectangularCutoutWallsId);
                }
                return _selectedRectangularCutoutWalls;
            }
            set
            {
                _selectedRectangularCutoutWalls = value;
                if (value != null)
                {
                    // Mirrors the Id so the choice survives serialization.
                    SelectedRectangularCutoutWallsId = _selectedRectangularCutoutWalls.Id.IntegerValue;
                }
                OnPropertyChanged(nameof(SelectedRectangularCutoutWalls));
            }
        }

        public int SelectedRectangularCutoutWallsId { get; set; } = 0;


        [JsonIgnore]
        public FamilySymbol SelectedRoundCutoutWalls
        {
            get
            {
                if (SelectedRoundCutoutWallsId != 0)
                {
                    // Same lookup as the rectangular getter, but against the round list.
                    _selectedRoundCutoutWalls = FamilySymbolsBelongingSelectedWallforRoundCutout?
                      .FirstOrDefault(x => x.Id.IntegerValue == SelectedRoundCutoutWallsId);
                }
                return _selectedRoundCutoutWalls;
            }
            set
            {
                _selectedRoundCutoutWalls = value;
                if (value != null)
                {
                    SelectedRoundCutoutWallsId = _selectedRoundCutoutWalls.Id.IntegerValue;
                }
                OnPropertyChanged(nameof(SelectedRoundCutoutWalls));
            }
        }

        public int SelectedRoundCutoutWallsId { get; set; } = 0;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // delegate, even if a handler unsubscribes in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
