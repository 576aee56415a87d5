/*
 * Builds the PfV tool buttons on the ribbon panel held in ModuleManager.PfvPanel, at the moment
 * this plugin is constructed. The constructor calls three builders in a fixed order, and that
 * order sets the left-to-right layout of the panel: first a wall pull-down, then a floor/ceiling
 * pull-down, then a column of three stacked buttons, then a separate help button. Each button
 * binds a translated label to a command class in this assembly by its full type name. Each one
 * also loads its icons from the Content folder under the package root and reads its F1 help link
 * from an application setting whose key starts with PfVManager.
 */
using Autodesk.Revit.UI;
using JalriTix.Localizator;
using Belmevex.Suite.RVT.Services;
using Belmevex.Suite.RVT.Utils;
using LicenseManagement.ApiClient.Module;
using System;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Belmevex.Suite.RVT.Modules.PfvManager
{
    [Module(LicenseManagement.ApiClient.Module.Module.pfvmanager)]
    internal class Ribbon : PluginBase
    {
        /// <summary>
        /// Cons
        /// </summary>
        internal Ribbon()
        {
            // The buttons are built during construction, so the panel must already exist in
            // ModuleManager.PfvPanel before this class is created. Swapping these three calls
            // reorders the groups on the panel.
            CreateWallButtons(ModuleManager.PfvPanel);
            CreateFloorButtons(ModuleManager.PfvPanel);
            CreateSettingsButtons(ModuleManager.PfvPanel);
        }

        /// <summary>
        /// Method creates wall buttons
        /// </summary>
        /// <param name="panel"></param>
        private void CreateWallButtons(RibbonPanel panel)
        {
            // The display text is also the translation key, including the embedded line break that
            // splits the label over two rows, so a translation entry must use exactly the same
            // text. The first argument is the internal item name, which must stay unique within
            // the panel.
            PulldownButtonData groupData = new PulldownButtonData("PullDownGroupPfVWall", TranslationProvider.GetTranslation("PfV\r\nWall")); //sets data button so groups of different things can populate
            // AddItem returns a general RibbonItem, and the cast yields the PulldownButton that
            // the three commands below are added to.
            PulldownButton groupButton = panel.AddItem(groupData) as PulldownButton; //adds button data to pull down button type

            // Both the small and the large image of the pull-down use the same 32x32 file. The
            // path is built from the package root and passed as an absolute Uri because
            // BitmapImage is given a file location on disk.
            groupButton.Image = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\PfV32x32.png"), UriKind.Absolute)); //sets the image file 
            groupButton.LargeImage = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\PfV32x32.png"), UriKind.Absolute)); //sets the image file 

            // These internal names identify the buttons inside the pull-down and are not shown to
            // the user.
            string wallName = "PfVWallSlave";
            string wallSlitName = "PfVWallSlit";
            string masterWallName = "PfVWallMaster";

            // Revit loads base.AssemblyFullName and creates the class named by
            // typeof(...).FullName when the button is clicked. Renaming the command class
            // therefore updates this binding by itself, but the class has to stay in this
            // assembly.
            var wallData = new PushButtonData(wallName, TranslationProvider.GetTranslation("Wall Slave"), base.AssemblyFullName, typeof(Commands.PlacePfVSlaveWallCmd).FullName); //wall data
            var wallPushbutton = groupButton.AddPushButton(wallData); //adds wall data to button
            wallPushbutton.ToolTip = TranslationProvider.GetTranslation("Creates manual PfV elements for walls"); //tooltip 
            // Image is the small icon Revit uses for compact display, and LargeImage is the one
            // for large buttons. The slave and slit buttons share the same pair of icons, while
            // the master button has its own.
            wallPushbutton.Image = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\\\" + "PfVKlein.png"), UriKind.Absolute));
            wallPushbutton.LargeImage = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\\\" + "PfV32x32.png"), UriKind.Absolute));
            // Pressing F1 while hovering over the button opens the URL read from this application
            // setting key, and each command has its own key.
            wallPushbutton.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PfVManager.CreateWallPfVUrl")));

            var wallSlitData = new PushButtonData(wallSlitName, TranslationProvider.GetTranslation("Wall Slit"), base.AssemblyFullName, typeof(Commands.PlacePfVSlitWallCmd).FullName);//wall slit data
            var wallSlitPushbutton = groupButton.AddPushButton(wallSlitData); //push button adds data to button
            wallSlitPushbutton.ToolTip = TranslationProvider.GetTranslation("Creates manual PfV slits for walls"); //tool tip
            wallSlitPushbutton.Image = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\\\" + "PfVKlein.png"), UriKind.Absolute));
            wallSlitPushbutton.LargeImage = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\\\" + "PfV32x32.png"), UriKind.Absolute));
            wallSlitPushbutton.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PfVManager.CreateWallSlitUrl")));

            var masterWallData = new PushButtonData(masterWallName, TranslationProvider.GetTranslation("Wall Master"), base.AssemblyFullName, typeof(Commands.PlacePfVMasterWallCmd).FullName);
            var masterWallPushbutton = groupButton.AddPushButton(masterWallData);
            masterWallPushbutton.ToolTip = TranslationProvider.GetTranslation("Sets Master PfV for Wall");
            masterWallPushbutton.Image = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\\\" + "PfVMasterKlein.png"), UriKind.Absolute));
            masterWallPushbutton.LargeImage = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\\\" + "PfVMasterPfv.png"), UriKind.Absolute));
            masterWallPushbutton.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PfVManager.CreateWallMasterUrl")));
        }

        /// <summary>
        /// Method creates floor / Ceiling Buttons
        /// </summary>
        /// <param name="panel"></param>
        private void CreateFloorButtons(RibbonPanel panel)
        {
            // Built the same way as the wall pull-down, with its own internal name so the two
            // groups do not collide on the panel. The label text, including the hyphen and the
            // line break, is the translation key.
            PulldownButtonData groupData = new PulldownButtonData("PullDownGroupPfVFloor", TranslationProvider.GetTranslation("PfV Floor/-\r\nCeiling"));
            PulldownButton groupButton = panel.AddItem(groupData) as PulldownButton;

            groupButton.Image = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\PfV32x32.png"), UriKind.Absolute));
            groupButton.LargeImage = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\PfV32x32.png"), UriKind.Absolute));

            string floorSlaveName = "PfVSlabSlave";
            string floorSlitName = "PfVFloorSlit";
            string floorMasterName = "PfVSlabMaster";

            var floorSlaveData = new PushButtonData(floorSlaveName, TranslationProvider.GetTranslation("Floor/Ceiling Slave"), base.AssemblyFullName, typeof(Commands.PlacePfVSlaveFloorCmd).FullName);
            var floorSlavePushbutton = groupButton.AddPushButton(floorSlaveData);
            floorSlavePushbutton.ToolTip = TranslationProvider.GetTranslation("Creates manual PfV elements for floors / ceilings");
            floorSlavePushbutton.Image = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\\\" + "PfVKlein.png"), UriKind.Absolute));
            floorSlavePushbutton.LargeImage = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\\\" + "PfV32x32.png"), UriKind.Absolute));
            // Enabled is set explicitly on each floor/ceiling button, while the wall buttons keep
            // whatever state a new button starts with.
            floorSlavePushbutton.Enabled = true;
            floorSlavePushbutton.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PfVManager.CreateFloorPfVUrl")));

            var floorSlitData = new PushButtonData(floorSlitName, TranslationProvider.GetTranslation("Floor/Ceiling Slit"), base.AssemblyFullName, typeof(Commands.PlacePfVSlitFloorCmd).FullName);
            var floorSlitPushbutton = groupButton.AddPushButton(floorSlitData);
            floorSlitPushbutton.ToolTip = TranslationProvider.GetTranslation("Creates manual PfV slits for floors / ceilings");
            floorSlitPushbutton.Image = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\\\" + "PfVKlein.png"), UriKind.Absolute));
            floorSlitPushbutton.LargeImage = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\\\" + "PfV32x32.png"), UriKind.Absolute));
            floorSlitPushbutton.Enabled = true;
            floorSlitPushbutton.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PfVManager.CreateFloorSlitUrl")));

            var masterFloorData = new PushButtonData(floorMasterName, TranslationProvider.GetTranslation("Floor-Ceiling Master"), base.AssemblyFullName, typeof(Commands.PlacePfVMasterFloorCmd).FullName);
            var masterFloorPushbutton = groupButton.AddPushButton(masterFloorData);
            masterFloorPushbutton.ToolTip = TranslationProvider.GetTranslation("Sets Master PfV for floors / ceilings");
            masterFloorPushbutton.Image = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\\\" + "PfVMasterKlein.png"), UriKind.Absolute));
            masterFloorPushbutton.LargeImage = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\\\" + "PfVMasterPfv.png"), UriKind.Absolute));
            masterFloorPushbutton.Enabled = true;
            masterFloorPushbutton.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PfVManager.CreateFloorMasterUrl")));
        }

        /// <summary>
        /// Method creates settings buttons
        /// </summary>
        /// <param name="panel"></param>
        private void CreateSettingsButtons(RibbonPanel panel)
        {
            // These names serve twice: as the internal names of the stacked buttons, and as the
            // keys used below to find each created button in the returned list. The two uses must
            // stay identical.
            string settingsName = "PfVConfig";
            string archCutOutName = "AecCreateCutout";
            string calcName = "PfvCalc";

            var settingsData = new PushButtonData(settingsName, TranslationProvider.GetTranslation("Pfv Settings"), base.AssemblyFullName, typeof(Commands.SetPfvSettings).FullName);
            var cutOutData = new PushButtonData(archCutOutName, TranslationProvider.GetTranslation("Cutout Architect"), base.AssemblyFullName, typeof(Commands.PlaceAECCutoutCmd).FullName);
            var calcData = new PushButtonData(calcName, TranslationProvider.GetTranslation("Calc"), base.AssemblyFullName, typeof(Commands.SetPfvCalc).FullName);
            // AddStackedItems places the three buttons in one vertical column without a
            // surrounding pull-down, in the order given: settings, calc, cutout. The created items
            // are then looked up by name rather than by position, so reordering the arguments only
            // changes the visual stacking.
            var items = panel.AddStackedItems(settingsData, calcData, cutOutData); //adds as collection so it doesnat create a group name 

            // FirstOrDefault returns null when no item carries the name, and the as cast returns
            // null when the item is not a PushButton. In either case the property assignments
            // below throw a NullReferenceException.
            var settingsPushbutton = items.FirstOrDefault(x => x.Name == settingsName) as PushButton;
            settingsPushbutton.ToolTip = TranslationProvider.GetTranslation("Settings panel for creation and placement of the Pfvs");
            settingsPushbutton.Image = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\\\" + "maintainanceKlein.png"), UriKind.Absolute));
            settingsPushbutton.LargeImage = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\\\" + "maintainance.ico"), UriKind.Absolute));
            settingsPushbutton.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PfVManager.PfVSettingsUrl")));

            var cutOutPushButton = items.FirstOrDefault(x => x.Name == archCutOutName) as PushButton;
            cutOutPushButton.ToolTip = TranslationProvider.GetTranslation("Get pfv properties and place facebased custom cutout family in architecture model.");
            cutOutPushButton.Image = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\\\" + "PfVCutoutPlacementKlein.png"), UriKind.Absolute));
            cutOutPushButton.LargeImage = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\\\" + "PfVCutoutPlacement.png"), UriKind.Absolute));
            cutOutPushButton.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PfVManager.CutoutArchitectUrl")));

            var calcPushButton = items.FirstOrDefault(x => x.Name == calcName) as PushButton;
            calcPushButton.ToolTip = TranslationProvider.GetTranslation("Calculate parameters for Pfv tags");
            // The calc button reuses the settings icons.
            calcPushButton.Image = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\\\" + "maintainanceKlein.png"), UriKind.Absolute));
            calcPushButton.LargeImage = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\\\" + "maintainance.ico"), UriKind.Absolute));
            calcPushButton.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PfVManager.CalculationUrl")));

            // The help button is added with AddItem after the stack, so it appears as its own
            // button to the right of the stacked column.
            var cmdData2 = new PushButtonData("PfvHelp", TranslationProvider.GetTranslation("Help\r\nPfV"), base.AssemblyFullName, typeof(Help.PfVManagerHelpCommand).FullName);
            var helpPushButton = panel.AddItem(cmdData2) as PushButton;
            helpPushButton.ToolTip = TranslationProvider.GetTranslation("Directs to the belmevex website for the PfVManager help.");
            helpPushButton.Image = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\\\" + "info32.png"), UriKind.Absolute));
            helpPushButton.LargeImage = new BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\\\" + "info32.png"), UriKind.Absolute));
            helpPushButton.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PfVManager.PfVHelpUrl")));
        }
    }
}
