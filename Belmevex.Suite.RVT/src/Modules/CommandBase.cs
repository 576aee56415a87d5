/*
 * Gives each Revit external command of the suite one shared entry point. Execute finds the
 * command's licensing module from its runtime type and, for the calc module in a project document,
 * loads the dummy families through HelperMethods. If licences have not yet arrived, it fetches
 * them synchronously; it then hands over to ProcessCommand. ProcessCommand logs the use and runs
 * the subclass's ExecuteImplementation only when the module is meputils or the licence service
 * reports it as licensed. Any exception is turned into a failed result that carries its message.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalriTix.Cad.Rme.Utils;
using Belmevex.Suite.RVT.Modules.PfvManager.Control;
using Belmevex.Suite.RVT.Services;
using Belmevex.Suite.RVT.Utils;
using Belmevex.Tracker;

using LicenseManagement.ApiClient;
using LicenseManagement.ApiClient.Module;
using Serilog;
using Serilog.Events;
using System;
using System.Threading.Tasks;

namespace Belmevex.Suite.RVT.Modules
{
    /// <summary>
    /// Derived commands supply only ExecuteImplementation; Revit calls Execute through
    /// IExternalCommand.
    /// </summary>
    public abstract class CommandBase : CommandVisibilityNoFamily, IExternalCommand
    {      
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                LicenseManagement.ApiClient.Module.Module module = LicenseService.GetModule(this.GetType());
                // Family documents are skipped, so the families go only into project documents,
                // and only for the calc module.
                if (module == LicenseManagement.ApiClient.Module.Module.calc && !commandData.Application.ActiveUIDocument.Document.IsFamilyDocument)
                {
                    HelperMethods.LoadDummyFamiliesIntoProject(commandData.Application.ActiveUIDocument.Document);
                }
                // ModuleManager.LicenseFetched becomes true only in its licence-fetched handler;
                // until then the licences for this module's name are fetched here, and Wait blocks
                // Revit's thread until the async call ends.
                if (!ModuleManager.LicenseFetched)
                {
                    Task.Run((async () => await LicenseService.GetLicences(module.ToString()))).Wait();

                    ProcessCommand(commandData, elements, module);
                    return Result.Succeeded;
                }
                else
                    return ProcessCommand(commandData, elements, module);
            }
            catch (Exception e)
            {
                // Revit shows the message text to the user when Failed is returned.
                message = e.Message;
                return Result.Failed;
            }
        }

        private Result ProcessCommand(ExternalCommandData commandData, ElementSet elements, LicenseManagement.ApiClient.Module.Module module)
        {
            LogService.Log(this.GetType().Name + " has been used!", LogEventLevel.Information);
            LogService.Log(string.Format("{0} has been used!", module), LogEventLevel.Information);
            string strLog = string.Format("{0} command processing...", module);
            // meputils skips the licence check. For other modules the OS version string loses its
            // spaces, e.g. "Microsoft Windows NT 10.0.19045.0" becomes
            // "MicrosoftWindowsNT10.0.19045.0".
            if (module == LicenseManagement.ApiClient.Module.Module.meputils || LicenseService.Licenced(module, Environment.OSVersion.VersionString.Replace(" ", "")))
            {
                return ExecuteImplementation(commandData, ref strLog, elements);
            }
            else
            {
                // An unlicensed module fails without setting any message.
                return Result.Failed;
            }
        }
        protected abstract Result ExecuteImplementation(ExternalCommandData commandData, ref string message, ElementSet elements);
        
        /// <summary>
        /// Resolved from the IoC kernel on each access; the singleton binding in PluginModule makes
        /// every access return the same manager.
        /// </summary>
        protected LicenseManagement.ApiClient.ILicenseManager LicenseService => IoC.Get<LicenseManagement.ApiClient.ILicenseManager>();
        protected ILogManager LogService => IoC.Get<ILogManager>();
    }
}
