/*
 * Registers the calculator's updater at application startup and unregisters it at shutdown,
 * keeping the instance in a static property that StopCalcUpdater depends on. The updater is
 * registered as optional and triggered by additions and any change to non-type elements. It is
 * then disabled, so it stays off until a command enables it.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using JalriTix.Localizator;
using Autodesk.Revit.DB.Architecture;
using Belmevex.Suite.RVT.Services;
using Belmevex.Suite.RVT.Properties;

namespace Belmevex.Suite.RVT.Modules.Prefab.Calc.Updater
{
    class CalcUpdaterHandler : PluginBase
    {
        public static CalcUpdater CalcUpdater { get; set; }

        private static void AddCalcTriggers()
        {
            // Passing true inverts the filter, so only element instances, not element types,
            // trigger the updater.
            ElementFilter filter = new ElementIsElementTypeFilter(true);
            UpdaterRegistry.AddTrigger(CalcUpdater.GetUpdaterId(), filter, Element.GetChangeTypeElementAddition());
            UpdaterRegistry.AddTrigger(CalcUpdater.GetUpdaterId(), filter, Element.GetChangeTypeAny());
        }

        public static Result StartCalcUpdater(UIControlledApplication application)
        {
            try
            {
                CalcUpdater = new CalcUpdater(application.ActiveAddInId);

                UpdaterRegistry.RegisterUpdater(CalcUpdater, true);
                AddCalcTriggers();
                // Disabled right after registration; SetConfiguration or UpdateCmd enable it when
                // auto calculation is on.
                UpdaterRegistry.DisableUpdater(CalcUpdater.GetUpdaterId());
                return Result.Succeeded;
            }
            catch (System.Exception ex)
            {
                LogService.Log("Calc Updater could not be registered. Reason: " + ex.Message, Serilog.Events.LogEventLevel.Error);
                TaskDialog.Show(TranslationProvider.GetTranslation("Error"), TranslationProvider.GetTranslation("The Updater could not be succesfully registered!"));
                return Result.Failed;
            }
        }

        public static Result StopCalcUpdater(UIControlledApplication application)
        {
            try
            {
                UpdaterRegistry.UnregisterUpdater(CalcUpdater.GetUpdaterId());
            }
            catch (System.Exception ex)
            {
                LogService.Log("Calc Updater could not be stopped. Reason: " + ex.Message, Serilog.Events.LogEventLevel.Error);
                TaskDialog.Show(TranslationProvider.GetTranslation("Error"), TranslationProvider.GetTranslation("The updater could not be stopped!"));
            }

            // Returns Succeeded even when unregistering failed; the failure is only logged and
            // shown.
            return Result.Succeeded;
        }
    }
}
