/*
 * Creates the external events that let modeless UI code request work in Revit's API context: the
 * AIA panel's element-selection and apply-changes events, and the licence event.
 */
using Autodesk.Revit.UI;
using Belmevex.Suite.RVT.Services;
using Serilog.Events;
using System;

namespace Belmevex.Suite.RVT.Initial
{
    class ExternalEventInitializer : PluginBase
    {
        internal static void RegisterExternalEvents(UIControlledApplication application)
        {
            try
            {
                Modules.AIA.EditorPanelController.ExternalEventForElementSelection = ExternalEvent.Create(new Modules.AIA.Utils.ExternalEventElementSelections());
                Modules.AIA.EditorPanelController.ExternalEventForApply = ExternalEvent.Create(new Modules.AIA.Utils.ExternalEventApplyEditorChanges());

                // Created last, so if an earlier Create throws, this stays null and
                // ApplicationInitialized skips the licence fetch; the error is only logged.
                Events.DocumentEvents.ExternalLicenceEvent = ExternalEvent.Create(new Events.ExternalEventGetLicenses());
            }
            catch(Exception ex)
            {
                LogService.Log("External events could not be succesfully registered. Reason: " + ex.Message, LogEventLevel.Error);
            }
        }
    }
}
