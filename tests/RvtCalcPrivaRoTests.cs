/*
 * Exercises the add-in's formula-calculation and duct prefabrication commands, both through the
 * host program and by calling their parts directly. Each instance works in its own temporary
 * folder. Dispose also deletes the Export.imp and Export.xml files that the export writes into the
 * fixed privaRo folder beside the export library. Command builds ExternalCommandData for direct
 * calls, and Run invokes a command's non-public ExecuteImplementation by reflection. Started
 * triggers the add-in's one-time start-up before commands that log. Mappers lists mapper processes
 * so that tests can tell newly started ones apart.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Belmevex.Suite.RVT.Modules.Prefab.Calc;
using JalriTix.Calc.UI.DataStructure;
using JalriTix.Cad.Mep.Manufacturer.Export;
using JalriTix.Cad.Rme.MEP.privaRo;
using JalriTix.Cad.Rme.Params;
using JalriTix.LogManager;
using JalriTix.Mathematics.Units;
using Xunit;
using PrivaRo = Belmevex.Suite.RVT.Modules.Prefab.privaRo.Commands;

namespace Belmevex.Suite.Tests
{
    /// <summary>The add-in's Calc and duct prefabrication (privaRo) panels, behind the licence gate.</summary>
    [Collection("LicenseServer")]
    public class RvtCalcPrivaRoTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "RvtCalcPrivaRo" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// CodeBase points at the build folder rather than at the loaded copy, so every export
        /// lands in one fixed folder that Dispose cleans.
        /// </summary>
        static readonly string Folder = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ExportManager).Assembly.CodeBase).LocalPath), "privaRo");

        public RvtCalcPrivaRoTests() { Directory.CreateDirectory(dir); }
        public void Dispose()
        {
            Directory.Delete(dir, true);
            foreach (string name in new[] { "Export.imp", "Export.xml" })
                File.Delete(Path.Combine(Folder, name));
        }

        /// <summary>
        /// Millimetres are divided by 304.8 to get feet, e.g. 1500 mm ≈ 4.9213 ft, formatted
        /// exactly and with a dot separator.
        /// </summary>
        static string Ft(double mm) => (mm / 304.8).ToString("R", CultureInfo.InvariantCulture);

        /// <summary>Two 400 x 300 ducts, 1500 and 3000 mm long, with the order state parameter.</summary>
        Document Open(Application app)
        {
            // Both ducts start with an empty order-state text and a Section number of 0, which the
            // formulas and the import later fill.
            string file = Path.Combine(dir, "plant.rvt");
            File.WriteAllLines(file, new[]
            {
                "100\tLevel\tName=EG\tCategory=OST_Levels\tElevation=0",
                "101\tDuctType\tName=Rectangular Duct",
                $"110\tDuct\tName=Rectangular Duct\tCategory=OST_DuctCurves\tType=101\tLevel=100\tCurve=0,0,10;{Ft(1500)},0,10\t@RBS_CURVE_WIDTH_PARAM={Ft(400)}\t@RBS_CURVE_HEIGHT_PARAM={Ft(300)}\t@ALG_OrderState:Text=\t@Section:Number=0",
                $"111\tDuct\tName=Rectangular Duct\tCategory=OST_DuctCurves\tType=101\tLevel=100\tCurve=0,5,10;{Ft(3000)},5,10\t@RBS_CURVE_WIDTH_PARAM={Ft(400)}\t@RBS_CURVE_HEIGHT_PARAM={Ft(300)}\t@ALG_OrderState:Text=\t@Section:Number=0",
            });
            return app.OpenDocumentFile(file);
        }

        /// <summary>
        /// ExternalCommandData has no public constructor, so reflection invokes the non-public one
        /// with a UIApplication wrapping the document's application.
        /// </summary>
        static ExternalCommandData Command(Document doc) =>
            (ExternalCommandData)Activator.CreateInstance(typeof(ExternalCommandData), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { new UIApplication(doc.Application) }, null);

        [Fact]
        public void HostRunsTheCalcAndPrivaRoCommandsOnlyToTheLicenceGate()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory, manifest = Path.Combine(dir, "suite.addin"), saved = Path.Combine(dir, "saved.rvt");
            // The manifest registers the add-in's application class from the build folder, so the
            // host loads it as an application add-in.
            File.WriteAllText(manifest, $"<RevitAddIns><AddIn Type=\"Application\"><Assembly>{Path.Combine(bin, "Belmevex.Suite.RVT.dll")}</Assembly><FullClassName>Belmevex.Suite.RVT.AddinInterface</FullClassName></AddIn></RevitAddIns>");
            string file = Path.Combine(dir, "bare.rvt");
            // This bare model has no order-state parameter. Because the commands stop at the
            // licence gate, the parameter must still be absent after saving.
            File.WriteAllLines(file, new[] { "101\tDuctType\tName=Rectangular Duct", "110\tDuct\tCategory=OST_DuctCurves\tType=101\tCurve=0,0,10;5,0,10" });
            // Nested command classes are written with +, the reflection form of a nested type
            // name.
            string commands = string.Join(" ", new[] { "Calc.Commands+UpdateCmd", "privaRo.Commands+privaRoCommandCreateParameters", "privaRo.Commands+privaRoCommandIMPXmlImport", "privaRo.Commands+privaRoCommandMapper" }.Select(c => "Belmevex.Suite.RVT.Modules.Prefab." + c));
            // Mapper processes running beforehand are recorded so the final check counts only
            // processes started during this run.
            var before = Mappers();
            string output = HostProgram.Run("RevitHost.exe", $"\"{manifest}\" --open \"{file}\" {commands} --save \"{saved}\"", dir).Output;

            // Reaching the last command shows that the host worked through the whole list.
            Assert.Contains("Command: Belmevex.Suite.RVT.Modules.Prefab.privaRo.Commands+privaRoCommandMapper", output);
            Assert.Null(new Application().OpenDocumentFile(saved).GetElement(new ElementId(110)).LookupParameter("ALG_OrderState"));
            // No new mapper process means the mapper command did not get past the gate.
            Assert.Empty(Mappers().Where(p => !before.Any(q => q.Id == p.Id)));
        }

        [Fact]
        public void AFormulaConfigurationStoredInTheDocumentComputesParameterValues()
        {
            var app = new Application();
            var doc = Open(app);
            string Mark(int id) => doc.GetElement(new ElementId(id)).get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString();
            // Bracketed names are parameters, with lengths in millimetres. For duct 110:
            // 400*300/1000 + 1500/1000 = 120 + 1.5 = 121.5. For duct 111: 120 + 3 = 123.
            var config = new CalculationConfig { Category = "OST_DuctCurves" };
            config.Formulas.Add(new Formula { TargetParameter = "Section", Calculation = "[Width]*[Height]/1000+[Length]/1000" });
            var configs = new ParameterCalculationConfigs();
            configs.CalculationConfigs.Add(config);
            // Storage writes need a transaction. Saving and closing then make the reopened
            // document read the configuration from the file.
            using (var t = new Transaction(doc, "store"))
            {
                t.Start();
                CommandHandler.WriteSettingsExtensibleStorage(doc, configs);
                t.Commit();
            }
            doc.Save();
            doc.Close(false);

            // As on document open: the stored configuration is read, then the update command applies it.
            doc = app.OpenDocumentFile(Path.Combine(dir, "plant.rvt"));
            // The update takes its configurations from this static view-model property, so the
            // property is loaded from storage first.
            StaticDataStructureVM.ParameterCalculationConfigs = CommandHandler.ReadJSONFromExtensibleStorage(doc, CommandHandler.configKey);
            CommandHandler.ApplyCalculations(Command(doc), new Belmevex.Tracker.LogManager());
            Assert.Equal(121.5, doc.GetElement(new ElementId(110)).LookupParameter("Section").AsDouble(), 6);
            Assert.Equal(123, doc.GetElement(new ElementId(111)).LookupParameter("Section").AsDouble(), 6);
            // a negative value keeps its sign: 121.5 - 200, then -78.5 - 200
            StaticDataStructureVM.ParameterCalculationConfigs.CalculationConfigs[0].Formulas[0] = new Formula { TargetParameter = "Section", Calculation = "[Section]-200" };
            CommandHandler.ApplyCalculations(Command(doc), new Belmevex.Tracker.LogManager());
            CommandHandler.ApplyCalculations(Command(doc), new Belmevex.Tracker.LogManager());
            Assert.Equal(-278.5, doc.GetElement(new ElementId(110)).LookupParameter("Section").AsDouble(), 6);

            // This formula names a parameter the ducts lack. The update reports the problem on the
            // console and leaves Mark unset.
            StaticDataStructureVM.ParameterCalculationConfigs.CalculationConfigs[0].Formulas[0] = new Formula { TargetParameter = "Mark", Calculation = "[Weight]*2" };
            var output = new StringWriter();
            // Standard output is captured because the missing-parameter message is written there.
            Console.SetOut(output);
            CommandHandler.ApplyCalculations(Command(doc), new Belmevex.Tracker.LogManager());
            // A real auto-flushing standard output is restored so later tests print normally
            // again.
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
            Assert.Contains("The parameter Weight is not exist", output.ToString());
            Assert.Null(Mark(110));
        }

        [Fact]
        public void DuctsExportToImpAndXmlAndTheXmlImportWritesTheOrderStateBack()
        {
            // The export's job dialog is WPF: the test collects the ducts as the worker does, then the worker's import runs.
            var doc = Open(new Application());
            var export = new ExportManager();
            // Both mapping managers use millimetres and en_US, which matches the L=1500 and L=3000
            // values expected in the IMP lines.
            export.MappingBuiltIn = new ManufacturerMappingManager(new UnitMillimeter(), MappingType.BuiltIn, null, "en_US");
            export.MappingUser = new ManufacturerMappingManager(new UnitMillimeter(), MappingType.User, null, "en_US");
            foreach (var id in new[] { 110, 111 })
            {
                var member = new MEPMemberCollectionObject();
                ParamprivaRoSupport.GetPrivaRoInformation(doc.GetElement(new ElementId(id)), ref member, SourceManufacturerEnum.RME);
                export.MepMemberCollection.Add(member);
            }
            export.MepMemberCollection.SortByPosition();
            export.MepMemberCollection.AddPositionNumber();
            var log = new LogDLG();
            // IMPXML writes Export.imp and Export.xml into Folder, and Dispose removes both.
            export.WriteExport(FileFormat.IMPXML, SourceManufacturerEnum.RME, ref log);

            string imp = File.ReadAllText(Path.Combine(Folder, "Export.imp"));
            // Each IMP line carries the element's UniqueId alongside its width, height and length
            // in millimetres.
            Assert.Contains($"KR;Rectangular duct;{doc.GetElement(new ElementId(110)).UniqueId};A=400;B=300;L=1500", imp);
            Assert.Contains($"KR;Rectangular duct;{doc.GetElement(new ElementId(111)).UniqueId};A=400;B=300;L=3000", imp);

            var command = Command(doc);
            // A project shown in centimetres hands centimetres to the mapping
            doc.GetUnits().SetFormatOptions(UnitType.UT_Length, new FormatOptions(DisplayUnitType.DUT_CENTIMETERS));
            var worker = new privaRoExportworker();
            // ExecuteImport is given an empty path, and it sets duct 111's order state to
            // CADexported.
            Assert.Equal(Result.Succeeded, worker.ExecuteImport(command, "", FileFormat.IMPXML, new Belmevex.Tracker.LogManager()));
            Assert.Equal("CADexported", doc.GetElement(new ElementId(111)).LookupParameter("ALG_OrderState").AsString());
            // The worker's private m_exportWorker field is read by reflection to check which unit
            // its built-in mapping used.
            var used = (ExportManager)typeof(privaRoExportworker).GetField("m_exportWorker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(worker);
            Assert.IsType<UnitCentimeter>(used.MappingBuiltIn.Unit);
        }

        /// <summary>Runs a command's work behind its licence gate.</summary>
        static Result Run(IExternalCommand command, ExternalCommandData data) =>
            (Result)command.GetType().GetMethod("ExecuteImplementation", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(command, new object[] { data, "", new ElementSet() });

        /// <summary>The add-in started once in this process (its services: the commands log through them).</summary>
        static void Started()
        {
            // Reading the Value property of this static field in RvtPluginTests triggers the
            // add-in's start-up; the returned value is discarded.
            var started = typeof(RvtPluginTests).GetField("Started", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            started.GetType().GetProperty("Value").GetValue(started);
        }

        [Fact]
        public void AttachParametersBindsThePrivaRoAndVobParameters()
        {
            Started();
            // SharedParams reads the shipped file from Content beside the library's folder, as loaded (the runner's shadow copy).
            var rme = typeof(SharedParams).Assembly;
            string name = "Revit_Gemeinsame_Parameter_BuYL.txt", content = Path.Combine(Path.GetDirectoryName(rme.Location), "..", "Content");
            Directory.CreateDirectory(content);
            // Overwriting is allowed, so a file left by an earlier run in the same runner does not
            // make the copy fail.
            File.Copy(Path.Combine(Path.GetDirectoryName(new Uri(rme.CodeBase).LocalPath), "..", "Content", name), Path.Combine(content, name), true);
            // An empty user shared-parameter file means every binding has to come from the shipped
            // file.
            var app = new Application { SharedParametersFilename = Path.Combine(dir, "user.txt") };
            File.WriteAllText(app.SharedParametersFilename, "");
            string file = Path.Combine(dir, "bare.rvt");
            File.WriteAllLines(file, new[] { "101\tDuctType\tName=Rectangular Duct", "110\tDuct\tCategory=OST_DuctCurves\tType=101\tCurve=0,0,10;5,0,10" });
            var doc = app.OpenDocumentFile(file);
            // Called past the gate, the create-parameters command adds the order-state and VOB
            // area parameters to the bare duct.
            Assert.Equal(Result.Succeeded, Run(new PrivaRo.privaRoCommandCreateParameters(), Command(doc)));
            Assert.NotNull(doc.GetElement(new ElementId(110)).LookupParameter("ALG_OrderState"));
            Assert.NotNull(doc.GetElement(new ElementId(110)).LookupParameter(SharedParams.m_VOBArea));
        }

        /// <summary>The running part-mapping programs (under Mono a program's process is Mono's, its command line names the program).</summary>
        static Process[] Mappers() => Process.GetProcesses().Where(p =>
        {
            // A process matches by its name, or by its /proc command line when the name is Mono's.
            // Any failure while reading a process, such as one that has already exited, counts as
            // not a mapper.
            try { return p.ProcessName.StartsWith("JalriTix.Cad.privaRo.Mapper") || File.ReadAllText($"/proc/{p.Id}/cmdline").Contains("JalriTix.Cad.privaRo.Mapper.exe"); }
            catch (Exception) { return false; }
        }).ToArray();

        [Fact]
        public void TheMapperStartsBesideTheAddin()
        {
            Started();
            // The runner loads each assembly from its own shadow copy: the program and its libraries go beside the add-in there.
            var addin = typeof(PrivaRo).Assembly;
            // The mapper program and two libraries are copied from the build folder to the folder
            // the add-in was loaded from, overwriting older copies.
            foreach (string file in new[] { "JalriTix.Cad.privaRo.Mapper.exe", "JalriTix.dll", "JalriTix.Localizator.Translation.dll" })
                File.Copy(Path.Combine(Path.GetDirectoryName(new Uri(addin.CodeBase).LocalPath), file), Path.Combine(Path.GetDirectoryName(addin.Location), file), true);
            var before = Mappers();
            Assert.Equal(Result.Succeeded, Run(new PrivaRo.privaRoCommandMapper(), Command(Open(new Application()))));
            var started = Mappers().Where(p => !before.Any(q => q.Id == p.Id)).ToList();
            // Exactly one new mapper process must appear, and it is killed so it does not keep
            // running after the test.
            Assert.Single(started);
            started[0].Kill();
        }
    }
}
