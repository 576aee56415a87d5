using Autodesk.AutoCAD.Runtime;
using Belmevex.Suite.ACD.Services;
using Belmevex.Suite.ACD.UI.CAFMTools.ConfigurationEditor;
using Belmevex.Suite.ACD.UI.CAFMTools.Export.TwoDee;
using System;
using TwoDee = Belmevex.Suite.ACD.UI.CAFMTools.Export.TwoDee;
using Ninject;
using static Belmevex.Suite.ACD.Modules.CommandBase;

namespace Belmevex.Suite.ACD.Modules.CAFMTools
{
    /// <summary>
    /// Registers four CAFM commands in the Belmevex.Suite.ACD group: updating space areas,
    /// extracting blocks, finding block-to-room relations, and opening the configuration editor.
    /// Each command creates a fresh worker object and calls one method on it. Any exception is
    /// caught and logged at Information level, so a failure ends the command without rethrowing
    /// into AutoCAD.
    /// </summary>
    public class Commands
    {
        protected Belmevex.Tracker.ILogManager LogService { get; } = IoC.Kernel.Get<Belmevex.Tracker.ILogManager>(Belmevex.Tracker.LocalLogManager.LOCAL_LOG_SERVICE_BINDING_NAME);

        /// <summary>
        /// NoBlockEditor stops this command from being run while the Block Editor is open.
        /// </summary>
        [CommandMethod("Belmevex.Suite.ACD", "BelmevexSuiteCAFMUpdateSpaceAreas", CommandFlags.NoBlockEditor)]
        public void FMUpdateSpaceAreas()
        {
            try
            {
                // Qualified: a plain Services names the namespace Belmevex.Suite.ACD.Services here.
                new TwoDee.Services().UpdateSpaceAreas();
            }
            catch (System.Exception ex)
            {
                LogService.Log("CAFMTools FMUpdateSpaceAreas did not work. Reason: " + ex.Message, Serilog.Events.LogEventLevel.Information);
            }
        }

        /// <summary>
        /// Modal means the command cannot be started transparently while another command is active.
        /// </summary>
        [CommandMethod("Belmevex.Suite.ACD", "BelmevexSuiteCAFMConfiguration", CommandFlags.Modal)]
        public void ConfigurationEditor()
        {
            try
            {
                new ConfigurationEditor().start();
            }
            catch (System.Exception ex)
            {
                // Only ex.Message goes to the log, so the stack trace and any inner exceptions are
                // not recorded.
                LogService.Log("CAFMTools ConfigurationEditor did not work. Reason: " + ex.Message, Serilog.Events.LogEventLevel.Information);
            }
        }

        [CommandMethod("Belmevex.Suite.ACD", "BelmevexSuiteCAFMBlockExtract", CommandFlags.Modal)]
        public void MyFMBlockExport()
        {
            try
            {
                new TwoDee.Services().ExportBlocksToCsv();
            }
            catch (System.Exception ex)
            {
                LogService.Log("CAFMTools MyFMBlockExport did not work. Reason: " + ex.Message, Serilog.Events.LogEventLevel.Information);
            }
        }

        /// <summary>
        /// Also flagged NoBlockEditor, like the area update, while the editor and block extraction
        /// are Modal.
        /// </summary>
        [CommandMethod("Belmevex.Suite.ACD", "BelmevexSuiteCAFMFindRoomRelationsForBlocks", CommandFlags.NoBlockEditor)]
        public void FindRoomRelationsForBlocks()
        {
            try
            {
                 new TwoDee.Services().FindRoomRelationsForBlocks();              
            }
            catch (System.Exception ex)
            {
                LogService.Log("CAFMTools FindRoomRelationsForBlocks did not work. Reason: " + ex.Message, Serilog.Events.LogEventLevel.Information);
            }
        }
    }
}
