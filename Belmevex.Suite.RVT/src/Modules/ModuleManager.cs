/*
 * Holds the suite's ribbon panels and licence state as static members and controls what appears on
 * them. ListenLicenseService subscribes to the licence manager's LicensesFetched event. When that
 * event fires, the handler marks licences as fetched, writes licence lines into the help panel,
 * shows beta buttons for beta-tester licences and raises its own LicensesFetched event.
 * ShowVisibilitySettings merges the stored user preferences with the modules in RevitModule and
 * shows them in a dialog; on confirmation it saves them and reapplies panel visibility.
 * CreateInfoCard reads HelpPanel and SetPanelVisibilities reads the other panels, so these
 * properties must be assigned before either method has any effect.
 */
using JalriTix.Windows.WPF;
using Belmevex.Suite.RVT.Modules.PfvManager.Control;
using Belmevex.Suite.RVT.Services;
using Belmevex.Suite.RVT.Utils;
using Belmevex.Suite.RVT.Properties;
using Belmevex.Tracker;
using LicenseManagement.ApiClient;
using LicenseManagement.ApiClient.Module;
using Serilog.Events;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using Autodesk.Revit.UI;
using System.Collections.ObjectModel;
using JalriTix.Utils;
using System.Collections.Generic;

namespace Belmevex.Suite.RVT.Modules
{
    public class ModuleManager
    {
        internal static RibbonPanel PipeFabricationPanel { get; set; }
        internal static RibbonPanel CalcPanel { get; set; }
        internal static RibbonPanel PrivaroPanel { get; set; }
        internal static RibbonPanel AiaPanel { get; set; }
        internal static RibbonPanel MepUtilsPanel { get; set; }
        internal static RibbonPanel PfvPanel { get; set; }
        internal static RibbonPanel HelpPanel { get; set; }
        internal static string AssemblyFullName { get; set; }
        /// <summary>
        /// Set only by the licence-fetched handler; CommandBase reads it to decide whether it must
        /// fetch licences itself.
        /// </summary>
        internal static bool LicenseFetched { get; private set; }

        internal static LicenseManagement.ApiClient.ILicenseManager LicenseService => IoC.Get<LicenseManagement.ApiClient.ILicenseManager>();
        internal static ILogManager LogService => IoC.Get<ILogManager>();

        internal static void ShowVisibilitySettings()
        {
            ModuleViewManager manager = new ModuleViewManager();

            var userSettings = UserPreferences.GetUserSettings();
            // With no stored preferences, every RevitModule entry is listed as visible. Otherwise
            // only modules missing from the stored list are added, and they start hidden.
            if (userSettings.Count == 0)
            {
                // Each RevitModule member is defined with the matching Module value, so casting
                // between the two enums keeps the same module.
                foreach (Module revitModule in Enum.GetValues(typeof(RevitModule)))
                {
                    userSettings.Add(new ModuleBase
                    {
                        Module = (Module)Enum.Parse(typeof(Module), ((Module)revitModule).ToString()),
                        DisplayName = ((RevitModule)revitModule).GetAttribute<DisplayAttribute>().Name,
                        Visible = true
                    });
                }
            }
            else
            {

                foreach (Module revitModule in Enum.GetValues(typeof(RevitModule)))
                {
                    Module mod = (Module)Enum.Parse(typeof(Module), ((Module)revitModule).ToString());
                    if (!userSettings.Any(md => md.Module == mod))
                    {
                        userSettings.Add(new ModuleBase()
                        {
                            Module = mod,
                            DisplayName = ((RevitModule)revitModule).GetAttribute<DisplayAttribute>().Name,
                            Visible = false
                        });
                    }
                }
            }

            // Counts visible entries after the merge; on a first run with no stored preferences,
            // all three modules are counted.
            LogService.Log($"{userSettings.Where(x => x.Visible == true).ToList().Count}" + "modules are visible in ribbon.",LogEventLevel.Information);

            // Entries are sorted by Module value. The confirmed dialog later reads this same
            // DataContext back as an ObservableCollection<ModuleBase>.
            manager.DataContext = userSettings.OrderBy(x => x.Module).ToList().Convert();

            Window prefabFabricationModules = new Window
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                MinWidth = 200,
                Width = 280,
                Height = 300,
                MinHeight = 200,
                ResizeMode = ResizeMode.NoResize,
                WindowStyle = WindowStyle.ToolWindow,
                Content = manager
            };

            // Closing the window without a true DialogResult yields false, so settings are saved
            // and visibility reapplied only on confirmation.
            bool isXapproved = prefabFabricationModules.ShowDialog().Value;
            if (isXapproved)
            {
                UserPreferences.FillUserSettings(manager.DataContext as ObservableCollection<ModuleBase>);
                SetPanelVisibilities();
            }
        }

        /// <summary>
        /// Each call adds another subscription, so calling this twice makes the handler run twice
        /// per event.
        /// </summary>
        internal static void ListenLicenseService(string assemblyFullPath)
        {
            AssemblyFullName = assemblyFullPath;
            LicenseService.LicensesFetched += LicenseService_LicensesFetched;
        }

        /// <summary>
        /// LicenseFetched is set first, so anything reacting to the re-raised event already sees
        /// licences as fetched.
        /// </summary>
        private static void LicenseService_LicensesFetched(object sender, EventArgs e)
        {
            LicenseFetched = true;

            var licenseInfoOfferings = LicenseService.GetLicenseInfo();
            CreateInfoCard(licenseInfoOfferings);
            // Only beta-tester licences are passed, so a beta button whose module has no such
            // licence ends up hidden.
            EnableBetaFunctions(licenseInfoOfferings.Where(lic => lic.BetaTester));
            CallbackCommand(new System.EventArgs());
        }

        public static event EventHandler LicensesFetched;

        private static void CallbackCommand(System.EventArgs e)
        {
            // The licence manager, not this static class, is passed as the sender.
            LicensesFetched?.Invoke(LicenseService, e);
        }

        private static void EnableBetaFunctions(IEnumerable<LicenseInfo> betaTesterLicenses)
        {
            // A licence matches a beta command when its module name, with whitespace and dots
            // removed and lower-cased, equals the name of the command's Module value.
            LicenseService.BetaCommands.ForEach(x =>
            {
                ((RibbonItem)x.ApplicationItem).Visible = betaTesterLicenses.Any(lic => lic.Module.RemoveWhitespaceAndDots().ToLower() == x.Module.ToString() && lic.BetaTester);
            });
        }

        internal static void ShowMachineInfo()
        {
            LicenseService.ShowMachineInfo(Environment.OSVersion.VersionString.Replace(" ", ""), "Revit");
        }

        internal static void SendFeedback()
        {
            LicenseService.SendFeedback();
        }

        /// <summary>
        /// Writes one line per licence into the help-panel items named lic0, lic1 and so on, in
        /// list order; e.g. the second licence goes to "lic1". When offline, the licence type is
        /// replaced by "Offline Cache". If there are more licences than lic items, FirstOrDefault
        /// yields null and the resulting exception is swallowed, so later licences get no line.
        /// </summary>
        internal static void CreateInfoCard(List<LicenseInfo> LicenseInfos)
        {
            try
            {
                if (LicenseInfos.Count > 0)
                {
                    var items = HelpPanel.GetItems();

                    for (int i = 0; i < LicenseInfos.Count; i++)
                    {
                        var licenseInfoRibbonItem = items.FirstOrDefault(ribb => ribb.Name == $"lic{i}");
                        var licenseInfoOffering = LicenseInfos.ToArray()[i];
                        if (!LicenseService.IsOffline())
                        {
                            licenseInfoRibbonItem.ItemText = licenseInfoOffering.Module + " " + licenseInfoOffering.LicenseType + ", until " + licenseInfoOffering.ValidUntil;
                        }
                        else
                        {
                            licenseInfoRibbonItem.ItemText = licenseInfoOffering.Module + " " + "Offline Cache" + ", until " + licenseInfoOffering.ValidUntil;
                        }
                    }                   
                }
            }
            catch (Exception)
            {
            }
        }

        internal static void SetPanelVisibilities()
        {
            LicenseService.BindLogService(LogService);
            // Panels change only when the user-scoped VisibleModules setting holds at least one
            // entry; its default is an empty string array, so on a fresh profile nothing changes
            // here.
            if (Settings.Default.VisibleModules.Count > 0)
            {
                // Visibility is keyed by module, so several panels can share one module's setting.
                RibbonUtils.SetVisibility(PipeFabricationPanel, Module.prefabsuite);
                // The Calc and Privaro panels follow the prefabsuite module's visibility
                // rather than a module of their own.
                RibbonUtils.SetVisibility(CalcPanel, Module.prefabsuite);
                RibbonUtils.SetVisibility(PrivaroPanel, Module.prefabsuite);
                RibbonUtils.SetVisibility(AiaPanel, Module.aiaeditor);
                RibbonUtils.SetVisibility(MepUtilsPanel, Module.meputils);
            }

        }

        /// <summary>
        /// Lists the modules offered in the visibility dialog, each with the Module value of the
        /// same name and the label shown there.
        /// </summary>
        enum RevitModule
        {
            [Display(Name = "AIA Editor")]
            aiaeditor=Module.aiaeditor,
            [Display(Name = "Prefab Suite")]
            prefabsuite=Module.prefabsuite,
            [Display(Name = "MEP Utils")]
            meputils=Module.meputils
        }
    }
}
