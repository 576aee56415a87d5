/*
 * Builds the Help section of the add-in's Revit ribbon and defines the external commands its
 * buttons run. The constructor passes ModuleManager.HelpPanel to CreateHelpRibbon. That method
 * adds an "Info" pulldown with release notes, machine info, feedback, EULA and a hidden update
 * entry, plus a standalone settings button. It then adds a separator and three disabled stacked
 * items, and finally calls ModuleManager.ListenLicenseService. Each button's PushButtonData names
 * the assembly and a nested command class, which Revit creates when the button is clicked. Most
 * commands open a URL read from app settings, some delegate to ModuleManager, and
 * OpenDemoFolderCmd opens a folder in Explorer.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalriTix.Localizator;
using Belmevex.Suite.RVT.Services;
using Belmevex.Suite.RVT.Utils;
using Belmevex.Tracker;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;
using static Belmevex.Suite.RVT.Services.IoC;

namespace Belmevex.Suite.RVT.Modules
{
    class Help : PluginBase
    {
        /// <summary>
        /// Static, so the pulldown stays reachable after the Help instance goes out of scope; it is
        /// null until CreateHelpRibbon runs and is replaced if that method runs again.
        /// </summary>
        internal static PulldownButton HelpGroup { get; set; }
        /// <summary>
        /// Holds the update entry, which is created hidden; other code can make it visible later
        /// only through this property, and it is null before CreateHelpRibbon runs.
        /// </summary>
        internal static PushButton ItemUpdate { get; set; }
        /// <summary>
        /// The ribbon is built as a side effect of construction, so ModuleManager.HelpPanel must
        /// already exist when a Help is created.
        /// </summary>
        internal Help()
        {
            CreateHelpRibbon(ModuleManager.HelpPanel);
        }

        internal void CreateHelpRibbon(RibbonPanel panel)
        {
            // "HelpGroupData" is the internal item name and "Info" the caption; unlike the button
            // captions below, this caption is not passed through TranslationProvider.
            PulldownButtonData HelpGroupData = new PulldownButtonData("HelpGroupData", "Info");

            // The "as" cast yields null if AddItem returns anything other than a PulldownButton,
            // and the next line would then throw a NullReferenceException.
            HelpGroup = panel.AddItem(HelpGroupData) as PulldownButton;


            // The icon path is the package root joined with a relative Content path, wrapped in an
            // absolute Uri so BitmapImage loads it from disk; the small and large images use the
            // same 32-pixel file.
            HelpGroup.Image = new BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\info32.png"), UriKind.Absolute));
            HelpGroup.LargeImage = new BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\info32.png"), UriKind.Absolute));


            #region HelpCommand Sys

            // Revit binds the button to the command by assembly name plus full type name; typeof
            // keeps that name in step if the nested class is renamed or moved.
            var aiEhelp = new PushButtonData("ReleaseNotes", "Release Notes", AssemblyFullName,
                  typeof(ReleaseNotesCommand).FullName);

            PushButton btnReleaseNotes = HelpGroup.AddPushButton(aiEhelp);
            // The English text is the lookup key for TranslationProvider, so changing the wording
            // here changes which translation is found.
            btnReleaseNotes.ToolTip = TranslationProvider.GetTranslation("Shows the release notes of belmevex Suite.");
            btnReleaseNotes.Image = new BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\\info32.png"), UriKind.Absolute));
            btnReleaseNotes.LargeImage = new BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\\info32.png"), UriKind.Absolute));
            // The contextual help (F1) URL comes from the same "Info.ReleaseNotesUrl" setting that
            // ReleaseNotesCommand opens, so both lead to the same page.
            btnReleaseNotes.SetContextualHelp(new ContextualHelp(
            ContextualHelpType.Url,
            ConfigurationsUtil.GetAppSetting("Info.ReleaseNotesUrl")));

            //Machine Info BTN
            var machineInfoDataBtn = new PushButtonData(
            "machineInfo",
            TranslationProvider.GetTranslation("Show machine/license\ninfo"),
            AssemblyFullName,
            typeof(MachineInfoCommand).FullName);

            PushButton machineInfoBtn = HelpGroup.AddPushButton(machineInfoDataBtn);
            machineInfoBtn.ToolTip = TranslationProvider.GetTranslation("Shows license information assigned on your machine.");
            machineInfoBtn.Image = new BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\\info32.png"), UriKind.Absolute));
            machineInfoBtn.LargeImage = new BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\\info32.png"), UriKind.Absolute));
            machineInfoBtn.SetContextualHelp(new ContextualHelp(
            ContextualHelpType.Url,
            ConfigurationsUtil.GetAppSetting("Info.MachineInfoUrl")));

            //Send Feedback BTN
            var sendFeedBackDataBtn = new PushButtonData(
            "sendFeedback",
            TranslationProvider.GetTranslation("Send Feedback"),
            AssemblyFullName,
            typeof(SendFeedBackCommand).FullName);

            PushButton sendFeedbackBtn = HelpGroup.AddPushButton(sendFeedBackDataBtn);
            sendFeedbackBtn.ToolTip = TranslationProvider.GetTranslation("Opens a form for a feedback or feature requests");
            sendFeedbackBtn.Image = new BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\\info32.png"), UriKind.Absolute));
            sendFeedbackBtn.LargeImage = new BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\\info32.png"), UriKind.Absolute));
            sendFeedbackBtn.SetContextualHelp(new ContextualHelp(
            ContextualHelpType.Url,
            ConfigurationsUtil.GetAppSetting("Info.SendFeedbackUrl")));


            // This button is added to the panel itself, not to the pulldown, so it appears beside
            // Info as its own ribbon item.
            var processDataBtn = new PushButtonData(
            "Process", TranslationProvider.GetTranslation("Tool\nSettings"),
            AssemblyFullName,
            typeof(SettingsCommand).FullName);

            // Same "as" cast pattern as for the pulldown; a null result would fail on the ToolTip
            // assignment.
            PushButton processBtn = panel.AddItem(processDataBtn) as PushButton;
            processBtn.ToolTip = TranslationProvider.GetTranslation("Tool visibility settings");
            processBtn.Image = new BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\\info32.png"), UriKind.Absolute));
            processBtn.LargeImage = new BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\\info32.png"), UriKind.Absolute));
            processBtn.SetContextualHelp(new ContextualHelp(
            ContextualHelpType.Url,
            ConfigurationsUtil.GetAppSetting("Info.ToolSettingsUrl")));




            //EULA Text BTN
            var openEula = new PushButtonData(
            "OpenEula",
            TranslationProvider.GetTranslation("License\nAgreement"),
            AssemblyFullName,
            typeof(OpenEulaCommand).FullName);

            PushButton eulaTxt = HelpGroup.AddPushButton(openEula);
            eulaTxt.ToolTip = TranslationProvider.GetTranslation("Opens the end user license agreement.");
            eulaTxt.Image = new BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\\info32.png"), UriKind.Absolute));
            eulaTxt.LargeImage = new BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\\info32.png"), UriKind.Absolute));
            eulaTxt.SetContextualHelp(new ContextualHelp(
            ContextualHelpType.Url,
            ConfigurationsUtil.GetAppSetting("Info.EulaUrl")));


            //Update BTN
            var updateData = new PushButtonData(
            "Update",
            TranslationProvider.GetTranslation("Update available"),
            AssemblyFullName,
            typeof(OpenUpdatesPageCmd).FullName);

            // Unlike the other entries, this one is kept in the static ItemUpdate property rather
            // than a local, so it can be reached after setup.
            ItemUpdate = HelpGroup.AddPushButton(updateData);
            ItemUpdate.ToolTip = TranslationProvider.GetTranslation("Opens the belmevex GmbH website for updates.");
            // Uses the info32notify icon instead of info32, which sets the update entry apart from
            // the others.
            ItemUpdate.Image = new BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\\info32notify.png"), UriKind.Absolute));
            ItemUpdate.LargeImage = new BitmapImage(new Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\\info32notify.png"), UriKind.Absolute));
            ItemUpdate.SetContextualHelp(new ContextualHelp(
            ContextualHelpType.Url,
            ConfigurationsUtil.GetAppSetting("Info.DownloadUrl")));
            // Hidden at creation; the pulldown shows it only after something sets
            // ItemUpdate.Visible to true.
            ItemUpdate.Visible = false;
            #endregion HelpCommand Sys

            #region Separator 
            // Separates the buttons above from the stacked items that follow.
            panel.AddSeparator();

            #region stacked Item Licence info
            // Three PushButtonData objects passed to AddStackedItems appear as three rows in one
            // column; each starts with the "  -  " caption. ToList turns the returned list into a
            // List so that ForEach can be used.
            List<RibbonItem> buttons = panel.AddStackedItems(
               new PushButtonData("lic0", "  -  ", AssemblyFullName, "HelpCommand"),
               new PushButtonData("lic1", "  -  ", AssemblyFullName, "HelpCommand"),
               new PushButtonData("lic2", "  -  ", AssemblyFullName, "HelpCommand")).ToList();

            // All three stacked items are disabled, so clicking them runs nothing.
            buttons.ForEach(l => l.Enabled = false);
            #endregion
            // Called last, after every item above has been added to the panel, with this
            // assembly's full name as its argument.
            ModuleManager.ListenLicenseService(AssemblyFullName); //Event
            #endregion
        }
        [Transaction(TransactionMode.Manual)]
        public class HelpCommand : IExternalCommand
        {
            /// <summary>
            /// Any exception, such as a null or unusable setting value, becomes the message text
            /// and Result.Failed, which Revit reports to the user instead of letting the exception
            /// escape.
            /// </summary>
            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                try
                {
                    Process.Start(HelpUrl);
                    return Result.Succeeded;
                }
                catch (Exception e)
                {
                    message = e.Message;
                    return Result.Failed;
                }
            }
            /// <summary>
            /// The initializer runs each time Revit creates the command, so a changed
            /// "Info.HelpUrl" setting is picked up on the next run.
            /// </summary>
            string HelpUrl { get; set; } = ConfigurationsUtil.GetAppSetting("Info.HelpUrl");
        }
        [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
        public class OpenEulaCommand : IExternalCommand
        {
            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                try
                {
                    Process.Start(EulaUrl);
                    return Result.Succeeded;
                }
                catch (Exception e)
                {
                    message = e.Message;
                    return Result.Failed;
                }
            }
            /// <summary>
            /// Reads the same "Info.EulaUrl" key that the EULA button uses for its contextual help.
            /// </summary>
            string EulaUrl { get; set; } = ConfigurationsUtil.GetAppSetting("Info.EulaUrl");
        }
        [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
        public class MachineInfoCommand : IExternalCommand
        {
            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                try
                {
                    // ModuleManager handles everything this command shows; this class only turns
                    // its exceptions into a Failed result.
                    ModuleManager.ShowMachineInfo();
                    return Result.Succeeded;
                }
                catch (Exception e)
                {
                    message = e.Message;
                    return Result.Failed;
                }
            }
        }
        [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
        public class SendFeedBackCommand : IExternalCommand
        {
            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                try
                {
                    // Same pattern as MachineInfoCommand: ModuleManager does the work and any
                    // exception becomes the message.
                    ModuleManager.SendFeedback();
                    return Result.Succeeded;
                }
                catch (Exception e)
                {
                    message = e.Message;
                    return Result.Failed;
                }
            }
        }
        [Transaction(TransactionMode.Manual)]
        public class SettingsCommand : IExternalCommand
        {
            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
            {

                try
                {
                    // Opens the tool visibility settings through ModuleManager; this is the
                    // command behind the standalone "Tool Settings" button.
                    ModuleManager.ShowVisibilitySettings();
                    return Result.Succeeded;
                }
                catch (Exception e)
                {
                    message = e.Message;
                    return Result.Failed;
                }
            }
        }

        [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
        public class ReleaseNotesCommand : IExternalCommand
        {
            /// <summary>
            /// Expression-bodied, so the setting is read on every access rather than once when the
            /// command is created, as the other URL properties are.
            /// </summary>
            private string ReleaseNotesUrl => ConfigurationsUtil.GetAppSetting("Info.ReleaseNotesUrl");

            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                try
                {
                    Process.Start(ReleaseNotesUrl);
                    return Result.Succeeded;
                }
                catch (Exception e)
                {
                    message = e.Message;
                    return Result.Failed;
                }
            }
        }

        [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
        public class PrefabSuiteHelpCommand : IExternalCommand
        {

            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                try
                {
                    Process.Start(PrefabSuiteHelpUrl);
                    return Result.Succeeded;
                }
                catch (Exception e)
                {
                    message = e.Message;
                    return Result.Failed;
                }
            }
            /// <summary>
            /// Reads a key from the "PrefabSuite" section instead of "Info", like the two help
            /// commands that follow with their own sections.
            /// </summary>
            string PrefabSuiteHelpUrl { get; set; } = ConfigurationsUtil.GetAppSetting("PrefabSuite.PrefabSuiteHelpUrl");
        }

        [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
        public class AIAEditorHelpCommand : IExternalCommand
        {
            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                try
                {
                    Process.Start(AIAHelpUrl);
                    return Result.Succeeded;
                }
                catch (Exception e)
                {
                    message = e.Message;
                    return Result.Failed;
                }
            }
            string AIAHelpUrl { get; set; } = ConfigurationsUtil.GetAppSetting("AIAEditor.AIAHelpUrl");
        }

        [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
        public class PfVManagerHelpCommand : IExternalCommand
        {
            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                try
                {
                    Process.Start(PfVHelpUrl);
                    return Result.Succeeded;
                }
                catch (Exception e)
                {
                    message = e.Message;
                    return Result.Failed;
                }
            }
            string PfVHelpUrl { get; set; } = ConfigurationsUtil.GetAppSetting("PfVManager.PfVHelpUrl");

        }
        [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
        public class OpenUpdatesPageCmd : IExternalCommand
        {
            /// <summary>
            /// Uses the same "Info.DownloadUrl" key as the update entry's contextual help.
            /// </summary>
            string UpdatesUrl { get; set; } = ConfigurationsUtil.GetAppSetting("Info.DownloadUrl");

            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                try
                {
                    Process.Start(UpdatesUrl);
                    return Result.Succeeded;
                }
                catch (Exception e)
                {
                    message = e.Message;
                    return Result.Failed;
                }
            }
        }

        [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
        public class OpenDemoFolderCmd : IExternalCommand
        {
            /// <summary>
            /// Appended to the content folder by plain string concatenation, so the value must
            /// start with a path separator: "C:\Addin" + "\Samples" gives "C:\Addin\Samples", while
            /// "Samples" alone would give "C:\AddinSamples".
            /// </summary>
            string SamplesFolder { get; set; } = ConfigurationsUtil.GetAppSetting("Info.SamplesSubFolder");
            /// <summary>
            /// Resolved from the IoC container on each access, so the logger is looked up only when
            /// something is logged.
            /// </summary>
            protected ILogManager LogService => Get<ILogManager>();

            public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
            {
                try
                {
                    // If the folder does not exist, OpenFolder does nothing and the command still
                    // returns Succeeded.
                    OpenFolder(GetContentFolder() + SamplesFolder);
                    return Result.Succeeded;
                }
                catch (Exception e)
                {
                    // Failures here are logged at Error level instead of being written to message,
                    // so Revit gets Result.Failed with the message left unchanged.
                    LogService.Log("Open sample folder failed " + e.Message, LogEventLevel.Error);
                    return Result.Failed;
                }
            }

            private string GetContentFolder()
            {
                // CodeBase is a file URI for the assembly, and its path is escaped, so a folder
                // written as "My%20Tools" in the URI is turned back into "My Tools" by
                // UnescapeDataString before the directory part is taken.
                var uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                return (Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path)));
            }

            private void OpenFolder(string folderPath)
            {
                if (Directory.Exists(folderPath))
                {
                    // Explorer is started with the folder path as its argument, which opens a
                    // window on that folder; this only happens after the existence check.
                    var processInfo = new ProcessStartInfo { Arguments = folderPath, FileName = "explorer.exe" };
                    Process.Start(processInfo);
                }
            }
        }


    }
}
