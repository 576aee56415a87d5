/*
 * Three Revit external commands of the prefab suite. One opens the VOB settings dialog. The other
 * two collect every matching element in the active document and pass their ids to one of the
 * static updaters in VOBUpdaterHandler, inside a single manual transaction. When that updater was
 * never created, the command does nothing and returns Failed, with no message to the user.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalriTix.Cad.Rme.UI;
using JalriTix.Localizator;
using Belmevex.Suite.RVT.Services;
using Belmevex.Suite.RVT.Utils;
using LicenseManagement.ApiClient.Module;
using Serilog.Events;

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Wf = System.Windows.Forms;


namespace Belmevex.Suite.RVT.Modules.Prefab.VOB
{
    /// <summary>
    /// Serves only as a container for the nested command classes.
    /// </summary>
    class Commands
    {
        /// <summary>
        /// Manual transaction mode means Revit opens no transaction for these commands; the ones
        /// that change the model start their own.
        /// </summary>
        [Module(LicenseManagement.ApiClient.Module.Module.prefabsuite)]
        [Transaction(TransactionMode.Manual)]
		public class VOBSettingsCommand : CommandBase
		{
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                VOBSettings_private();
                return Result.Succeeded;
            }
            /// <summary>
            /// The dialog's result is ignored, so the command reports success however the dialog is
            /// closed.
            /// </summary>
            private static void VOBSettings_private()
            {
                VOBSettingsDLG dlg = new VOBSettingsDLG();
                dlg.ShowDialog();
            }
        }

        [Module(LicenseManagement.ApiClient.Module.Module.prefabsuite)]
        [Transaction(TransactionMode.Manual)]
        public class VOBLengthManual : CommandBase
        {
            protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                Result res = Result.Failed;

                // Failed is passed in and comes back unchanged when the length updater is missing.
                res = VOBLengthManual_private(commandData, res);

                return res;
            }

            private Result VOBLengthManual_private(ExternalCommandData commandData, Result res)
            {
                // The updater is null until StartLengthUpdater has created it, and it stays null
                // if its constructor threw.
                if (VOBUpdaterHandler.UpdaterLenght != null)
                {
                    Document doc = commandData.Application.ActiveUIDocument.Document;

                    List<ElementId> update = new List<ElementId>();

                    // Pipes and ducts go into one list so a single calculation call covers both.
                    List<Element> selectedPipes = Utils.Utils.getPipes(doc, true).ToList();
                    selectedPipes.AddRange(Utils.Utils.getDucts(doc));
                    foreach (Element pipe in selectedPipes)
                    {
                        update.Add(pipe.Id);
                    }

                    // The calculation runs inside this transaction, so its changes are committed
                    // together under this translated name.
                    using (Transaction t = new Transaction(doc, TranslationProvider.GetTranslation("Calculate VOB length manually for all elements")))
                    {
                        t.Start();

                        VOBUpdaterHandler.UpdaterLenght.ExecuteLengthCalc(doc, update);

                        // The message box is modal and appears before Commit, so the commit
                        // happens only after the user dismisses it.
                        MessageBox.Show(TranslationProvider.GetTranslation("Calculation for VOB length finished!"));
                        t.Commit();
                    }
                    // The count logged is the combined number of pipes and ducts.
                    LogService.Log($"VOB Lengths of {selectedPipes.Count} has been calculated!", LogEventLevel.Information);
                    res = Result.Succeeded;
                }
                return res;
            }
        }
        [Module(LicenseManagement.ApiClient.Module.Module.prefabsuite)]
        [Transaction(TransactionMode.Manual)]
        public class VOBAreaManual : CommandBase
		{
			protected override Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements)
			{
				Result res = Result.Failed;

				// Same guard as the length command: without a created area updater the command
				// returns Failed without doing anything.
				if (VOBUpdaterHandler.UpdaterDuct != null)
				{
					Document doc = commandData.Application.ActiveUIDocument.Document;

					List<ElementId> update = new List<ElementId>();

					// Duct fittings and ducts are collected together, matching the element kinds
					// this updater's triggers watch.
					List<Element> selectedDucts = Utils.Utils.getDuctFittings(doc).ToList();
					selectedDucts.AddRange(Utils.Utils.getDucts(doc));
					foreach (Element duct in selectedDucts)
					{
						update.Add(duct.Id);
					}

					using (Transaction t = new Transaction(doc, TranslationProvider.GetTranslation("Calculate VOB area for all duct elements")))
					{
						t.Start();

						VOBUpdaterHandler.UpdaterDuct.ExecuteAreaCalc(doc, update);

						MessageBox.Show(TranslationProvider.GetTranslation("Calculation for VOB area finished!"));
						t.Commit();
					}
					LogService.Log($"VOB Area of {selectedDucts.Count} has been calculated!", LogEventLevel.Information);
					res = Result.Succeeded;
				}
				return res;
			}
		}
	}
}
