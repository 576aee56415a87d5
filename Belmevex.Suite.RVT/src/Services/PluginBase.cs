/*
 * Builds ribbon buttons for a Revit application derived from BaseApplication. CreateCommand adds a
 * push button to the given panel, and Revit binds the button to the command type by its full class
 * name within the assembly at AssemblyFullName. It translates the caption and tooltip, uses one
 * icon from the package's Content folder for both sizes and attaches a URL help link.
 * CreateBetaCommand builds the same button hidden and registers it in the licence manager's
 * BetaCommands, where ModuleManager later shows it only for beta-tester licences.
 */
using JalriTix.Cad.Rme.Utils;
using JalriTix.Localizator;
using Belmevex.Tracker;
using LicenseManagement.ApiClient;
using Serilog;
using System;
using System.IO;
using System.Reflection;
using Autodesk.Revit.UI;
using System.Xaml;
using System.Windows.Media.Imaging;
using LicenseManagement.ApiClient.Module;

namespace Belmevex.Suite.RVT.Services
{
    public class PluginBase : BaseApplication
    {
        internal static ILogManager LogService => IoC.Get<ILogManager>();
        internal ILicenseManager LicenseService => IoC.Get<ILicenseManager>();

        internal PushButton CreateCommand(string name, string displayName, string tooltip, System.Type command, string iconFileName, string helpUrl,Autodesk.Revit.UI.RibbonPanel panel)
        {
            Autodesk.Revit.UI.PushButtonData showVisibilitySettings = new Autodesk.Revit.UI.PushButtonData(
                name: name,
                text: TranslationProvider.GetTranslation(displayName),
                assemblyName: AssemblyFullName,
                className: command.FullName);
            // The as-cast relies on AddItem returning a PushButton for PushButtonData; the
            // following lines dereference it directly.
            Autodesk.Revit.UI.PushButton buttonVisibilitySettings = panel.AddItem(showVisibilitySettings) as Autodesk.Revit.UI.PushButton;
            buttonVisibilitySettings.ToolTip = TranslationProvider.GetTranslation(tooltip);
            // The icon path is the root package path plus "Content\" and the file name; e.g.
            // "cut.png" resolves to <root>\Content\cut.png. It must be absolute to satisfy
            // UriKind.Absolute.
            buttonVisibilitySettings.Image = new BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), $"Content\\{iconFileName}"), UriKind.Absolute));
            buttonVisibilitySettings.LargeImage = new BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), $"Content\\{iconFileName}"), UriKind.Absolute));
            buttonVisibilitySettings.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, helpUrl));
            return buttonVisibilitySettings;
        }

        internal void CreateBetaCommand(string name, string displayName, string tooltip, System.Type command, string iconFileName, string helpUrl, Autodesk.Revit.UI.RibbonPanel panel)
        {
            Autodesk.Revit.UI.PushButton button = CreateCommand(name, displayName, tooltip, command, iconFileName, helpUrl,panel);
            button.Visible = false;
            // The module comes from the runtime type of this application object, not from the
            // command type, so every beta button that one application creates is registered under
            // that application's module.
            LicenseService.BetaCommands.Add(new BetaFunction { ApplicationItem = button, Module = LicenseService.GetModule(this.GetType()) });
        }
    }
}
