/*
 * Revit external commands for the prefabrication suite, each a nested class whose
 * ExecuteImplementation override is reached through CommandBase. The export and cutter commands
 * share one flow: a prefab job is picked through PrefabricationHandler, its pipes are read from
 * the active document by Utils.getPipes, and the list is handed to the exporter or to
 * CuttingHandler. The job configuration command repeats loading and editing jobs. The hanger
 * commands read and write hanger family settings kept in the document's extensible storage, and
 * the IFC command passes the document to IfcHandler. Most commands catch exceptions, show a dialog
 * and still report Succeeded.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LicenseManagement.ApiClient.Module;
using JalriTix.Cad.Rme.Hangers;
using Serilog.Events;
using System;
using System.Collections.Generic;
using JalriTix.Cad.Rme.Utils;
using Belmevex.Suite.RVT.Utils;
using Autodesk.Revit.DB.Plumbing;
using belmevex.Cutter.Model.ChartGeneration.Excel;
using belmevex.Cutter.UI;
using System.Windows.Forms;
using belmevex.Cutter.Lib;
using System.Windows;
using belmevex.Cutter.Model;
using ModulesCommands = Belmevex.Suite.RVT.Modules.Prefab.Prefabrication.Commands;
using System.Linq;
using JalriTix.Cad.Rme.MEP.Vob.Prefabrication;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Belmevex.Suite.RVT.Modules.Prefab.DataHold;
using Belmevex.Suite.RVT.Modules.Prefab.UI.View;
using Belmevex.Suite.RVT.Services;
using JalriTix.Cad.Rme.JT;
using Belmevex.Suite.RVT.Modules.PfvManager.Control;
namespace Belmevex.Suite.RVT.Modules.Prefab.Prefabrication
{
    /// <summary>
    /// Holds no state; it only groups the command classes nested inside it.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Manual transaction mode means Revit opens no transaction for the command, so any model
        /// change has to be wrapped in a transaction by the called handlers.
        /// </summary>
        [Module(LicenseManagement.ApiClient.Module.Module.prefabsuite)]
        [Transaction(TransactionMode.Manual)]
        public class PrefabricationExporterCmd : CommandBase
        {
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                try
                {
                    // Only Cancelled stops here; any other result goes on, and the chosen job is
                    // then read from PrefabricationJobs.Instance.
                    if (PrefabricationHandler.SelectPrefabJobForExport(false, true) == Result.Cancelled)
                        return Result.Cancelled;

                    // The pipes are read after the job selection; the dialog below names
                    // PrefabricationJobs.Instance.SelectedPrefabJob as the job these pipes belong
                    // to.
                    IList<Element> pipes = Utils.Utils.getPipes(commandData.Application.ActiveUIDocument.Document, false);
                    // An empty list only raises a notice; logging and the export call still run
                    // with zero pipes.
                    if (pipes.Count == 0)
                    {
                        TaskDialog.Show("Elements not found", "There was no associated elements for selected PrefabJob (" + PrefabricationJobs.Instance.SelectedPrefabJob + ") found.");
                    }
                    LogService.Log($"Prefabrication export for {pipes.Count} pipes has been initialized!", LogEventLevel.Information);
                    
                    // The command's own LogService is passed on, so the exporter writes to the
                    // same log.
                    PrefabricationHandler.ExportPrefabInfo(commandData, pipes, this.LogService);
                    // Resets the shared selection once the export returns; an exception thrown
                    // earlier skips this reset and leaves the job selected.
                    PrefabricationJobs.Instance.SelectedPrefabJob = String.Empty;
                }
                catch (Exception)
                {
                    // Any exception, including one from the job picker, ends in this dialog
                    // without being logged, and the command still returns Succeeded.
                    TaskDialog.Show("Export issue", "Issue occured in prefabrication exporter.");
                }
                return Result.Succeeded;
            }
        }

        [Module(LicenseManagement.ApiClient.Module.Module.prefabsuite)]
        [Transaction(TransactionMode.Manual)]
        public class ImportIfcPipesCmd : CommandBase
        {
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                var doc = commandData.Application.ActiveUIDocument.Document;
                try
                {
                    // IfcHandler does all the work on the document and gets the command's logger;
                    // this command only turns exceptions into a Failed result.
                    IfcHandler.CreatePipes(doc,LogService);
                    return Result.Succeeded;
                }
                catch (Exception e)
                {
                    // The exception text goes back to the caller through message, while the other
                    // commands here only show a dialog.
                    message = e.Message;
                    return Result.Failed;
                }
            }
        }

        [Module(LicenseManagement.ApiClient.Module.Module.prefabsuite)]
        [Transaction(TransactionMode.Manual)]
        public class PrefabJobsConfigurationCmd : CommandBase
        {
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                try
                {
                    Result res = Result.Cancelled;
                    // Each pass reloads the project's prefab jobs from the document before the
                    // create or select step is shown again. The loop ends on the first result
                    // other than Succeeded.
                    do
                    {
                        Prefab.DataHold.DataHolder.GetPrefabJobsForCurrentProject(commandData.Application.ActiveUIDocument.Document);
                        res = PrefabricationHandler.CreateOrSelectPrefabJobs(true, true, commandData.Application.ActiveUIDocument);
                    }
                    while (res == Result.Succeeded);
                    // Counts the jobs held in the shared PrefabricationJobs singleton after the
                    // last pass.
                    LogService.Log($"PrefabJobs for {PrefabricationJobs.Instance.PrefabJobs.Count} jobs has been initialized!", LogEventLevel.Information);
                }
                catch (Exception)
                {
                    TaskDialog.Show("PrefabJobs configuration issue", "Issue occured in PrefabJob configurations.");
                }
                return Result.Succeeded;
            }
        }

        [Module(LicenseManagement.ApiClient.Module.Module.prefabsuite)]
        [Transaction(TransactionMode.Manual)]
        public class PrefabCutterCmd : CommandBase
        {
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                try
                {
                    // Job selection and pipe gathering work exactly as in the exporter above.
                    if (PrefabricationHandler.SelectPrefabJobForExport(false, true) == Result.Cancelled)
                        return Result.Cancelled;

                    IList<Element> pipes = Utils.Utils.getPipes(commandData.Application.ActiveUIDocument.Document, false);
                    // As in the exporter, an empty list does not stop the command, and
                    // CuttingHandler is still called with it.
                    if (pipes.Count == 0)
                    {
                        TaskDialog.Show("Elements not found", "There was no associated elemets for selected Prefabjob(" + PrefabricationJobs.Instance.SelectedPrefabJob + ") found");
                    }

                    CuttingHandler.cuttingMethod(commandData, pipes);
                }
                catch (Exception)
                {
                    // Any exception from selection, gathering or cutting ends here, and the
                    // command still returns Succeeded.
                    TaskDialog.Show("PrefabCutter", "Issue occured in PrefabJob configuration");
                }
                return Result.Succeeded;
            }
        }

        [Module(LicenseManagement.ApiClient.Module.Module.prefabsuite)]
        [Transaction(TransactionMode.Manual)]
        public class HangersCmd : CommandBase
        {
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                // Starts as Failed, which Execute_Private keeps if an exception is thrown before
                // placement completes.
                Result res = Result.Failed;
                res = Execute_Private(commandData, elements, res);
                return res;
            }

            /// <summary>
            /// The incoming res is what comes back when the try block throws before assigning it.
            /// Cancelled is returned when no dummy box is selected, and Succeeded after placements
            /// finish.
            /// </summary>
            private Result Execute_Private(ExternalCommandData commandData, ElementSet elements, Result res)
            {
                try
                {
                    //Get hanger configs if settings is not proceeded (into GlobalSettingsHangers)
                    if (!GlobalSettingsHangers.Instance.Proceed())
                        HangerConfigsHandler.GetConfigsFromXStorage(commandData.Application.ActiveUIDocument.Document);

                    // The handler works on the active UIDocument; its box selection has to succeed
                    // before StartPlacements is called.
                    HangersHandler hHandler = new HangersHandler(commandData.Application.ActiveUIDocument);
                    // A false result, meaning no dummy box was selected, ends the command as
                    // Cancelled without placing anything.
                    if(!hHandler.SelectDummyBoxes()) 
                    { 
                        TaskDialog.Show("Hangers", "You didn't select any dummy box. The process will be terminated.");
                        res = Result.Cancelled;
                        return res;
                    }
                    hHandler.StartPlacements();
                    res = Result.Succeeded;
                }
                catch(Exception ex)
                {
                    TaskDialog.Show("Hangers", "Issue occured during hanger placement");
                    // The log gets the exception message that the dialog leaves out; res stays
                    // Failed.
                    LogService.Log(ex.Message, LogEventLevel.Error);
                }
                return res;
            }
        }

        [Module(LicenseManagement.ApiClient.Module.Module.prefabsuite)]
        [Transaction(TransactionMode.Manual)]
        public class HangersFamilyConfiguratorCmd : CommandBase
        {
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                try
                {
                    Document doc = commandData.Application.ActiveUIDocument.Document;
                    // Family data is put into the static holder before the window is created, so
                    // it is already in place when the window opens.
                    HangerConfigurationsHolder.FamiliesHolder = HelperMethods.FillFamiliesModel(doc);
                    //Get configs from extensible storage
                    var hsByStorage = HangerConfigsHandler.GetConfigsFromXStorage(doc);
                    HangersFamilyConfigWindow hfcw = new HangersFamilyConfigWindow();
                    // A null result from storage leaves the window with its default settings.
                    if(hsByStorage != null)
                        hfcw.InitializeSettings(hsByStorage);

                    //show window, if set param as true, we will serialize HangersFamilyConfigs object into json string
                    //and save into extensible storage
                    bool? result = hfcw.ShowDialog();
                    // ShowDialog returns a nullable bool; only an explicit true saves, while false
                    // or null discards the edits.
                    if(result.HasValue && result.Value)
                    {
                        //means, if HangersFamilyConfigs object was created, then serialize to json object
                        string retValue = SerializationUtils.WriteObjToString(HangerConfigurationsHolder.HangersFamilyConfigs);
                        // A null or empty serialization result skips both the storage write and
                        // the global settings refresh.
                        if (!string.IsNullOrEmpty(retValue))
                        {
                            // The JSON is stored under the Hangers setting type, and the same
                            // object then fills the in-memory global settings.
                            MyProjectSettingStorage settingStorage = new MyProjectSettingStorage(SettingsType.Hangers);
                            settingStorage.WriteSettings(doc, retValue);
                            //Saved setting will be filled into GlobalSettingsHangers.Instance object
                            HangerConfigsHandler.FillHangerGlobalSettings(HangerConfigurationsHolder.HangersFamilyConfigs);
                        }
                    }
                }
                catch (Exception)
                {
                    // Failures while loading, in the window or while saving all end here, and the
                    // command still returns Succeeded.
                    TaskDialog.Show("Hangers", "Issue occured in hangers family configurations");
                }
                
                return Result.Succeeded;
            }
        }
    }
}
