using Autodesk.AutoCAD.Runtime;
using Belmevex.Suite.ACD.Services;
using Belmevex.Suite.ACD.UI.privaRo.Export;
using Belmevex.Suite.ACD.UI.privaRo.Mapper;
using Belmevex.Suite.ACD.UI.privaRo.Settings;
using System;
using Ninject;
using static Belmevex.Suite.ACD.Modules.CommandBase;

namespace Belmevex.Suite.ACD.Modules.privaRo
{
    /// <summary>
    /// Registers four privaRo commands: exports of selected objects in IMP and in XML form, adding
    /// a property set, and a mapper. The three Export commands carry UsePickSet, so objects picked
    /// before the command is typed stay available to the Export worker. Every command builds new
    /// worker objects per call and logs any exception message at Information level.
    /// </summary>
    public class Commands
    {
        protected Belmevex.Tracker.ILogManager LogService { get; } = IoC.Kernel.Get<Belmevex.Tracker.ILogManager>(Belmevex.Tracker.LocalLogManager.LOCAL_LOG_SERVICE_BINDING_NAME);

        [CommandMethod("Belmevex.Suite.ACD", "BelmevexSuiteAmePrivaRoExportToprivaRoImp", CommandFlags.UsePickSet)]
        public void ExportKlimaxDataSelectionIMPCmd()
        {
            try
            {
                new Export().pickSelections();
            }
            catch (System.Exception ex)
            {
                LogService.Log("AMEprivaRo ExportKlimaxDataSelectionIMPCmd did not work. Reason: " + ex.Message, Serilog.Events.LogEventLevel.Information);
            }
        }

        [CommandMethod("Belmevex.Suite.ACD", "BelmevexSuiteAmePrivaRoExportToprivaRoXml", CommandFlags.UsePickSet)]
        public void ExportKlimaxDataSelectionXMLCmd()
        {
            try
            {
                new Export().pickSelectionsXML();
            }
            catch (System.Exception ex)
            {
                LogService.Log("AMEprivaRo ExportKlimaxDataSelectionXMLCmd did not work. Reason: " + ex.Message, Serilog.Events.LogEventLevel.Information);
            }
        }

        [CommandMethod("Belmevex.Suite.ACD", "BelmevexSuiteAmePrivaRoAddPset", CommandFlags.UsePickSet)]
        public void AddPropertySetCmd()
        {
            try
            {
                // Each call creates a new Export, so no worker state carries over between
                // commands.
                new Export().addPset();
            }
            catch (System.Exception ex)
            {
                LogService.Log("AMEprivaRo AddPropertySetCmd did not work. Reason: " + ex.Message, Serilog.Events.LogEventLevel.Information);
            }
        }

        [CommandMethod("Belmevex.Suite.ACD", "BelmevexSuiteAmePrivaRoMapper", CommandFlags.Modal)]
        public void PrivaRoMapperCmd()
        {
            try
            {
                // This shares one try block with the mapper, so if it throws, BelmevexToPsetMapper
                // is skipped and only the message is logged.
                new Settings().WriteBelmevexPropertiesToPsetsAndReturnID();
                new Mapper().BelmevexToPsetMapper();
            }
            catch (System.Exception ex)
            {
                LogService.Log("AMEprivaRo PrivaRoMapperCmd did not work. Reason: " + ex.Message, Serilog.Events.LogEventLevel.Information);
            }
        }
    }
}
