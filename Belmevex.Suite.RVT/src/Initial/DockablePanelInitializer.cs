/*
 * Registers the AIA editor dockable panel at startup. A failure is logged as an error and does not
 * propagate, so startup continues without the panel.
 */
using Autodesk.Revit.UI;
using Belmevex.Suite.RVT.Services;
using Serilog.Events;
using System;

namespace Belmevex.Suite.RVT.Initial
{
    class DockablePanelInitializer :PluginBase
    {
        internal static void RegisterDockablePanels(UIControlledApplication controlledApplication, string assemblyPath)
        {
            try
            {
                Modules.AIA.EditorPanelController.RegisterEditorPanel(controlledApplication, assemblyPath);
            }
            catch(Exception ex)
            {
                LogService.Log("AIA Editor panel could not be registered. Reason: " + ex.Message, LogEventLevel.Error);
            }
        }
    }
}
