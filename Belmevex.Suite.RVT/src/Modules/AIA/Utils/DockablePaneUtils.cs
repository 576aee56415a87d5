/*
 * Hosts and drives the AIA editor's dockable pane and its modeless actions. DockablePaneUtils
 * registers the pane under a fixed id, with the assembly's file version in its title, and shows it
 * on request. The two external event handlers run EditorPanelController's show and apply actions
 * in Revit's API context once their events are raised. SelectionChangedHandler tracks the active
 * UI document; on a Title change it stores the current selection in EditorPanelController and
 * raises the selection event.
 */
using System;
using System.Reflection;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LicenseManagement.ApiClient.Module;

namespace Belmevex.Suite.RVT.Modules.AIA.Utils
{
    internal class DockablePaneUtils
    {
        public static DockablePaneId paneId = new DockablePaneId(new Guid("BEB3FCEC-1F3E-4BEC-8FB0-D3A5134810C4"));
        public Document CurrentDocument { get; set; }
        public UIApplication UIApplication { get; set; }

        public static void RegisterDockableWindow(UIControlledApplication uIApplication, string AssemblyPath)
        {
            try
            {
                var fileversion = System.Diagnostics.FileVersionInfo.GetVersionInfo(AssemblyPath);
                uIApplication.RegisterDockablePane(paneId, "AIA Editor - " + fileversion.FileVersion, EditorPanelController.DockablePanel);
            }
            catch
            {
                // After an exception the dialog appears only when PaneIsRegistered reports the id;
                // otherwise the failure passes silently.
                if (DockablePane.PaneIsRegistered(paneId))
                {
                    TaskDialog.Show("Dockable Panel Register", "Dockable Pane for AIA Editor could not be registered!");
                }
            }
        }

        public static void ShowDockableWindow(ExternalCommandData commandData)
        {
            // When PaneExists is false, only a dialog is shown and no pane is fetched.
            if (DockablePane.PaneExists(paneId))
            {
                var paneObj = commandData.Application.GetDockablePane(paneId);
                paneObj.Show();
            }
            else
                TaskDialog.Show("Dockable Panel Register", "Dockable Pane for AIA Editor could not be shown!");
        }
    }

    public class ExternalEventElementSelections : IExternalEventHandler
    {
        public void Execute(UIApplication uiApp)
        {
            EditorPanelController.ShowAIAControl();
        }

        public string GetName()
        {
            return "External Get Property Values Event";
        }
    }

    public class ExternalEventApplyEditorChanges : IExternalEventHandler
    {
        public void Execute(UIApplication uiApp)
        {
            // Uses the UIApplication Revit passes in, so the document active at execution time is
            // the one changed.
            EditorPanelController.ApplyChanges(uiApp.ActiveUIDocument);
        }

        public string GetName()
        {
            return "External Apply Editor Changes Event";
        }
    }

    [Module(LicenseManagement.ApiClient.Module.Module.aiaeditor)]
    internal class SelectionChangedHandler
    {
        internal static UIDocument CurrentDoc { get; set; }

        void ElementSelectionChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a Title change triggers the refresh; CurrentDoc must already be set by a
            // view-activation handler before Selection is read.
            if (e.PropertyName == "Title")
            {
                EditorPanelController.elementIdCollection = CurrentDoc.Selection.GetElementIds();
                TriggerExternalGetPropertyValuesEvent(CurrentDoc.Application);
            }
        }

        internal static void Application_ViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
        {
            CurrentDoc = (sender as UIApplication).ActiveUIDocument;
        }

        public void TriggerExternalGetPropertyValuesEvent(UIApplication uiapp)
        {
            // Raise only queues the request; the handler runs when Revit next processes external
            // events.
            EditorPanelController.ExternalEventForElementSelection.Raise();
        }
    }

}
