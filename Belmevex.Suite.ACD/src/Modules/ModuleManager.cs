using Autodesk.Windows;
using Belmevex.Suite.ACD.Utils;
using Belmevex.Suite.ACD.Services;
using LicenseManagement.ApiClient;
using LicenseManagement.ApiClient.Product;
using static Belmevex.Suite.ACD.Modules.CommandBase;
using AME = Belmevex.Suite.ACD.Modules.AMEUtils;
using CAFM = Belmevex.Suite.ACD.Modules.CAFMTools;
using privaRo = Belmevex.Suite.ACD.Modules.privaRo;
using PropEx = Belmevex.Suite.ACD.Modules.PropertyExchange;
using System.ComponentModel.DataAnnotations;
using Ninject;
using System.Threading.Tasks;

namespace Belmevex.Suite.ACD.Modules
{
    /// <summary>
    /// Keeps a static reference to each module's ribbon panel, fetches licences, and shows or hides
    /// panels from the user's saved module list. Modules are matched by enum member name, not
    /// number: SetVisibility compares module.ToString(), such as "cafmtools", against the strings
    /// in Settings.VisibleModules. Renaming an enum member therefore hides its panel for users
    /// whose settings hold the old name.
    /// </summary>
    public class ModuleManager
    {
        /// <summary>
        /// The numbers are explicit and not in order. Display holds the readable labels, while the
        /// member names are the strings that settings store and compare.
        /// </summary>
        public enum AutoCADModule
        {
            [Display(Name = "Property Exchange")]
            propertyexchange = 5,
            [Display(Name = "CAFM Tools")]
            cafmtools = 7,
            [Display(Name = "AME privaRo")]
            ameprivaro = 4,
            [Display(Name = "ACD Utils")]
            acadutils = 8,
            [Display(Name = "AME Utils")]
            ameutils = 9,
            [Display(Name = "ACA Utils")]         
            acautils = 10,
        }

        /// <summary>
        /// Each panel stays null until ribbon code assigns it, and SetVisibility skips null panels.
        /// </summary>
        internal static RibbonPanel PropertyExchangePanel { get; set; } = null;
        internal static RibbonPanel PrivaRoPanel { get; set; } = null;
        internal static RibbonPanel CAFMToolsPanel { get; set; } = null;
        internal static RibbonPanel AMEUtilsPanel { get; set; } = null;
        internal static RibbonPanel ACAUtilsPanel { get; set; } = null;
        internal static RibbonPanel ACDUtilsPanel { get; set; } = null;
        internal static RibbonPanel HelpPanel { get; set; } = null;

        /// <summary>
        /// The setter is private, so only FetchLicenses sets it; nothing here resets it to false.
        /// </summary>
        internal static bool LicenseFetched { get; private set; } = false;

        internal static LicenseManagement.ApiClient.ILicenseManager LicenseService { get; } = IoC.Kernel.Get<LicenseManagement.ApiClient.ILicenseManager>(LicenseManager.LICENSE_SERVICE_BINDING_NAME);

        internal static Belmevex.Tracker.ILogManager LogService { get; } = IoC.Kernel.Get<Belmevex.Tracker.ILogManager>(Belmevex.Tracker.LocalLogManager.LOCAL_LOG_SERVICE_BINDING_NAME);

        internal static Belmevex.Tracker.ILocalLogManager LocalLogService { get; } = IoC.Kernel.Get<Belmevex.Tracker.ILocalLogManager>(Belmevex.Tracker.LocalLogManager.LOCAL_LOG_SERVICE_BINDING_NAME);

        /// <summary>
        /// Fetches this computer's licences through the licence client (logging to the plug-in's
        /// log); LicenseFetched is set once the answer, or the cache, is in.
        /// </summary>
        internal static async Task FetchLicenses()
        {
            LicenseService.BindLogService(LogService);
            // If GetLicences throws, the exception reaches the caller and LicenseFetched stays
            // false.
            await LicenseService.GetLicences();
            LicenseFetched = true;
        }

        /// <summary>
        /// Applied only when the user has saved at least one visible module: then a module's panel
        /// shows when the list names it.
        /// </summary>
        internal static void SetPanelVisibilities()
        {
            // With an empty list nothing changes, so every panel keeps its current visibility
            // instead of all being hidden.
            if (Properties.Settings.Default.VisibleModules.Count > 0)
            {
                SetVisibility(PropertyExchangePanel, AutoCADModule.propertyexchange);
                SetVisibility(PrivaRoPanel, AutoCADModule.ameprivaro);
                SetVisibility(CAFMToolsPanel, AutoCADModule.cafmtools);
                SetVisibility(AMEUtilsPanel, AutoCADModule.ameutils);
                SetVisibility(ACAUtilsPanel, AutoCADModule.acautils);
                // HelpPanel is not passed here, so this method never hides it.
                SetVisibility(ACDUtilsPanel, AutoCADModule.acadutils);
            }
        }

        private static void SetVisibility(RibbonPanel panel, AutoCADModule module)
        {
            if (panel != null)
            {
                // StringCollection.Contains compares strings exactly, so a stored "CAFMTools"
                // would not match "cafmtools" and would hide the panel.
                panel.IsVisible = Properties.Settings.Default.VisibleModules.Contains(module.ToString());
            }
        }
    }
}
