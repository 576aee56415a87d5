/*
 * Starts and stops the suite's dynamic model updaters: the duct and length updaters, then the
 * calculation updater.
 */
using Autodesk.Revit.UI;
using Belmevex.Suite.RVT.Modules.Prefab.Calc.Updater;
using Belmevex.Suite.RVT.Services;

namespace Belmevex.Suite.RVT.Initial
{
    class DmuInitializer : PluginBase
    {
        internal static Result RegisterDmu(UIControlledApplication application)
        {
            // Each assignment replaces the previous one, so only the calculation updater's result
            // is returned. An exception in any start call yields Failed and skips the starts after
            // it.
            var result = Result.Failed;
            try
            {
                result = Modules.Prefab.VOB.VOBUpdaterHandler.StartDuctUpdater(application);
                result = Modules.Prefab.VOB.VOBUpdaterHandler.StartLengthUpdater(application);
                result = Modules.Prefab.Calc.Updater.CalcUpdaterHandler.StartCalcUpdater(application);
            }
            catch
            {
                result = Result.Failed;
            }

            return result;
        }

        /// <summary>
        /// The duct and length stop results are ignored and the calculation updater's is returned;
        /// exceptions are not caught here.
        /// </summary>
        internal static Result UnregisterDmu(UIControlledApplication application)
        {
            Modules.Prefab.VOB.VOBUpdaterHandler.StopDuctUpdater(application);
            Modules.Prefab.VOB.VOBUpdaterHandler.StopLengthUpdater(application);

            return Modules.Prefab.Calc.Updater.CalcUpdaterHandler.StopCalcUpdater(application);
        }
    }
}
