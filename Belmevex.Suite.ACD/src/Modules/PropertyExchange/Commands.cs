using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Belmevex.Suite.ACD.Services;
using Belmevex.Suite.ACD.UI.PropertyExchange;
using System;
using Belmevex.Suite.ACD.UI.PropertyExchange.FromExcel;
using System.Windows;
using Ninject;
using static Belmevex.Suite.ACD.Modules.CommandBase;

namespace Belmevex.Suite.ACD.Modules.PropertyExchange
{
    /// <summary>
    /// Registers the Property Exchange Excel import command. It runs the import's selection step on
    /// a new ExcelImport and logs any exception message at Information level instead of letting it
    /// reach AutoCAD.
    /// </summary>
    public class Commands
    {
        protected Belmevex.Tracker.ILogManager LogService { get; } = IoC.Kernel.Get<Belmevex.Tracker.ILogManager>(Belmevex.Tracker.LocalLogManager.LOCAL_LOG_SERVICE_BINDING_NAME);

        /// <summary>
        /// Modal means the import cannot be started transparently inside another command.
        /// </summary>
        [CommandMethod("Belmevex.Suite.ACD", "BelmevexSuitePropertyExchangeExcelImport", CommandFlags.Modal)]
        public void PropertyExchangeExcelImpCmd()
        {
            try
            {
                new ExcelImport().Excel_Selection();
            }
            catch (System.Exception ex)
            {
                LogService.Log("Property Exchange Excel Import Command did not work. Reason: " + ex.Message, Serilog.Events.LogEventLevel.Information);
            }
        }
    }
}
