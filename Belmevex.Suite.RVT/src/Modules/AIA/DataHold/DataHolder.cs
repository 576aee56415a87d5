/*
 * Static state shared across the AIA module: the UI application and pane id set at runtime, a flag
 * raised when the active document changes or settings are saved, and constants.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Belmevex.Suite.RVT.Modules.AIA.DataHold
{
    public static class DataHolder
    {
        public static bool ismypanelvisible;
        public static UIApplication uiApplication { get; set; }
        public static bool DocHasChanged { get; set; }
        public static DockablePaneId staticDPID { get; set; }
        public const string idRegisterEventCommand = "03DCBFBD-EDC2-4C02-8CDB-E42A7E4F2C72";
        public static string ExecutingLanguage { get; set; }
        public const string Header = "AIA-Editor";
    }
}
