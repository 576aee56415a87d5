using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Belmevex.Suite.RVT;
using Belmevex.Suite.RVT.Modules.Prefab.Base;
using Belmevex.Suite.RVT.Modules.Prefab.Calc.Updater;
using JalriTix.Calc.UI.DataStructure;
using JalriTix.Localizator;
using Xunit;
using CalcCommands = Belmevex.Suite.RVT.Modules.Prefab.Calc.Commands;

namespace Belmevex.Suite.Tests
{
    /// <summary>The Revit add-in (Belmevex.Suite.RVT), started once in this process as the Revit host starts it.</summary>
    [Collection("LicenseServer")]
    public class RvtPluginTests
    {
        /// <summary>The stand-in's application and UI objects are the host's to make (internal constructors).</summary>
        static T Host<T>(params object[] args) => (T)Activator.CreateInstance(typeof(T), BindingFlags.NonPublic | BindingFlags.Instance, null, args, null);

        /// <summary>
        /// Start-up happens once per process through this Lazy. RvtCalcPrivaRoTests reaches it by
        /// reflection under the name Started.
        /// </summary>
        static readonly Lazy<(Application app, UIControlledApplication ui)> Started = new Lazy<(Application, UIControlledApplication)>(() =>
        {
            // The add-in binds the shared parameters from Content beside JalriTix.Cad.Rme's folder, as loaded (the runner's shadow copy).
            var rme = typeof(JalriTix.Cad.Rme.Params.SharedParams).Assembly;
            string name = "Revit_Gemeinsame_Parameter_BuYL.txt", content = Path.Combine(Path.GetDirectoryName(rme.Location), "..", "Content");
            Directory.CreateDirectory(content);
            File.Copy(Path.Combine(Path.GetDirectoryName(new Uri(rme.CodeBase).LocalPath), "..", "Content", name), Path.Combine(content, name), true);
            // Revit's language is German, so start-up must pick DEU.
            var app = new Application { Language = LanguageType.German };
            var ui = Host<UIControlledApplication>(app, new AddInId(Guid.NewGuid()));
            new AddinInterface().OnStartup(ui);
            // The start-up language is recorded before switching to English, which the panel-name
            // assertions expect.
            startUpLanguage = TranslationProvider.LanguageCode;
            TranslationProvider.SetLanguage(TranslationProvider.English);
            return (app, ui);
        });

        static string startUpLanguage;

        /// <summary>A pipe 6096 mm long whose prefab length the Calc configuration doubles (automatically or not).</summary>
        static Document Open(bool autoCalculation)
        {
            // Each Open uses a new file in the temp folder, and the test deletes it after closing.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".rvt");
            File.WriteAllLines(file, new[]
            {
                "100\tLevel\tName=EG\tCategory=OST_Levels\tElevation=0",
                "101\tPipeType\tName=Steel",
                "110\tPipe\tCategory=OST_PipeCurves\tType=101\tLevel=100\tCurve=0,0,10;20,0,10\t@RBS_PIPE_DIAMETER_PARAM=0.164041994750656",
            });
            var doc = Started.Value.app.OpenDocumentFile(file);
            var configs = new ParameterCalculationConfigs { IsAutoCalculationOn = autoCalculation };
            var config = new CalculationConfig { ConfigName = "Double length", Category = "OST_PipeCurves", IsConfigOn = true };
            // The pipe is 20 ft long, so the formula gives ALG_PrefabLength = 40.
            config.Formulas.Add(new Formula { TargetParameter = "ALG_PrefabLength", Calculation = "[Length]*2", IsFormulaActive = true });
            configs.CalculationConfigs.Add(config);
            using (var t = new Transaction(doc, "config"))
            {
                t.Start();
                ProjectSettingsStorage.AddSettingsToStorage(doc, new Dictionary<string, string> { { "config", DataManager.CreateJSONStructure(configs) } });
                t.Commit();
            }
            // Saving and reopening lets the add-in's document-open handling load the stored
            // configuration.
            doc.SaveAs(file);
            doc.Close(false);
            return Started.Value.app.OpenDocumentFile(file);
        }

        [Fact]
        public void StartUpSetsTheLanguageRegistersTheUpdatersAndBuildsThePanels()
        {
            var ui = Started.Value.ui;

            Assert.Equal("DEU", startUpLanguage);
            var updaters = UpdaterRegistry.GetRegisteredUpdaterInfos().Select(u => u.UpdaterName).ToList();
            Assert.Contains("UpdaterVOBAreaDuct", updaters);
            Assert.Contains("VOBLengthPipeUpdater", updaters);
            Assert.Contains("CalcUpdater", updaters);
            Assert.Equal(new[] { "Pipe prefabrication", "Calc", "Duct prefabrication", "EIR Editor", "MEP Utils", "PfV Manager", "Help" }.Select(TranslationProvider.GetTranslation),
                ui.GetRibbonPanels("belmevex suite").Select(p => p.Name));
        }

        [Fact]
        public void OpenedDocumentGetsTheVOBParametersAndItsCalcConfigurationAndTheUpdatersRun()
        {
            var doc = Open(autoCalculation: true);
            var pipe = doc.GetElement(new ElementId(110));

            Assert.True(StaticDataStructureVM.ParameterCalculationConfigs.IsAutoCalculationOn);
            Assert.Equal("Double length", StaticDataStructureVM.ParameterCalculationConfigs.CalculationConfigs.Single().ConfigName);
            Assert.True(UpdaterRegistry.IsUpdaterEnabled(new CalcUpdater(Started.Value.ui.ActiveAddInId).GetUpdaterId()));
            using (var t = new Transaction(doc, "change"))
            {
                t.Start();
                // Any change to the pipe triggers the updaters. The comment is just a harmless
                // parameter to change.
                pipe.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).Set("changed");
                t.Commit();
            }
            // ALG_VOBLength is the pipe's own length of 20 ft.
            Assert.Equal(20, pipe.LookupParameter("ALG_VOBLength").AsDouble(), 6);
            Assert.Equal(40, pipe.LookupParameter("ALG_PrefabLength").AsDouble(), 6);
            // The document is closed first, since its file is deleted next.
            doc.Close(false);
            File.Delete(doc.PathName);
        }

        [Fact]
        public void LicensedCommandIsRefusedByTheGate()
        {
            var doc = Open(autoCalculation: false);
            string message = "";

            // Execute goes through the licence gate, unlike ExecuteImplementation.
            new CalcCommands.UpdateCmd().Execute(Host<ExternalCommandData>(new UIApplication(Started.Value.app)), ref message, new ElementSet());

            // The gate stopped the command, so ALG_PrefabLength stays 0.
            Assert.Equal(0, doc.GetElement(new ElementId(110)).LookupParameter("ALG_PrefabLength").AsDouble());
            doc.Close(false);
            File.Delete(doc.PathName);
        }
    }
}
