/*
 * Revit external commands for the PfV manager, each tagged with the pfvmanager module value and
 * run with manual transaction and regeneration modes. Most commands build a CutOuts object around
 * LogService, delegate one placement or calculation to it, and return the Result it reports; the
 * AEC cutout command calls a presenter instead. The settings command is the one that touches
 * shared state. It fills the static DataHolder, shows a settings window and, on confirmation,
 * serializes the configuration into project storage. Every command catches exceptions and logs
 * their message, but the commands differ in whether they reset the result to Failed and whether
 * they pass message along.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalriTix.Cad.Rme.AEC;
using JalriTix.Cad.Rme.CutOut.PfV;
using JalriTix.Cad.Rme.JT;
using Belmevex.Suite.RVT.Modules.PfvManager.Control;
using Belmevex.Suite.RVT.Modules.PfvManager.Model;
using Belmevex.Suite.RVT.Modules.PfvManager.UI;
using Belmevex.Suite.RVT.Modules.PfvManager.ViewModel;
using Belmevex.Suite.RVT.Services;
using Belmevex.Suite.RVT.Utils;
using LicenseManagement.ApiClient.Module;
using Serilog.Events;
using System;
using WinForms = System.Windows.Forms;

using System.Windows.Interop;
using Forms = System.Windows.Forms;
using System.Windows;

namespace Belmevex.Suite.RVT.Modules.PfvManager
{
    /// <summary>
    /// Has no members of its own; it only groups the nested command classes.
    /// </summary>
    internal class Commands
    {

        [ModuleAttribute(LicenseManagement.ApiClient.Module.Module.pfvmanager)]
        [Transaction(TransactionMode.Manual)]
        [Regeneration(RegenerationOption.Manual)]
        public class SetPfvCalc : CommandBase
        {
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {

                Result res = Result.Failed;
                try
                {
                    // Succeeded is set before the call, so any value written into res by
                    // CalculateWallPfVParams is kept.
                    res = Result.Succeeded;
                    SetPfVCalc_private(commandData, ref message, ref res);
                }
                catch (Exception e)
                {
                    res = Result.Failed;
                    LogService.Log($"{e.Message}", LogEventLevel.Error);
                }
                // An exception sets res to Failed.
                return res;
            }
            private void SetPfVCalc_private(ExternalCommandData commandData, ref string message, ref Result res)
            {
                // A new CutOuts is made on each run and carries the command's LogService. The
                // calculation reports back through both message and res.
                CutOuts cutOuts = new CutOuts(LogService);
                cutOuts.CalculateWallPfVParams(commandData, ref message, ref res);
            }

        }

        [ModuleAttribute(LicenseManagement.ApiClient.Module.Module.pfvmanager)]
        [Transaction(TransactionMode.Manual)]
        [Regeneration(RegenerationOption.Manual)]
        public class SetPfvSettings : CommandBase
        {
            /// <summary>
            /// Returns Succeeded whenever the helper finishes without throwing, including when the
            /// user cancels the settings window. On an exception res stays Failed and only the
            /// exception message is logged.
            /// </summary>
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {

                Result res = Result.Failed;
                try
                {
                    SetPfvSettings_private(commandData);
                    res = Result.Succeeded;
                }
                catch (Exception e)
                {
                    LogService.Log($"{e.Message}", LogEventLevel.Error);
                }
                return res;
            }

            private static void SetPfvSettings_private(ExternalCommandData commandData)
            {
                Document doc = commandData.Application.ActiveUIDocument.Document;
                // The families model goes into the static DataHolder before the window is
                // constructed, so it is already set while the dialog is open.
                FamiliesViewModel fm = HelperMethods.FillFamiliesModel(doc);
                DataHolder.FamiliesHolder = fm;
                AllConfigsCollection configsCollection = HelperMethods.ReadxStorageAndFillDataHolders(doc);
                SettingsWindow win = new SettingsWindow(commandData.Application.ActiveUIDocument);

                // A null configs collection skips InitializeSettings, so the window opens without
                // the stored configs and level values.
                if (configsCollection != null)
                {
                    // The five level values come from the GlobalSettingsPfV singleton, not from
                    // the stored configs.
                    win.InitializeSettings(
                    configsCollection,
                    GlobalSettingsPfV.Instance.LevelLowerWall,
                    GlobalSettingsPfV.Instance.LevelUpperWall,
                    GlobalSettingsPfV.Instance.LevelLowerSlab,
                    GlobalSettingsPfV.Instance.LevelUpperSlab,
                    GlobalSettingsPfV.Instance.LevelLowerLabel
                    );
                }

                var dialogResult = win.ShowDialog();
                // Nothing is written on cancel or close; only a true dialog result leads to
                // saving.
                if (dialogResult.HasValue && dialogResult.Value)
                {
                    GeneralSettings generalSettings = HelperMethods.GetGeneralSettingsFromWindow(win);
                    // The window's general settings replace those in the shared AllConfigsHolder.
                    // That same object is then updated for the document and serialized.
                    DataHolder.AllConfigsHolder.generalSettings = generalSettings;
                    HelperMethods.FillGlobalSettingsPfVForConfigs(DataHolder.AllConfigsHolder, doc);
                    var serializedString = SerializationUtils.WriteObjToString(DataHolder.AllConfigsHolder);
                    // A null or empty serialization result skips the write, so nothing is stored
                    // in that case.
                    if (!string.IsNullOrEmpty(serializedString))
                    {
                        // The storage object is created for the PfVManager settings type and
                        // written against the current document.
                        MyProjectSettingStorage storageSettings = new MyProjectSettingStorage(SettingsType.PfVManager);
                        storageSettings.WriteSettings(doc, serializedString);
                    }
                }
            }
        }

        [ModuleAttribute(LicenseManagement.ApiClient.Module.Module.pfvmanager)]
        [Transaction(TransactionMode.Manual)]
        [Regeneration(RegenerationOption.Manual)]
        public class PlacePfVSlaveWallCmd : CommandBase
        {
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {

                Result res = Result.Failed;
                try
                {
                    // Succeeded is set before the call; the result from CreateSlavePfVWall is
                    // what gets reported.
                    res = Result.Succeeded;
                    CreateManualPfVSlaveWall_private(commandData, ref message, ref res);
                }
                catch (Exception e)
                {
                    res = Result.Failed;
                    LogService.Log($"{e.Message}", LogEventLevel.Error);
                }
                return res;
            }
            private void CreateManualPfVSlaveWall_private(ExternalCommandData commandData, ref string message, ref Result res)
            {
                CutOuts cutOuts = new CutOuts(LogService);
                // The value returned by CreateSlavePfVWall replaces whatever the method wrote
                // through the ref res parameter.
                res = cutOuts.CreateSlavePfVWall(commandData, ref message, ref res);
            }

        }

        [ModuleAttribute(LicenseManagement.ApiClient.Module.Module.pfvmanager)]
        [Transaction(TransactionMode.Manual)]
        [Regeneration(RegenerationOption.Manual)]
        public class PlacePfVSlitFloorCmd : CommandBase
        {
            /// <summary>
            /// res stays Failed unless CreateSlitPfVFloor returns. The helper accepts message but
            /// never passes it on, so this command returns no error text, and the catch does not
            /// change res.
            /// </summary>
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {

                Result res = Result.Failed;
                try
                {
                    CreateManualPfVSlitFloor_private(commandData, ref message, ref res);
                }
                catch (Exception e)
                {
                    LogService.Log($"{e.Message}", LogEventLevel.Error);
                }
                return res;
            }
            private void CreateManualPfVSlitFloor_private(ExternalCommandData commandData, ref string message, ref Result res)
            {
                CutOuts cutOuts = new CutOuts(LogService);
                res = cutOuts.CreateSlitPfVFloor(commandData);
            }

        }

        [ModuleAttribute(LicenseManagement.ApiClient.Module.Module.pfvmanager)]
        [Transaction(TransactionMode.Manual)]
        [Regeneration(RegenerationOption.Manual)]
        public class PlacePfVSlitWallCmd : CommandBase
        {
            /// <summary>
            /// The catch leaves res as it is. If CreateSlitPfVWall writes through ref res and then
            /// throws, that written value is returned instead of Failed.
            /// </summary>
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {

                Result res = Result.Failed;
                try
                {
                    CreateManualPfVSlitWall_private(commandData, ref message, ref res);
                }
                catch (Exception e)
                {
                    LogService.Log($"{e.Message}", LogEventLevel.Error);
                }
                return res;
            }
            private void CreateManualPfVSlitWall_private(ExternalCommandData commandData, ref string message, ref Result res)
            {
                CutOuts cutOuts = new CutOuts(LogService);
                res = cutOuts.CreateSlitPfVWall(commandData, ref message, ref res);
            }

        }

        [ModuleAttribute(LicenseManagement.ApiClient.Module.Module.pfvmanager)]
        [Transaction(TransactionMode.Manual)]
        [Regeneration(RegenerationOption.Manual)]
        public class PlacePfVSlaveFloorCmd : CommandBase
        {
            /// <summary>
            /// The CutOuts result is returned directly, and any exception leaves the initial Failed
            /// in place.
            /// </summary>
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                Result res = Result.Failed;
                try
                {
                    CutOuts cutOuts = new CutOuts(LogService);
                    res = cutOuts.CreateSlavePfVFloor(commandData);
                }
                catch (Exception e)
                {
                    LogService.Log($"{e.Message}", LogEventLevel.Error);
                }
                return res;
            }

        }

        [ModuleAttribute(LicenseManagement.ApiClient.Module.Module.pfvmanager)]
        [Transaction(TransactionMode.Manual)]
        [Regeneration(RegenerationOption.Manual)]
        public class PlacePfVMasterWallCmd : CommandBase
        {
            /// <summary>
            /// message is not used. If the helper throws, its assignment to res never happens, so
            /// res stays Failed.
            /// </summary>
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                Result res = Result.Failed;
                try
                {
                    res = CreateManualPfVMasterWall_private(commandData, res);

                }
                catch (Exception e)
                {
                    LogService.Log($"{e.Message}", LogEventLevel.Error);
                }
                return res;
            }

            /// <summary>
            /// The incoming res is overwritten before it is read, so the result comes only from
            /// CreateMasterPfVWall.
            /// </summary>
            private Result CreateManualPfVMasterWall_private(ExternalCommandData commandData, Result res)
            {
                CutOuts cutOuts = new CutOuts(LogService);
                res = cutOuts.CreateMasterPfVWall(commandData);

                return res;
            }
        }
        [ModuleAttribute(LicenseManagement.ApiClient.Module.Module.pfvmanager)]
        [Transaction(TransactionMode.Manual)]
        [Regeneration(RegenerationOption.Manual)]
        public class PlacePfVMasterFloorCmd : CommandBase
        {
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                Result res = Result.Failed;
                try
                {
                    res = CreateManualPfVMasterFloor_private(commandData, res);

                }
                catch (Exception e)
                {
                    LogService.Log($"{e.Message}", LogEventLevel.Error);
                }
                return res;
            }

            /// <summary>
            /// Same shape as the master wall helper, delegating to CreateMasterPfVFloor.
            /// </summary>
            private Result CreateManualPfVMasterFloor_private(ExternalCommandData commandData, Result res)
            {
                CutOuts cutOuts = new CutOuts(LogService);
                res = cutOuts.CreateMasterPfVFloor(commandData);

                return res;
            }
        }
        [ModuleAttribute(LicenseManagement.ApiClient.Module.Module.pfvmanager)]
        [Transaction(TransactionMode.Manual)]
        [Regeneration(RegenerationOption.Manual)]
        public class PlaceAECCutoutCmd : CommandBase
        {
            /// <summary>
            /// The helper's return value is overwritten with Succeeded, so this command reports
            /// success whenever the presenter call returns and reports Failed only when it throws.
            /// </summary>
            protected override Result ExecuteImplementation(ExternalCommandData commandData,
                ref string message, ElementSet elements)
            {
                Result res = Result.Failed;
                try
                {
                    res = CreateManualAECCutout_private(commandData);
                    res = Result.Succeeded;
                }
                catch (Exception e)
                {
                    LogService.Log($"{e.Message}", LogEventLevel.Error);
                }
                return res;
            }

            private Result CreateManualAECCutout_private(ExternalCommandData commandData)
            {
                // Calls the presenter directly instead of a CutOuts instance. Any value it returns
                // is not used, so this helper can only return Succeeded.
                JalriTix.Cad.Rme.CutOut.PfV.RevitAddinGlobalPfV.Presenter.CreateAECCutout(commandData, LogService);

                return Result.Succeeded;
            }
        }

        [ModuleAttribute(LicenseManagement.ApiClient.Module.Module.pfvmanager)]
        [Transaction(TransactionMode.Manual)]
        [Regeneration(RegenerationOption.Manual)]
        public class PlacePfVSlaveWallAutomaticCmd : CommandBase
        {
            /// <summary>
            /// res starts as Failed and is passed by ref, unlike the manual slave wall command,
            /// which presets Succeeded. The final value is what CreateSlavePfVWallAutomatic
            /// returns, or Failed if it throws before writing res.
            /// </summary>
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {

                Result res = Result.Failed;
                try
                {
                    CreateManualPlacePfVSlaveWallAutomatic_private(commandData, ref message, ref res);
                }
                catch (Exception e)
                {
                    LogService.Log($"{e.Message}", LogEventLevel.Error);
                }
                return res;
            }
            private void CreateManualPlacePfVSlaveWallAutomatic_private(ExternalCommandData commandData, ref string message, ref Result res)
            {
                CutOuts cutOuts = new CutOuts(LogService);
                res = cutOuts.CreateSlavePfVWallAutomatic(commandData, ref message, ref res);
            }

        }


    }
}
