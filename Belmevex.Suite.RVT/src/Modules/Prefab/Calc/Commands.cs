/*
 * Defines the calculator's two Revit external commands, each in manual transaction mode and
 * returning Failed with the exception message if its handler throws. FormulaConfigurationCmd hands
 * off to CommandHandler.SetConfiguration. UpdateCmd turns the updater off, runs
 * CommandHandler.ApplyCalculations, and then turns the updater back on when auto calculation is
 * configured, so the updater does not react to the command's own writes.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using LicenseManagement.ApiClient.Module;
using JalriTix.Calc.UI.DataStructure;
using Belmevex.Suite.RVT.Modules.Prefab.Calc.Updater;
namespace Belmevex.Suite.RVT.Modules.Prefab.Calc
{
    public class Commands
    {
        /// <summary>
        /// Sets up calc configuration. Requires calc configuration extension license.
        /// </summary>
        [Module(Module.prefabsuite)]
        [Transaction(TransactionMode.Manual)]
        public class FormulaConfigurationCmd : CommandBase
        {
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                Document doc = commandData.Application.ActiveUIDocument.Document;
                try
                {
                    CommandHandler.SetConfiguration(commandData, LogService);

                    return Result.Succeeded;
                }
                catch (Exception ex)
                {
                    message = ex.Message;
                    return Result.Failed;
                }
            }
        }
        /// <summary>
        /// Applies the calc in the calc configuration.
        /// </summary>
        [Module(Module.prefabsuite)]
        [Transaction(TransactionMode.Manual)]
        public class UpdateCmd : CommandBase
        {
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                Document doc = commandData.Application.ActiveUIDocument.Document;
                try
                {
                    // Built only for its UpdaterId; the constructor also resets
                    // CommandHandler.addedIds to an empty list.
                    CalcUpdater _updater = new CalcUpdater(commandData.Application.ActiveAddInId);
                    if (UpdaterRegistry.IsUpdaterEnabled(_updater.GetUpdaterId()))
                    {
                        UpdaterRegistry.DisableUpdater(_updater.GetUpdaterId());
                    }

                    CommandHandler.ApplyCalculations(commandData, LogService);

                    ParameterCalculationConfigs calculationConfigList = StaticDataStructureVM.ParameterCalculationConfigs;

                    // doc.IsModifiable is false when no transaction is open, which holds once
                    // ApplyCalculations has committed its own. The updater is then enabled whether
                    // or not it was on before the command ran.
                    if (calculationConfigList != null && calculationConfigList.IsAutoCalculationOn && !doc.IsModifiable)
                    {
                        UpdaterRegistry.EnableUpdater(_updater.GetUpdaterId());
                    }


                    return Result.Succeeded;
                }
                catch (Exception ex)
                {
                    message = ex.Message;
                    return Result.Failed;
                }
            }
        }
    }
}
