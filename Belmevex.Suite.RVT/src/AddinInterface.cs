/*
 * Revit add-in entry point: OnStartup sets up services and the "belmevex suite" ribbon tab, then
 * checks for a newer plugin version. OnShutdown undoes the startup registrations and returns
 * floating licenses. Startup runs Initialize before CreateRibbon, so IoC, localization and the
 * configuration file are ready before panel titles are translated and before the version check
 * reads app settings. Each stage catches and logs its own exceptions rather than passing them to
 * Revit. A failing step therefore skips the rest of its stage while the add-in still loads.
 */
using System;
using System.Reflection;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using JalriTix.Localizator;
using JalriTix.Rvt.AIA.Editor.UI;
using JalriTix.Web.Fetcher;
using Belmevex.Suite.RVT.Initial;
using Belmevex.Suite.RVT.Modules;
using Belmevex.Suite.RVT.Modules.AIA;
using Belmevex.Suite.RVT.Services;
using Belmevex.Suite.RVT.Utils;
using Serilog.Events;

namespace Belmevex.Suite.RVT
{
    public class AddinInterface : PluginBase, IExternalApplication
    {
        public Result OnShutdown(UIControlledApplication application)
        {
            // Undo the updater registration made in Initialize before anything else is released.
            DmuInitializer.UnregisterDmu(application);

            //Return floating license
            if (!LicenseService.ReturnLicenses())
            {
                TaskDialog.Show("License not found", "License could not be returned.");
            }

            LogService.Log("belmevex Suite closed successfully", LogEventLevel.Information);

            // Closing the log comes last so the shutdown messages above are still written.
            LogService.Close();
            
            return Result.Failed;
        }

        public Result OnStartup(UIControlledApplication application)
        {
            // Stays Succeeded on every path; startup failures are visible only in the log.
            Result result = Result.Succeeded;

            try
            {
                Initialize(application);

                CreateRibbon(application);

                new PluginVersion().CheckPluginVersion();

               LogService.Log("belmevex Suite initialized successfully", LogEventLevel.Information);
            }
            catch (Exception ex)
            {
                LogService.Log("belmevex Suite could not be initialized on startup. Reason: " + ex.Message, LogEventLevel.Error);
            }

            return result;
        }

        public void CreateRibbon(UIControlledApplication application)
        {
            try
            {

                // RibbonUtils.CreateDummyButton looks the tab up by this same string as its Id, so
                // both must stay equal.
                string tabName = "belmevex suite";
                application.CreateRibbonTab(tabName);

                // Panels are stored on ModuleManager before the module Ribbon objects below are
                // created, which is why this order matters. Titles are translated, so the
                // localizer from Initialize must already be set up.
                ModuleManager.PipeFabricationPanel = application.CreateRibbonPanel(tabName, TranslationProvider.GetTranslation("Pipe prefabrication"));
                ModuleManager.CalcPanel = application.CreateRibbonPanel(tabName, TranslationProvider.GetTranslation("Calc"));
                ModuleManager.PrivaroPanel = application.CreateRibbonPanel(tabName, TranslationProvider.GetTranslation("Duct prefabrication"));
                ModuleManager.AiaPanel = application.CreateRibbonPanel(tabName, TranslationProvider.GetTranslation("EIR Editor"));
                ModuleManager.MepUtilsPanel = application.CreateRibbonPanel(tabName, TranslationProvider.GetTranslation("MEP Utils"));
                ModuleManager.PfvPanel = application.CreateRibbonPanel(tabName, TranslationProvider.GetTranslation("PfV Manager"));
                ModuleManager.HelpPanel = application.CreateRibbonPanel(tabName, TranslationProvider.GetTranslation("Help"));


                // These constructors are run only for their effect on the shared panels; the
                // instances are discarded.
                _ = new Modules.Prefab.Ribbon();
                _ = new Modules.AIA.Ribbon();
                _ = new Modules.MepUtils.Ribbon();
                _ = new Modules.PfvManager.Ribbon();
                _ = new Modules.Help();

                // Visibility is applied only after every module has added its items.
                ModuleManager.SetPanelVisibilities();

            }
            catch (Exception e)
            {
                LogService.Log("An Error occured in method " + MethodBase.GetCurrentMethod()?.Name + ". Reason: " + e.Message, LogEventLevel.Error);
            }
        }

        private void Initialize(UIControlledApplication application)
        {
            try
            {
                // IoC comes first because ConfigurationsUtil, created at the end, resolves its
                // logger through it.
                IoC.Initialize();
                LocalizationInitializer.InitializeLocalizer(application);
                DmuInitializer.RegisterDmu(application);
                EventInitializer.RegisterEvents(application);
                ExternalEventInitializer.RegisterExternalEvents(application);
                DockablePanelInitializer.RegisterDockablePanels(application, AssemblyFullName);
                
                // Construction loads the add-in's .config file into the static
                // BelmevexSuiteConfigurations; GetAppSetting returns empty strings until this has
                // run.
                _ = new ConfigurationsUtil();
            }
            catch (Exception e)
            {
                LogService.Log("An Error occured in method " + MethodBase.GetCurrentMethod()?.Name + ". Reason: " + e.Message, LogEventLevel.Error);
            }
        }
    }
}
