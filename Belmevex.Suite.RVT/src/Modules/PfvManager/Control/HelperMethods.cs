/*
 * Static helpers for the PfV manager. They gather project families and their types into shared
 * view models, and restore saved configurations from project storage into the config controls and
 * the GlobalSettingsPfV singleton. They also load three placeholder families from a content folder
 * when absent, and build GeneralSettings from the settings window. ReadxStorageAndFillDataHolders
 * calls FillGlobalSettingsPfVForConfigs after deserialising, so the global settings reflect
 * whatever stored configuration was read. AreFamiliesLoaded is a static flag shared across calls:
 * once set, LoadDummyFamiliesIntoProject returns at once for any document.
 * GetGeneralSettingsFromWindow both returns a settings object and writes level choices straight
 * into the singleton.
 */
using System;
using System.Collections.ObjectModel;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalriTix.Cad.Rme.CutOut.PfV;
using JalriTix.Cad.Rme.JT;
using Belmevex.Suite.RVT.Modules.PfvManager.Model;
using Belmevex.Suite.RVT.Modules.PfvManager.UI;
using Belmevex.Suite.RVT.Modules.PfvManager.Utils;
using Belmevex.Suite.RVT.Modules.PfvManager.ViewModel;
using Belmevex.Suite.RVT.Utils;
using System.IO;
using Autodesk.Revit.Attributes;
using System.Linq;
using System.Windows;


namespace Belmevex.Suite.RVT.Modules.PfvManager.Control
{
    public class HelperMethods
    {    
        /// <summary>
        /// Set only after all three placeholder families were found or loaded. It is not reset
        /// here, so it stays true for later calls, including calls for other documents.
        /// </summary>
        public static bool AreFamiliesLoaded { get; set; }
        /// <summary>
        /// Replaces DataHolder.FamiliesHolder with a new view model and fills it. FamiliesInProject
        /// holds all families sorted by name, and FamiliesWithSymbols pairs each family with its
        /// types in collector order. The same object is stored in DataHolder and returned.
        /// </summary>
        public static FamiliesViewModel FillFamiliesModel(Document doc)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc).OfClass(typeof(Family));
            DataHolder.FamiliesHolder = new FamiliesViewModel();
            ObservableCollection<RevitFamily> localFamiliesWithSymbols = new ObservableCollection<RevitFamily>();
            ObservableCollection<Family> localFamiliesInProject = new ObservableCollection<Family>();

            if (collector != null)
            {
                foreach (Family family in collector)
                {
                    ObservableCollection<FamilySymbol> familySymbols = new ObservableCollection<FamilySymbol>();
                    foreach (ElementId id in family.GetFamilySymbolIds())
                    {
                        // The as cast yields null for an id that is not a FamilySymbol, and that
                        // null is still added to the list.
                        var familySymbol = doc.GetElement(id) as FamilySymbol;
                        familySymbols.Add(familySymbol);
                    }
                    localFamiliesWithSymbols.Add(new RevitFamily()
                    {
                        RevitFamilyInProject = family,
                        FamilySymbols = familySymbols
                    });
                    localFamiliesInProject.Add(family);
                }
                // Sorting by Name turns families "B", "A" into "A", "B", while FamiliesWithSymbols
                // keeps collector order, so the two lists can differ in order.
                DataHolder.FamiliesHolder.FamiliesInProject = new ObservableCollection<Family>(localFamiliesInProject.OrderBy(i => i.Name));
                DataHolder.FamiliesHolder.FamiliesWithSymbols = localFamiliesWithSymbols;
                return DataHolder.FamiliesHolder;
            };
            return null;
        }

        /// <summary>
        /// Returns an empty collection rather than null when fam is null. Otherwise it resolves
        /// each type id in the family's own document, which need not be the active one.
        /// </summary>
        public static ObservableCollection<FamilySymbol> GetFamilySymbols(Family fam)
        {
            ObservableCollection<FamilySymbol> familySymbols = new ObservableCollection<FamilySymbol>();
            if (fam == null)
            {
                return familySymbols;
            }

            Document doc = fam.Document;
            foreach (ElementId id in fam.GetFamilySymbolIds())
            {
                familySymbols.Add(doc.GetElement(id) as FamilySymbol);
            }
            return familySymbols;
        }
        /// <summary>
        /// Reads the PfVManager settings string stored in the document and, if one exists,
        /// deserialises it into AllConfigsCollection. Its walls, slits, floors and parameter
        /// sections become the static view models of the matching config controls, and its values
        /// are pushed into the global settings. Returns null when nothing was stored or
        /// deserialisation yields null, leaving the controls and global settings untouched.
        /// </summary>
        public static AllConfigsCollection ReadxStorageAndFillDataHolders(Document doc)
        {
            var myProjectSettingStorage = new MyProjectSettingStorage(SettingsType.PfVManager);
            var xStorageString = myProjectSettingStorage.ReadSettings(doc);
            AllConfigsCollection xstorage;
            if (xStorageString != null)
            {
                xstorage = SerializationUtils.ReadStringToObj<AllConfigsCollection>(xStorageString);

            }
            else
            {
                xstorage = null;
            }

            if (xstorage != null)
            {
                // Each control's static view model ends up set to the matching section from the
                // stored configuration.
                WallsConfigControl.wallsVM = new WallsConfigViewModel();
                WallsConfigControl.wallsVM = xstorage.wallConfigs;
                SlitsConfigControl.slitsVM = new SlitsConfigViewModel();
                SlitsConfigControl.slitsVM = xstorage.slitConfigs;
                FloorsConfigControl.floorsVM = new FloorsConfigViewModel();
                FloorsConfigControl.floorsVM = xstorage.floorConfigs;
                ParametersConfigControl.parameterVM = new ParametersConfigViewModel();
                ParametersConfigControl.parameterVM = xstorage.parameterConfigs;
                // Global settings are filled after the control view models, from the same
                // deserialised object.
                FillGlobalSettingsPfVForConfigs(xstorage, doc);
                return xstorage;
            }
            return null;
        }

        /// <summary>
        /// Copies the general offsets, slave element type and MEP-linked flag into the singleton,
        /// then the chosen family and type ids for wall, slab, slit and architect cutouts, and
        /// finally the parameter names. The generalSettings, wallConfigs, floorConfigs,
        /// slitConfigs, architectConfigs and parameterConfigs sections are dereferenced without
        /// checks, so each must be non-null.
        /// </summary>
        public static void FillGlobalSettingsPfVForConfigs(AllConfigsCollection xConfigs, Document doc)
        {
            GlobalSettingsPfV.Instance.CurrentEquipmentOffset = xConfigs.generalSettings.EquipmentOffset;
            GlobalSettingsPfV.Instance.CurrentOffset = xConfigs.generalSettings.Offset;
            GlobalSettingsPfV.Instance.CurrentSlitDepthOffset = xConfigs.generalSettings.SlitOffsetThickness;
            GlobalSettingsPfV.Instance.SlaveType = xConfigs.generalSettings.slaveElementType;
            GlobalSettingsPfV.Instance.CurrentSlitOffset = xConfigs.generalSettings.SlitOffset;
            GlobalSettingsPfV.Instance.IsMEPLinked = xConfigs.generalSettings.IsMepLinked; 

            GlobalSettingsPfV.Instance.WallCutoutFamilyId = xConfigs.wallConfigs.SelectedWallFamilyId;
            GlobalSettingsPfV.Instance.WallRectangularCutoutFamilyTypeId = xConfigs.wallConfigs.SelectedRectangularCutoutWallsId;
            GlobalSettingsPfV.Instance.WallRoundCutoutFamilyTypeId = xConfigs.wallConfigs.SelectedRoundCutoutWallsId;

            GlobalSettingsPfV.Instance.SlabCutoutFamilyId = xConfigs.floorConfigs.SelectedSlabFamilyId;
            GlobalSettingsPfV.Instance.SlabRectangularCutoutFamilyTypeId = xConfigs.floorConfigs.SelectedRectangularCutoutSlabsId;
            GlobalSettingsPfV.Instance.SlabRoundCutoutFamilyTypeId = xConfigs.floorConfigs.SelectedRoundCutoutSlabsId;

            GlobalSettingsPfV.Instance.SlitBodenDeckenFamilyId = xConfigs.slitConfigs.SelectedSlitFloorCeilingFamilyId;
            GlobalSettingsPfV.Instance.SlitBodenFamilyTypeId = xConfigs.slitConfigs.SelectedFloorSlitSymbolId;
            GlobalSettingsPfV.Instance.SlitDeckenFamilyTypeId = xConfigs.slitConfigs.SelectedCeilingSlitSymbolId;
            GlobalSettingsPfV.Instance.SlitWandFamilyId = xConfigs.slitConfigs.SelectedSlitWallFamilyId;
            GlobalSettingsPfV.Instance.SlitWandFamilyTypeId = xConfigs.slitConfigs.SelectedWallSlitSymbolId;

            GlobalSettingsPfV.Instance.ArchitectCutoutRectangularFamilyId = xConfigs.architectConfigs.SelectedRectangularFamilyId;
            GlobalSettingsPfV.Instance.ArchitectCutoutRectangularFamilyTypeId = xConfigs.architectConfigs.SelectedRectangularSymbolId;
            GlobalSettingsPfV.Instance.ArchitectCutoutCircularFamilyId = xConfigs.architectConfigs.SelectedCircularFamilyId;
            GlobalSettingsPfV.Instance.ArchitectCutoutCircularFamilyTypeId = xConfigs.architectConfigs.SelectedCircularSymbolId;

            #region Parameters
            // Parameter names are copied only when non-empty, so an empty stored value keeps the
            // singleton's previous name. Surrounding whitespace is removed, e.g. " Width " becomes
            // "Width".
            if (!string.IsNullOrEmpty(xConfigs.parameterConfigs.PfVWidth))
                GlobalSettingsPfV.Instance.PfVWidth = xConfigs.parameterConfigs.PfVWidth.TrimEnd().TrimStart();

            if (!string.IsNullOrEmpty(xConfigs.parameterConfigs.PfVHeight))
                GlobalSettingsPfV.Instance.PfVHeight = xConfigs.parameterConfigs.PfVHeight.TrimEnd().TrimStart();

            if (!string.IsNullOrEmpty(xConfigs.parameterConfigs.PfVDepth))
                GlobalSettingsPfV.Instance.PfVDepth = xConfigs.parameterConfigs.PfVDepth.TrimEnd().TrimStart();

            if (!string.IsNullOrEmpty(xConfigs.parameterConfigs.PfVDiameter))
                GlobalSettingsPfV.Instance.PfVDiameter = xConfigs.parameterConfigs.PfVDiameter.TrimEnd().TrimStart();

            if (!string.IsNullOrEmpty(xConfigs.parameterConfigs.PfVTrade))
                GlobalSettingsPfV.Instance.PfVTrade = xConfigs.parameterConfigs.PfVTrade.TrimEnd().TrimStart();

            if (!string.IsNullOrEmpty(xConfigs.parameterConfigs.PfVBaseOffset))
                GlobalSettingsPfV.Instance.PfVBaseOffset = xConfigs.parameterConfigs.PfVBaseOffset.TrimEnd().TrimStart();

            if (!string.IsNullOrEmpty(xConfigs.parameterConfigs.OffsetFromBaseLevel))
                GlobalSettingsPfV.Instance.OffsetFromBaseLevel = xConfigs.parameterConfigs.OffsetFromBaseLevel.TrimEnd().TrimStart();

            // The same rule applies to the two lower-case offset parameter names, copied from
            // pfvOffSet and pfvDepthOffSet as they stand.
            if (!string.IsNullOrEmpty(xConfigs.parameterConfigs.pfvOffSet))
                GlobalSettingsPfV.Instance.pfvOffset = xConfigs.parameterConfigs.pfvOffSet.TrimEnd().TrimStart();

            if (!string.IsNullOrEmpty(xConfigs.parameterConfigs.pfvDepthOffSet))
                GlobalSettingsPfV.Instance.pfvDepthOffset = xConfigs.parameterConfigs.pfvDepthOffSet.TrimEnd().TrimStart();

            #endregion
        }

        /// <summary>
        /// Will search for the dummy equipment family to be present in project.
        /// If not present, it will load it from the AppContent folder. 
        /// </summary>
        /// <param name="doc">the current revit document</param>
        public static Result LoadDummyFamiliesIntoProject(Document doc)
        {
            
            // Family names are matched exactly against family names in the project and also give
            // the file names looked up in the content folder.
            var dummyEquipmentFamily = "ALG_Equipment_dummy";
            var dummySlabFamily = "ALG_Slab_dummy";
            var dummyWallFamily = "ALG_Wall_dummy";

            // After one successful run, no document is searched again until the flag is cleared.
            if (AreFamiliesLoaded)
            {
                return Result.Succeeded;
            }

            // The same collector is enumerated once for each of the three lookups below, and
            // matching uses exact, case-sensitive name equality.
            var collector = new FilteredElementCollector(doc)
                .OfClass(typeof(Family));

            var dummyWall = collector.FirstOrDefault(e => e.Name.Equals(dummyWallFamily)) as Family;
            var dummySlab = collector.FirstOrDefault(e => e.Name.Equals(dummySlabFamily)) as Family;
            var dummyEquipment = collector.FirstOrDefault(e => e.Name.Equals(dummyEquipmentFamily)) as Family;

            // Each missing family is loaded from the path FileUtils gives for its name, in its own
            // transaction. If a file is absent, a message is shown and Failed is returned.
            // Families loaded before that point stay in the document while the flag stays false,
            // so the next call only loads the remaining ones.
            if (dummyWall == null)
            {
                var path = FileUtils.GetFamilyFilePath(dummyWallFamily);

                if (!File.Exists(path))
                {
                    MessageBox.Show("Family does not exist in content directory");
                    return Result.Failed;
                }

                using (Transaction t = new Transaction(doc))
                {
                    t.Start("Load Family");
                    // The out parameter receives the loaded family, replacing the null found by
                    // the lookup.
                    doc.LoadFamily(path, out dummyWall);
                    t.Commit();
                }
            }
            if (dummySlab == null)
            {
                var path = FileUtils.GetFamilyFilePath(dummySlabFamily);

                if (!File.Exists(path))
                {
                    MessageBox.Show("Family does not exist in content directory");
                    return Result.Failed;
                }

                using (Transaction t = new Transaction(doc))
                {
                    t.Start("Load Family");
                    doc.LoadFamily(path, out dummySlab);
                    t.Commit();
                }
            }
            if (dummyEquipment == null)
            {
                var path = FileUtils.GetFamilyFilePath(dummyEquipmentFamily);

                if (!File.Exists(path))
                {
                    MessageBox.Show("Family does not exist in content directory");
                    return Result.Failed;
                }

                using (Transaction t = new Transaction(doc))
                {
                    t.Start("Load Family");
                    doc.LoadFamily(path, out dummyEquipment);
                    t.Commit();
                }
            }

            // Reached only when all three families were either already present or loaded from
            // existing files.
            AreFamiliesLoaded = true;
            
            return Result.Succeeded;
        }
        /// <summary>
        /// Copies offsets, slit values, slave element type and the MEP-linked flag from the window
        /// into a new GeneralSettings. A null window yields a settings object with default values
        /// and no change to the global levels.
        /// </summary>
        public static GeneralSettings GetGeneralSettingsFromWindow(SettingsWindow window)
        {
            var settings = new GeneralSettings();
            if (window != null)
            {
                settings.Offset = window.Offset;
                settings.EquipmentOffset = window.EquipmentOffset;
                settings.SlitOffset = window.SlitOffset;
                settings.SlitOffsetThickness = window.SlitOffsetThickness;
                settings.slaveElementType = window.slaveElementType;
                settings.IsMepLinked = window.IsMepLinked; 

                // Level choices go straight into the singleton rather than into the returned
                // settings. Only non-null ones are written, so an unset level leaves the previous
                // global value in place.
                if (window.BottomLevelWall != null)
                {
                    GlobalSettingsPfV.Instance.LevelLowerWall = window.BottomLevelWall;
                }
                if (window.TopLevelWall != null)
                {
                    GlobalSettingsPfV.Instance.LevelUpperWall = window.TopLevelWall;
                }
                if (window.BottomLevelFloor != null)
                {
                    GlobalSettingsPfV.Instance.LevelLowerSlab = window.BottomLevelFloor;
                }
                if (window.TopLevelFloor != null)
                {
                    GlobalSettingsPfV.Instance.LevelUpperSlab = window.TopLevelFloor;
                }
                if (window.BottomLevelLabel != null)
                {
                    GlobalSettingsPfV.Instance.LevelLowerLabel = window.BottomLevelLabel;
                }
            }
            
            return settings;
        }
    }
}
