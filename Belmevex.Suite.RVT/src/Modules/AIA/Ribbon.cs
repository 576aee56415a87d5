/*
 * Builds the AIA module's ribbon buttons on ModuleManager.AiaPanel as soon as the Ribbon object is
 * constructed. Each button names its command class by full type name in this assembly, takes its
 * icons from the package's Content folder and gets a help URL from app settings. A last
 * hidden-purpose "X" button uses AIASelectionHandlingCmd as its availability class, so that
 * Revit's availability polling drives selection tracking.
 */
using Belmevex.Suite.RVT.Services;
using Belmevex.Suite.RVT.Utils;
using LicenseManagement.ApiClient.Module;
using System;
using System.IO;
using System.Windows.Forms;
using static Belmevex.Suite.RVT.Modules.AIA.Commands;

namespace Belmevex.Suite.RVT.Modules.AIA
{
    [Module(LicenseManagement.ApiClient.Module.Module.aiaeditor)]
    internal class Ribbon : PluginBase
    {
        public Ribbon()
        {
            // The panel must already exist when the Ribbon is constructed, because the buttons are
            // added immediately.
            CreateAIARibbon(ModuleManager.AiaPanel);
        }

        private void CreateAIARibbon(Autodesk.Revit.UI.RibbonPanel panel)
        {
            try
            {
                // The first argument is the button's internal name and must be unique within the
                // panel, while the second is the caption. The command is resolved by full type
                // name from the assembly at AssemblyFullName.
                var buttonData = new Autodesk.Revit.UI.PushButtonData("AIAEditor",
                                    "AIA.Editor",
                                    AssemblyFullName,
                                    typeof(AIAShowDockableWindow).FullName);

                Autodesk.Revit.UI.PushButton b = panel.AddItem(buttonData) as Autodesk.Revit.UI.PushButton;
                // Image paths are built from the package root derived from AssemblyPath. If the
                // icon is missing, the BitmapImage constructor throws, which skips the rest of
                // this method.
                b.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\BIMQ_grünerHaken.ico")));
                b.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\BIMQ_grünerHaken.ico")));
                b.SetContextualHelp(new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("AIAEditor.AIAEditorPanelUrl")));
                // The editor button's enabled state is decided by the AIAShowDockableWindow type
                // itself.
                b.AvailabilityClassName = typeof(AIAShowDockableWindow).FullName;
                b.ToolTip = JalriTix.Localizator.TranslationProvider.GetTranslation("Command for editing the parameters of building element.");
                b.LongDescription = JalriTix.Localizator.TranslationProvider.GetTranslation("First select the element in the model and start the command. In the properties dialog that appears, you can select the parameter values. When all settings are done, close the dialog with the Apply button. The values are created in the parameters on the element, which are stored in the Revit guideline.");

                // Add the create Button for the settings
                var buttonData2 = new Autodesk.Revit.UI.PushButtonData("AIASettings",
                    "AIA.Editor\r\n" + JalriTix.Localizator.TranslationProvider.GetTranslation("Settings"),
                    AssemblyFullName,
                    typeof(AIAShowSettings).FullName);

                Autodesk.Revit.UI.PushButton b2 = panel.AddItem(buttonData2) as Autodesk.Revit.UI.PushButton;
                b2.ToolTip = JalriTix.Localizator.TranslationProvider.GetTranslation("Opens setting panel for AIA.Editor.");
                b2.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\BIMQ_maintainance.ico")));
                b2.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\BIMQ_maintainance.ico")));
                b2.SetContextualHelp(new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("AIAEditor.AIAEditorSettingsUrl")));
                b2.AvailabilityClassName = typeof(AIAShowPropertyWindow).FullName;
                // This assignment replaces the ToolTip set a few lines above, so this text is the
                // one shown.
                b2.ToolTip = JalriTix.Localizator.TranslationProvider.GetTranslation("In the AIA Editor Settings the guideline files for the element parameters, the shared parameter file and the possible classification parameters are defined.");

                // classifier command
                var buttonData3 = new Autodesk.Revit.UI.PushButtonData("AIAClassifier",
                    "AIA.Editor\r\n" + JalriTix.Localizator.TranslationProvider.GetTranslation("Classifier"),
                    AssemblyFullName,
                    typeof(AIAShowClassifierWindow).FullName);

                Autodesk.Revit.UI.PushButton b3 = panel.AddItem(buttonData3) as Autodesk.Revit.UI.PushButton;
                b3.ToolTip = JalriTix.Localizator.TranslationProvider.GetTranslation("Opens classifier panel for AIA.Editor.");
                b3.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\BIMQ_maintainance.ico")));
                b3.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\BIMQ_maintainance.ico")));
                b3.SetContextualHelp(new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("AIAEditor.AIAEditorClassifierUrl")));
                b3.AvailabilityClassName = typeof(AIAShowClassifierWindow).FullName;
                // As with the settings button, this later ToolTip assignment is the one that
                // stays.
                b3.ToolTip = JalriTix.Localizator.TranslationProvider.GetTranslation("In the AIA Editor Settings the guideline files for the element parameters, the shared parameter file and the possible classification parameters are defined.");

                // Help
                Autodesk.Revit.UI.PushButtonData buttonData4 = new Autodesk.Revit.UI.PushButtonData("HelpAIA",
                    JalriTix.Localizator.TranslationProvider.GetTranslation("Help\r\nAIAEditor"),
                    AssemblyFullName,
                    typeof(Help.AIAEditorHelpCommand).FullName);

                Autodesk.Revit.UI.PushButton b4 = panel.AddItem(buttonData4) as Autodesk.Revit.UI.PushButton;

                b4.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\info32.png")));
                b4.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\info32.png")));
                b4.ToolTip = JalriTix.Localizator.TranslationProvider.GetTranslation("Directs to the belmevex website for the AIA Editor help.");
                b4.SetContextualHelp(new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("AIAEditor.AIAHelpUrl")));

                // Dummy, needed to subscribe to the SelectionChanged-Event
                Autodesk.Revit.UI.PushButtonData dummyCmd = new Autodesk.Revit.UI.PushButtonData("Dummy_SelChanged",
                                    string.Format("X"),
                                    AssemblyFullName,
                                    typeof(AIADummyCmd).FullName);
                // Revit polls the availability class whenever it refreshes the ribbon state, for
                // example after a selection change. That polling is what makes
                // AIASelectionHandlingCmd run, while the button itself stays disabled.
                dummyCmd.AvailabilityClassName = typeof(AIASelectionHandlingCmd).FullName;
                panel.AddItem(dummyCmd);
            }
            catch (Exception e)
            {
                // Any failure shows only the exception message. Buttons added before the failure
                // stay on the panel, and the ones after it are missing.
                MessageBox.Show(e.Message);
            }
        }
    }
}
