/*
 * Builds the MEP utilities ribbon as soon as a Ribbon instance is constructed, stacking three push
 * buttons that launch the nested command classes. Each button is first described by data naming
 * its command type. It is then found in the returned items by its internal name and given a
 * tooltip, small and large icons from the package Content folder, a help URL read from app
 * settings and an availability class. One try wraps all of this, so a failure at any step shows a
 * dialog, logs the error and leaves the later buttons unconfigured.
 */
using LicenseManagement.ApiClient.Module;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.UI;
using Belmevex.Suite.RVT.Services;
using Belmevex.Suite.RVT.Utils;
using System.Windows.Media.Imaging;
using JalriTix.Cad.Rme.MEP;
using static Belmevex.Suite.RVT.Modules.MepUtils.Commands;
using Serilog.Events;
using JalriTix.Localizator;

namespace Belmevex.Suite.RVT.Modules.MepUtils
{
    [ModuleAttribute(LicenseManagement.ApiClient.Module.Module.meputils)]
    public class Ribbon : PluginBase
    {
        internal Ribbon()
        {
            // All the work happens in the constructor, so ModuleManager.MepUtilsPanel has to be
            // set before Ribbon is created.
            CreateMEPUtilsRibbon(ModuleManager.MepUtilsPanel);
        }

        internal void CreateMEPUtilsRibbon(RibbonPanel panel)
        {
            try
            {
                PushButtonData itemSplitter = new PushButtonData("Splitter", TranslationProvider.GetTranslation("MEP Splitter"), AssemblyFullName, typeof(DuctSplitCommand).FullName);
                PushButtonData itemTransition = new PushButtonData("Transition", TranslationProvider.GetTranslation("Duct Transition"), AssemblyFullName, typeof(DuctTransitionCommand).FullName);
                PushButtonData itemPositionNumbering = new PushButtonData("PosNum", TranslationProvider.GetTranslation("Position Numbering"), AssemblyFullName, typeof(PositionNumberingCmd).FullName);

                // AddStackedItems places the three buttons in one column in this order. The
                // internal names Splitter, Transition and PosNum are what the lookups below match
                // on.
                IList<RibbonItem> ribbonItems = panel.AddStackedItems(itemSplitter, itemTransition, itemPositionNumbering);
                // The as cast yields null if no item has this name or the item is not a
                // PushButton, and the next line then throws into the catch.
                PushButton itemSplitterButton = ribbonItems.FirstOrDefault(x => x.Name == itemSplitter.Name) as PushButton;
                itemSplitterButton.ToolTip = TranslationProvider.GetTranslation("Splits MEP Elements into parts and places a flange");
                // Icon path example: a root package path R gives R\Content\Revit_Splitten_16.png,
                // which is loaded as an absolute URI.
                itemSplitterButton.Image = new BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\Revit_Splitten_16.png"), UriKind.Absolute));
                itemSplitterButton.LargeImage = new BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\Revit_Splitten_klein.png"), UriKind.Absolute));
                itemSplitterButton.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("MEPUtils.CurveSplitterUrl")));
                // Revit uses the type named here to decide when the button is enabled; for this
                // button that is the command class itself.
                itemSplitterButton.AvailabilityClassName = typeof(DuctSplitCommand).FullName;

                PushButton itemTransitionButton = ribbonItems.FirstOrDefault(x => x.Name == itemTransition.Name) as PushButton;
                itemTransitionButton.ToolTip = TranslationProvider.GetTranslation("Creates transition element between parallel ducts");
                itemTransitionButton.Image = new BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\Revit_Transition_16.png"), UriKind.Absolute));
                itemTransitionButton.LargeImage = new BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\Revit_Transition_klein.png"), UriKind.Absolute));
                itemTransitionButton.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("MEPUtils.DuctTransitionUrl")));
                itemTransitionButton.AvailabilityClassName = typeof(DuctTransitionCommand).FullName;

                PushButton postNumberingButton = ribbonItems.FirstOrDefault(x => x.Name == itemPositionNumbering.Name) as PushButton;
                // Unlike the other two buttons, this one's availability is decided by
                // CommandVisibility rather than by its command type.
                postNumberingButton.AvailabilityClassName = typeof(CommandVisibility).FullName;

                postNumberingButton.Image = new BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\Revit_Positionieren_16.png"), UriKind.Absolute));
                postNumberingButton.LargeImage = new BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\Revit_Positionieren_klein.png"), UriKind.Absolute));
                // This tooltip is a literal string and does not go through TranslationProvider
                // like the others.
                postNumberingButton.ToolTip = "Numbers the pipe positions";
                postNumberingButton.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("MEPUtils.PositionNumberingUrl")));
            }
            catch (Exception e)
            {
                TaskDialog.Show("Prefab Suite", "The ribbon for mep utils could not be created.");
                LogService.Log(e.Message, LogEventLevel.Error);
            } 
        }
    }
}
