using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Belmevex.Suite.ACD.Modules.PropertyExchange;
using Belmevex.Suite.ACD.Modules.AMEUtils;
using Belmevex.Suite.ACD.Services;
using System.Windows;
using Belmevex.Suite.ACD.Properties;
using Belmevex.Suite.ACD.Modules.CAFMTools;
using Belmevex.Suite.ACD.Modules.privaRo;

namespace Belmevex.Suite.ACD.Modules
{
    /// <summary>
    /// Holds the web addresses opened for the licence agreement, release notes and update page.
    /// Only EulaUrl has a setter, so it alone can be replaced at run time. The log and licence
    /// services come from PluginBase.
    /// </summary>
    public class Commands : PluginBase
    {
        internal string EulaUrl { get; set; } = "https://vendor.example/bim/suite-tos/#eula";

        internal string ReleaseNotesUrl { get; } = "https://vendor.example/bim/suite-release-notes/";

        internal string UpdatePageUrl { get; } = "https://vendor.example/suite-bim-mep-page/#id_download_sections";
    }
}
