/*
 * Builds the Revit ribbon controls for the prefab module when a Ribbon instance is constructed,
 * filling three panels taken from ModuleManager with pulldowns, stacked pairs and push buttons.
 * Each button built directly here gets a PushButtonData that names the assembly and the command
 * class's full name, so Revit loads and runs that class when the button is clicked. Captions and
 * tooltips go through TranslationProvider, help links are app settings read by ConfigurationsUtil,
 * and icons load from a Content folder under the root package path derived from AssemblyPath.
 * Ribbon items appear in the order they are added to a panel, so the order of the calls sets the
 * visible layout.
 */
using Autodesk.Revit.UI;
using static Belmevex.Suite.RVT.Modules.Prefab.Calc.Commands;
using static Belmevex.Suite.RVT.Modules.Prefab.privaRo.Commands;
using static Belmevex.Suite.RVT.Modules.Prefab.Prefabrication.Commands;
using static Belmevex.Suite.RVT.Modules.Prefab.VOB.Commands;
using Belmevex.Suite.RVT.Services;
using Belmevex.Suite.RVT.Utils;
using LicenseManagement.ApiClient.Module;
using JalriTix.Localizator;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Module = LicenseManagement.ApiClient.Module.Module;

namespace Belmevex.Suite.RVT.Modules.Prefab
{
    /// <summary>
    /// The constructor builds the whole ribbon, so the attribute decides when these panels appear
    /// at all. A failure in one Create method does not stop the others, except in
    /// CreateprivaRoRibbon, which has no catch of its own.
    /// </summary>
    [Module(Module.prefabsuite)]
    class Ribbon : PluginBase
    {
        /// <summary>
        /// On the pipe fabrication panel the layout comes out as the VOB pulldown, then the hanger
        /// buttons, then the pipe prefab buttons, split by the two separators; the calc and privaRo
        /// groups each get their own panel.
        /// </summary>
        internal Ribbon()
        {

            CreateVOBRibbon(ModuleManager.PipeFabricationPanel);
            // The separators are added here and not inside the Create methods, so each is still
            // placed even when the method before it failed and showed its dialog.
            ModuleManager.PipeFabricationPanel.AddSeparator();
            CreateHangerRibbon(ModuleManager.PipeFabricationPanel);
            ModuleManager.PipeFabricationPanel.AddSeparator();
            CreatePipePrefabRibbon(ModuleManager.PipeFabricationPanel);
            CreateCalcRibbon(ModuleManager.CalcPanel);
            // This call runs last, so if it throws, the pipe fabrication and calc panels are
            // already filled when the exception leaves the constructor.
            CreateprivaRoRibbon(ModuleManager.PrivaroPanel);

        }

        /// <summary>
        /// Adds one pulldown holding the VOB settings, length and area commands, in that order,
        /// since AddPushButton appends each button below the previous one.
        /// </summary>
        internal void CreateVOBRibbon(RibbonPanel panel)
        {
            try
            {
                // These constants become the item names of the pushbuttons; Revit identifies
                // ribbon items by name, so they must not repeat within the same container.
                const string SETTINGS_NAME = "Settings";
                const string VOBLENGTH_NAME = "VOBlength";
                const string VOBAREA_NAME = "VOBarea";

                // pulldown containing options for naming and setting.
                var buttonData = new PulldownButtonData("PullDownGroupVOB", TranslationProvider.GetTranslation("VOB Utils"));
                // The as cast gives null if AddItem returns something other than a PulldownButton;
                // the next line would then throw a NullReferenceException, which the catch below
                // turns into the dialog.
                var pulldownButton = panel.AddItem(buttonData) as PulldownButton;

                // Path.Combine puts the Content folder under the root package folder; the Uri is
                // requested as absolute, so a relative root path makes the Uri constructor throw
                // UriFormatException, which also ends in the catch. Here the small and large image
                // use the same file.
                pulldownButton.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\maintainance.ico"), UriKind.Absolute));
                pulldownButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\maintainance.ico"), UriKind.Absolute));

                // The caption is the literal VOB, a line break, then the translated word, giving a
                // two-line label where only the second line is translated. AssemblyFullName and
                // the command type's full name tell Revit which assembly and class to load on
                // click.
                var pushbutton1DataSetting = new PushButtonData(SETTINGS_NAME, "VOB" + Environment.NewLine + TranslationProvider.GetTranslation("Settings"), AssemblyFullName, typeof(VOBSettingsCommand).FullName);
                var pushbutton1Setting = pulldownButton.AddPushButton(pushbutton1DataSetting);
                pushbutton1Setting.ToolTip = TranslationProvider.GetTranslation("Controls the settings for the VOB tools.");
                pushbutton1Setting.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\maintainance_16.ico"), UriKind.Absolute));
                pushbutton1Setting.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\maintainance_16.ico"), UriKind.Absolute));
                // The setting value is passed to ContextualHelp as it comes back from
                // GetAppSetting; this method does not check it before use.
                pushbutton1Setting.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PrefabSuite.VOBSettingsUrl")));


                var pushbutton1DataLength = new PushButtonData(VOBLENGTH_NAME, "VOB" + Environment.NewLine + TranslationProvider.GetTranslation("length calculation"), AssemblyFullName, typeof(VOBLengthManual).FullName);
                var pushbutton1Length = pulldownButton.AddPushButton(pushbutton1DataLength);
                pushbutton1Length.ToolTip = TranslationProvider.GetTranslation("Calculate the VOB length for straight curves.");
                pushbutton1Length.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\RME.VOBmit rohr2_16.ico"), UriKind.Absolute));
                pushbutton1Length.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\RME.VOBmit rohr2_16.ico"), UriKind.Absolute));
                pushbutton1Length.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PrefabSuite.VOBLength")));


                var pushbutton1DataArea = new PushButtonData(VOBAREA_NAME, "VOB" + Environment.NewLine + TranslationProvider.GetTranslation("area calculation"), AssemblyFullName, typeof(VOBAreaManual).FullName);
                var pushbutton1Area = pulldownButton.AddPushButton(pushbutton1DataArea);
                pushbutton1Area.ToolTip = TranslationProvider.GetTranslation("Calculate the VOB area for ducts and fittings");
                pushbutton1Area.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\RME.VOBmit Luftkanal_16.ico"), UriKind.Absolute));
                pushbutton1Area.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\RME.VOBmit Luftkanal_16.ico"), UriKind.Absolute));
                pushbutton1Area.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PrefabSuite.VOBAreaUrl")));
            }
            catch (Exception)
            {
                // Any exception in the block lands here, so buttons added before the failing step
                // stay in the pulldown while the later ones are missing, and the exception's
                // details are not shown to the user.
                TaskDialog.Show("Prefab Suite", "The ribbon could not be created.");
            }
        }

        /// <summary>
        /// Both hanger buttons are created through the CreateBetaCommand helper and share one icon
        /// file name and one help setting key.
        /// </summary>
        private void CreateHangerRibbon(RibbonPanel panel)
        {
            try
            {
                // The caption uses an interpolated Environment.NewLine to split the label over two
                // lines, three for the second button; the helper receives the bare icon file name,
                // not a built path as the other methods use.
                CreateBetaCommand("PrefabHangers", $"Place{Environment.NewLine}Hangers",
                 "Place the Hangers", typeof(HangersCmd), "maintainance.ico", ConfigurationsUtil.GetAppSetting("PrefabSuite.HangersUrl"), panel);
                CreateBetaCommand("PrefabHangerConfigurations", $"Hangers{Environment.NewLine}Configure{Environment.NewLine}Families",
                 "Configure families for hanger placements", typeof(HangersFamilyConfiguratorCmd), "maintainance.ico", ConfigurationsUtil.GetAppSetting("PrefabSuite.HangersUrl"), panel);
            }
            catch (Exception)
            {
                TaskDialog.Show("Prefab Suite", "The ribbon for hanger could not be created.");
            }
        }

        /// <summary>
        /// Adds one import button through CreateBetaCommand and three buttons through
        /// CreateCommand, all directly on the panel passed in, which in the constructor follows the
        /// second separator.
        /// </summary>
        internal void CreatePipePrefabRibbon(RibbonPanel panel)
        {
            try
            {

                // The import command type is written with its Prefabrication namespace as well,
                // matching the three calls below.
                CreateBetaCommand("PipeImport", $"Import{Environment.NewLine}Pipes",
                   "Imports pipes from IFC file to Revit", typeof(Prefabrication.Commands.ImportIfcPipesCmd), "excelexport_tiny.png", ConfigurationsUtil.GetAppSetting("PrefabSuite.IFCimportUrl"), panel);
                // The Prefabrication namespace is spelled out because a command class of the same
                // short name exists in the privaRo namespace, which is also imported.
                CreateCommand("PrefabJobs", $"PrefabJobs{Environment.NewLine}for Pipes",
                   "Configures PrefabJobs.", typeof(Prefabrication.Commands.PrefabJobsConfigurationCmd), "maintainance.ico", ConfigurationsUtil.GetAppSetting("PrefabSuite.PrefabJobsUrl"), panel);
                CreateCommand("PrefabExport", $"Prefabrication{Environment.NewLine}Export",
                   "Exports MEP element information to prefabricate.", typeof(Prefabrication.Commands.PrefabricationExporterCmd), "excelexport_tiny.png", ConfigurationsUtil.GetAppSetting("PrefabSuite.PrefabExportUrl"), panel);
                CreateCommand("PrefabCutter", $"Prefabrication{Environment.NewLine}Cutter",
                 "Exports MEP element information to prefabricate.", typeof(Prefabrication.Commands.PrefabCutterCmd), "excelexport_tiny.png", ConfigurationsUtil.GetAppSetting("PrefabSuite.PrefabCutterUrl"), panel);
            }
            catch (Exception)
            {
                TaskDialog.Show("Prefab Suite", "The ribbon for pipe prefab could not be created.");
            }
        }

        /// <summary>
        /// Places the configuration and update buttons as one stacked pair, so both share a single
        /// column of the calc panel, configuration first.
        /// </summary>
        internal void CreateCalcRibbon(RibbonPanel panel)
        {
            try
            {
                // Unlike the other methods, the assembly handed to PushButtonData here is the file
                // location of the executing assembly, while the icon paths below are still built
                // from AssemblyPath.
                var assemblyPath = Assembly.GetExecutingAssembly().Location;

                const string CONFIG_NAME = "Configuration";
                const string UPDATE_NAME = "Update";

                var configData = new PushButtonData(
                    CONFIG_NAME,
                    TranslationProvider.GetTranslation("Configuration"),
                    assemblyPath,
                    typeof(FormulaConfigurationCmd).FullName);
                var updateData = new PushButtonData(
                    UPDATE_NAME,
                    TranslationProvider.GetTranslation("Update"),
                    assemblyPath,
                    typeof(UpdateCmd).FullName);

                // AddStackedItems returns the created ribbon items; the two lookups below find
                // them again by the Name taken from the constants, so those names must stay in
                // step with the data objects above.
                var stackedItems = panel.AddStackedItems(configData, updateData);

                // FirstOrDefault with the as cast yields null if no item has that name or it is
                // not a PushButton; the next assignment would then throw into the catch.
                var configButton = stackedItems.FirstOrDefault(x => x.Name == CONFIG_NAME) as PushButton;
                // Revit asks the CommandVisibility class whether the button is enabled in the
                // current context, so that type must implement IExternalCommandAvailability; the
                // update button uses the same class.
                configButton.AvailabilityClassName = typeof(CommandVisibility).FullName;
                configButton.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\maintainance_16.ico"), UriKind.Absolute));
                configButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\maintainance_16.ico"), UriKind.Absolute));
                configButton.ToolTip = TranslationProvider.GetTranslation("Configures Formulas and save them in project.");
                configButton.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PrefabSuite.CalcConfigurationUrl")));

                var updateButton = stackedItems.FirstOrDefault(x => x.Name == UPDATE_NAME) as PushButton;
                updateButton.AvailabilityClassName = typeof(CommandVisibility).FullName;
                // The update button uses a PNG icon, while the configuration button uses the small
                // ICO file.
                updateButton.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\refresh-button_16.png"), UriKind.Absolute));
                updateButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\refresh-button_16.png"), UriKind.Absolute));
                updateButton.ToolTip = TranslationProvider.GetTranslation("Apply configurations to model manually.");
                updateButton.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PrefabSuite.CalcUpdateUrl")));
            }
            catch (Exception)
            {
                TaskDialog.Show("Prefab Suite", "The ribbon for calc could not be created.");
            }
        }
        /// <summary>
        /// Builds, in panel order, the Mapping pulldown with three commands, the duct PrefabJobs
        /// button, the Export/Import pulldown with four commands, and the help button.
        /// </summary>
        internal void CreateprivaRoRibbon(RibbonPanel panel)
        {

            // Attach Parameters
            const string ATTACH_NAME = "AttachParameters";

            // Mapper
            const string MAPPER_NAME = "privaRoMapper";

            const string MAPPING_NAME = "privaRoMappingHelper";

            // pulldown containing options for naming and setting.
            var ekbuttonData = new PulldownButtonData("PullDownGroupprivaRoMap", TranslationProvider.GetTranslation("Mapping"));
            // With no try block in this method, a null from this cast or any failed icon load
            // propagates out to the constructor instead of showing a dialog.
            var pulldownButtonek = panel.AddItem(ekbuttonData) as PulldownButton;

            pulldownButtonek.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\Revit_Mapping_klein.png"), UriKind.Absolute));
            pulldownButtonek.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\Revit_Mapping_klein.png"), UriKind.Absolute));


            // The mapper's small image is the _16 file and its large image the klein file, whereas
            // the pulldown itself uses the klein file for both.
            var pushbutton1DataMAPPER = new PushButtonData(MAPPER_NAME, TranslationProvider.GetTranslation("Part Mapper"), AssemblyFullName, typeof(privaRoCommandMapper).FullName);
            var pushbutton1MAPPER = pulldownButtonek.AddPushButton(pushbutton1DataMAPPER);
            pushbutton1MAPPER.ToolTip = TranslationProvider.GetTranslation("Creates and edits mappings for elements");
            pushbutton1MAPPER.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\Revit_Part_Mapper_16.png"), UriKind.Absolute));
            pushbutton1MAPPER.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\Revit_Part_Mapper_klein.png"), UriKind.Absolute));
            pushbutton1MAPPER.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PrefabSuite.privaRoElementMapperUrl")));
            // The command class is also given as the availability class, so privaRoCommandMapper
            // must implement IExternalCommandAvailability as well as being the command; every
            // privaRo pulldown button below follows the same pattern.
            pushbutton1MAPPER.AvailabilityClassName = typeof(privaRoCommandMapper).FullName;

            var pushbutton1DataMAPPING = new PushButtonData(MAPPING_NAME, TranslationProvider.GetTranslation("Mapping Helper"), AssemblyFullName, typeof(privaRoCommandMappingHelper).FullName);
            var pushbutton1MAPPING = pulldownButtonek.AddPushButton(pushbutton1DataMAPPING);
            pushbutton1MAPPING.ToolTip = TranslationProvider.GetTranslation("Shows the parameters for the selected element");
            pushbutton1MAPPING.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\Revit_Mapping_16.png"), UriKind.Absolute));
            pushbutton1MAPPING.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\Revit_Mapping_klein.png"), UriKind.Absolute));
            pushbutton1MAPPING.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PrefabSuite.privaRoMappingHelperUrl")));
            pushbutton1MAPPING.AvailabilityClassName = typeof(privaRoCommandMappingHelper).FullName;

            // The attach button is added last in the Mapping pulldown and reads the same help
            // setting key as the Part Mapper.
            var pushbutton1DataATTACH = new PushButtonData(ATTACH_NAME, TranslationProvider.GetTranslation("Attach Parameters"), AssemblyFullName, typeof(privaRoCommandCreateParameters).FullName);
            var pushbutton1ATTACH = pulldownButtonek.AddPushButton(pushbutton1DataATTACH);
            pushbutton1ATTACH.ToolTip = TranslationProvider.GetTranslation("Creates privaRo Parameters on related elements");
            pushbutton1ATTACH.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\JalriTix.Cad.Rme.privaRoAttachParameters_16.png"), UriKind.Absolute));
            pushbutton1ATTACH.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\JalriTix.Cad.Rme.privaRoAttachParameters.png"), UriKind.Absolute));
            pushbutton1ATTACH.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PrefabSuite.privaRoElementMapperUrl")));
            pushbutton1ATTACH.AvailabilityClassName = typeof(privaRoCommandCreateParameters).FullName;

            // „Prefabjobs for Ducts“

            const string PREFABJOB_NAME = "PrefabJobs";


            // The translation key includes Environment.NewLine, so the translation table must
            // contain the same line break for a match. The privaRo namespace is written out to
            // avoid clashing with the pipe PrefabJobsConfigurationCmd.
            var pushbutton2Data = new PushButtonData(PREFABJOB_NAME, TranslationProvider.GetTranslation($"PrefabJobs{Environment.NewLine}for Ducts"), AssemblyFullName, typeof(privaRo.Commands.PrefabJobsConfigurationCmd).FullName);
            // Added straight to the panel, this button sits between the two pulldowns, and unlike
            // the pulldown buttons it gets no AvailabilityClassName.
            var pushbutton2 = panel.AddItem(pushbutton2Data) as PushButton;
            pushbutton2.ToolTip = TranslationProvider.GetTranslation("Configures PrefabJobs.");
            pushbutton2.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\maintainance.ico"), UriKind.Absolute));
            pushbutton2.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\maintainance.ico"), UriKind.Absolute));
            pushbutton2.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PrefabSuite.privaRoPrefabJobsUrl")));
            // „privaRo Import/Export“
            var buttonData2 = new PulldownButtonData("PullDownGroupprivaRoExportImport", "privaRo" + Environment.NewLine + "Export/Import");
            var pulldownButtonek2 = panel.AddItem(buttonData2) as PulldownButton;


            pulldownButtonek2.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\Revit_Export_klein.png"), UriKind.Absolute));
            pulldownButtonek2.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\Revit_Export_klein.png"), UriKind.Absolute));


            // Each of the four export and import buttons passes its whole two-line caption, line
            // break included, as the translation key, so the translation entries must hold the
            // same break to match.
            var pushbutton3Data = new PushButtonData("Export IMP", TranslationProvider.GetTranslation("Export RME" + Environment.NewLine + "to IMP"), AssemblyFullName, typeof(privaRoCommandIMP).FullName);
            var pushbutton3 = pulldownButtonek2.AddPushButton(pushbutton3Data);
            pushbutton3.ToolTip = TranslationProvider.GetTranslation("Exports rectangular ducts to the ordering / fabrication software privaRo + winKlimaX.");
            pushbutton3.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\Revit_Export_klein.png"), UriKind.Absolute));
            pushbutton3.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\Revit_Export_klein.png"), UriKind.Absolute));
            pushbutton3.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PrefabSuite.privaRoRmeToImpExportUrl")));
            pushbutton3.AvailabilityClassName = typeof(privaRoCommandIMP).FullName;

            var pushbutton4Data = new PushButtonData("Export RME XML", TranslationProvider.GetTranslation("Export RME" + Environment.NewLine + "to Xml"), AssemblyFullName, typeof(privaRoCommandIMPXmlExportRME).FullName);
            var pushbutton4 = pulldownButtonek2.AddPushButton(pushbutton4Data);
            pushbutton4.ToolTip = TranslationProvider.GetTranslation("Exports rectangular ducts from RME to the ordering / fabrication software privaRo + winKlimaX.");
            pushbutton4.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\Revit_Export_klein.png"), UriKind.Absolute));
            pushbutton4.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\Revit_Export_klein.png"), UriKind.Absolute));
            pushbutton4.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PrefabSuite.privaRoRmeToXmlExportUrl")));
            pushbutton4.AvailabilityClassName = typeof(privaRoCommandIMPXmlExportRME).FullName;

            // The FAB export differs from the RME XML export above only in command class, caption,
            // tooltip and help key; both reuse the same export icon.
            var pushbutton5Data = new PushButtonData("Export FAB XML", TranslationProvider.GetTranslation("Export FAB" + Environment.NewLine + "to Xml"), AssemblyFullName, typeof(privaRoCommandIMPXmlExportFAB).FullName);
            var pushbutton5 = pulldownButtonek2.AddPushButton(pushbutton5Data);
            pushbutton5.ToolTip = TranslationProvider.GetTranslation("Exports rectangular ducts from FAB to the ordering / fabrication software privaRo + winKlimaX.");
            pushbutton5.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\Revit_Export_klein.png"), UriKind.Absolute));
            pushbutton5.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\Revit_Export_klein.png"), UriKind.Absolute));
            pushbutton5.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PrefabSuite.privaRoFabToXmlExportUrl")));
            pushbutton5.AvailabilityClassName = typeof(privaRoCommandIMPXmlExportFAB).FullName;

            // The import button is the only item in this pulldown with the import icon; the three
            // exports share the export icon that the pulldown also shows.
            var pushbutton6Data = new PushButtonData("Import XML", TranslationProvider.GetTranslation("Import from" + Environment.NewLine + "Xml"), AssemblyFullName, typeof(privaRoCommandIMPXmlImport).FullName);
            var pushbutton6 = pulldownButtonek2.AddPushButton(pushbutton6Data);
            pushbutton6.ToolTip = TranslationProvider.GetTranslation("Imports results from ordering / fabrication software privaRo + winKlimaX and updates status.");
            pushbutton6.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\Revit_Import_klein.png"), UriKind.Absolute));
            pushbutton6.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\Revit_Import_klein.png"), UriKind.Absolute));
            pushbutton6.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PrefabSuite.privaRoImportFromXmlUrl")));
            pushbutton6.AvailabilityClassName = typeof(privaRoCommandIMPXmlImport).FullName;
            // privaRo help
            var pushbutton2HELPData = new PushButtonData("PrefabHelp", TranslationProvider.GetTranslation("Help" + Environment.NewLine + "PrefabSuite"), AssemblyFullName, typeof(Help.PrefabSuiteHelpCommand).FullName);
            var pushbutton2HELP = panel.AddItem(pushbutton2HELPData) as PushButton;
            pushbutton2HELP.ToolTip = TranslationProvider.GetTranslation("Directs to the belmevex website for the PrefabSuite help.");
            pushbutton2HELP.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\info32.png"), UriKind.Absolute));
            pushbutton2HELP.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(GetRootPackagePath(AssemblyPath), "Content\\info32.png"), UriKind.Absolute));
            pushbutton2HELP.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, ConfigurationsUtil.GetAppSetting("PrefabSuite.privaRoHelpUrl")));
        }
    }
}
