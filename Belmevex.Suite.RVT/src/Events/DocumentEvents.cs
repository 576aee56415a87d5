/*
 * Reacts to Revit application and document events. When a document is created or opened, it adds
 * the suite's shared parameters in a transaction. It then matches the calculation updater's
 * enabled state to the config read from the document's extensible storage. On view activation it
 * publishes the active UI document, hands prefab jobs from the previously tracked document to the
 * new one, and clears the AIA project settings when the document path changes. On closing it
 * releases prefab jobs. The two static strings carry the previous document's path and title
 * between ViewActivated calls, so they are read before being overwritten.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using System;
using JalriTix.AIA.Editor.Lib.Interfaces.Storage;
using JalriTix.Localizator;
using Belmevex.Suite.RVT.Modules.AIA.DataHold;
using Belmevex.Suite.RVT.Storage.XStorage;
using System.Xml.Serialization;
using Autodesk.Revit.ApplicationServices;
using JalriTix.Cad.Rme.Params;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI;
using Belmevex.Suite.RVT.Modules.AIA.Utils;

namespace Belmevex.Suite.RVT.Events
{
    public static class DocumentEvents
    {
        /// <summary>
        /// Path of the document seen at the last view activation; null until then, and empty for a
        /// never-saved document because Revit reports an empty PathName for it.
        /// </summary>
        static string CurrentDoc { get; set; }

        static string CurrentDocTitle { get; set; }

        /// <summary>
        /// Set in ExternalEventInitializer; it stays null if that creation threw, in which case the
        /// ?. call in ApplicationInitialized does nothing.
        /// </summary>
        internal static ExternalEvent ExternalLicenceEvent { get; set; }

        public static void ControlledApplication_DocumentCreated(object sender, DocumentCreatedEventArgs e)
        {
            SetSharedParameters(e.Document);

            var json = Modules.Prefab.Calc.CommandHandler.ReadJSONFromExtensibleStorage(e.Document, Modules.Prefab.Calc.CommandHandler.configKey);
            JalriTix.Calc.UI.DataStructure.StaticDataStructureVM.ParameterCalculationConfigs = json;
            // The updater follows the stored config only when one was read: enabled when auto
            // calculation is on, disabled when it is off. A null config leaves the registry as it
            // was, and the IsUpdaterEnabled checks skip calls when the state already matches.
            if (json != null && json.IsAutoCalculationOn && !UpdaterRegistry.IsUpdaterEnabled(Modules.Prefab.Calc.Updater.CalcUpdaterHandler.CalcUpdater.GetUpdaterId()))
            {
                UpdaterRegistry.EnableUpdater(Modules.Prefab.Calc.Updater.CalcUpdaterHandler.CalcUpdater.GetUpdaterId());
            }
            else if (json != null && !json.IsAutoCalculationOn && UpdaterRegistry.IsUpdaterEnabled(Modules.Prefab.Calc.Updater.CalcUpdaterHandler.CalcUpdater.GetUpdaterId()))
            {
                UpdaterRegistry.DisableUpdater(Modules.Prefab.Calc.Updater.CalcUpdaterHandler.CalcUpdater.GetUpdaterId());
            }
        }

        internal static void Application_ViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
        {
            var app = sender as UIApplication;
            Modules.AIA.Utils.SelectionChangedHandler.CurrentDoc = app.ActiveUIDocument;
            Modules.AIA.DataHold.DataHolder.uiApplication = app;
            if (!e.Document.IsFamilyDocument)
            {
                // Runs before CurrentDoc and CurrentDocTitle are updated below, so it gets the
                // previously active document's path and title along with the new document. Family
                // documents skip the prefab handoff but still update the tracked path.
                Modules.Prefab.DataHold.DataHolder.SavePreviousPrefabJobs(CurrentDoc, CurrentDocTitle, e.Document);
                Modules.Prefab.DataHold.DataHolder.GetPrefabJobsForCurrentProject(e.Document);

            }


            // Example: switching to a saved project with a different PathName resets the AIA
            // settings, while reactivating a view of the same saved project does not. An unsaved
            // document has an empty PathName, so the reset repeats on every activation.
            if (string.IsNullOrEmpty(CurrentDoc) || CurrentDoc != e.Document.PathName)
            {
                CurrentDoc = e.Document.PathName;
                CurrentDocTitle = e.Document.Title;


                Modules.AIA.DataHold.DataHolder.DocHasChanged = true;
                Modules.AIA.CommandHandler.PresenterInstance.ProjectSettings.Value.AIAClassifyProperty = "";
                Modules.AIA.CommandHandler.PresenterInstance.ProjectSettings.Value.AIAFile = "";
                Modules.AIA.CommandHandler.PresenterInstance.ProjectSettings.Value.AIASharedParamFile = "";
                Modules.AIA.CommandHandler.PresenterInstance.ProjectSettings.Value.IsIdentifiedById = false;


            }
        }

        public static void ControlledApplication_DocumentOpened(object sender, DocumentOpenedEventArgs e)
        {

            SetSharedParameters(e.Document);
            var json = Modules.Prefab.Calc.CommandHandler.ReadJSONFromExtensibleStorage(e.Document, Modules.Prefab.Calc.CommandHandler.configKey);
            JalriTix.Calc.UI.DataStructure.StaticDataStructureVM.ParameterCalculationConfigs = json;


            // Only the open path clears this flag; the created path leaves it untouched.
            Modules.PfvManager.Control.HelperMethods.AreFamiliesLoaded = false;
            if (json != null && json.IsAutoCalculationOn && !UpdaterRegistry.IsUpdaterEnabled(Modules.Prefab.Calc.Updater.CalcUpdaterHandler.CalcUpdater.GetUpdaterId()))
            {
                UpdaterRegistry.EnableUpdater(Modules.Prefab.Calc.Updater.CalcUpdaterHandler.CalcUpdater.GetUpdaterId());
            }
            else if (json != null && !json.IsAutoCalculationOn && UpdaterRegistry.IsUpdaterEnabled(Modules.Prefab.Calc.Updater.CalcUpdaterHandler.CalcUpdater.GetUpdaterId()))
            {
                UpdaterRegistry.DisableUpdater(Modules.Prefab.Calc.Updater.CalcUpdaterHandler.CalcUpdater.GetUpdaterId());
            }
        }

        public static void ControlledApplication_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            // Matches ViewActivated, where prefab jobs are handled only for project documents.
            if (!e.Document.IsFamilyDocument)
            {
                Modules.Prefab.DataHold.DataHolder.ReleasePrefabJobsFromClosingDoc(e.Document);
            }
        }

        public static void ControlledApplication_ApplicationInitialized(object sender, Autodesk.Revit.DB.Events.ApplicationInitializedEventArgs e)
        {
            Utils.RibbonUtils.CreateDummyButton();
            // Fetches the licences once Revit is up; the Help panel fills its licence labels and shows beta buttons when
            // they arrive.
            ExternalLicenceEvent?.Raise();
        }

        static void SetSharedParameters(Document doc)
        {
            // A transaction is required because parameter creation modifies the document. On any
            // exception it is rolled back and the message shown, and the caller still goes on to
            // read the calculation config.
            using (Transaction trans = new Transaction(doc, TranslationProvider.GetTranslation("Add Shared Parameters to project")))
            {
                try
                {
                    trans.Start();
                    SharedParams.CreateJalriTixMEPVOBParameters(doc);
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    trans.RollBack();
                    TaskDialog.Show(TranslationProvider.GetTranslation("Error"), ex.Message);
                }
            }
        }
    }
}
