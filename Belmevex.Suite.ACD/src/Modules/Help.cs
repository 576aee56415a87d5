using Autodesk.Windows;
using Belmevex.Suite.ACD.Services;
using Belmevex.Suite.ACD.Utils;
using System.Windows;
using static Belmevex.Suite.ACD.Modules.CommandBase;
using Autodesk.AutoCAD.ApplicationServices;
using LicenseManagement.ApiClient;
using Belmevex.Suite.ACD.UI;

namespace Belmevex.Suite.ACD.Modules
{
    /// <summary>
    /// Keeps static references to the help split button and the update button on the ribbon. Both
    /// start null and stay null until assigned, so readers must check first.
    /// </summary>
    public class Help : PluginBase
    {
        internal static RibbonSplitButton HelpSplitButton { get; set; } = null;
        internal static RibbonButton UpdateButton { get; set; } = null;
    }
}
