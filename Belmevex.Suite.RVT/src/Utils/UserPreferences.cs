/*
 * Saves and restores which modules the user wants shown, as module names in
 * Settings.Default.VisibleModules, which RibbonUtils.SetVisibility reads.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using LicenseManagement.ApiClient.Module;
using Belmevex.Suite.RVT.Properties;
using Belmevex.Suite.RVT.Utils;
using System.Windows.Controls;
using Serilog.Events;
using Belmevex.Suite.RVT.Services;
using System.ComponentModel.DataAnnotations;

namespace Belmevex.Suite.RVT.Utils
{
    public class UserPreferences
    {
        internal static void FillUserSettings(ObservableCollection<ModuleBase> modules)
        {
            // The list is rebuilt from scratch, so modules not marked Visible are dropped from it.
            Settings.Default.VisibleModules.Clear();

            foreach (var module in modules.Where(x => x.Visible))
            {
                Settings.Default.VisibleModules.Add(module.Module.ToString());
            }

            Settings.Default.Save();
        }

        internal static ObservableCollection<ModuleBase> GetUserSettings()
        {
            ObservableCollection<ModuleBase> userSettingsModules = new ObservableCollection<ModuleBase>();
            foreach (string setting in Settings.Default.VisibleModules)
            {
                // The stored name is lowercased before a case-sensitive parse, so a name that is
                // not all lowercase throws ArgumentException. Every restored module is marked
                // Visible.
                Module module = (Module)Enum.Parse(typeof(Module), setting.ToLower());
                userSettingsModules.Add(new ModuleBase { Module = module, DisplayName = module.GetAttribute<DisplayAttribute>().Name, Visible = true });
            }

            return userSettingsModules;
        }
    }
}
