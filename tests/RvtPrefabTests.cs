using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Belmevex.Suite.RVT.Modules.Prefab.DataHold;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using JalriTix.Cad.Rme.Hangers;
using JalriTix.Cad.Rme.JT;
using JalriTix.Cad.Rme.MEP.Vob;
using JalriTix.Cad.Rme.MEP.Vob.Prefabrication;
using JalriTix.Cad.Rme.Params;
using JalriTix.Excel.OpenXML;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Belmevex.Suite.Tests
{
    /// <summary>The Revit add-in's prefab module (Belmevex.Suite.RVT with JalriTix.Cad.Rme): VOB, prefab jobs and export, hangers, and its licence gate.</summary>
    public class RvtPrefabTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "RvtPrefabTests" + Guid.NewGuid().ToString("N"));
        const double Mm = 1 / 304.8;

        public RvtPrefabTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        static string Ft(double mm) => (mm * Mm).ToString("R", CultureInfo.InvariantCulture);

        /// <summary>
        /// A 10 ft pipe (110) of a heating system (111) ending in an elbow (112) whose insertion point lies 0.2 ft beyond
        /// the pipe's end and whose connector at the pipe names its Z length parameter (45 mm), a second pipe (113) beside
        /// it, a 400 x 300 duct (120) ending in a duct fitting (122), a plan view.
        /// </summary>
        string Model()
        {
            string file = Path.Combine(dir, "model.rvt");
            File.WriteAllLines(file, new[]
            {
                "100\tLevel\tName=EG\tCategory=OST_Levels\tElevation=0",
                "101\tPipeType\tName=Steel",
                "102\tPipingSystemType\tName=Heating",
                "103\tDuctType\tName=Rectangular",
                "104\tFamily\tName=Elbow\tCategory=OST_PipeFitting",
                "105\tFamilySymbol\tName=Standard\tCategory=OST_PipeFitting\tFamily=104",
                "106\tFamily\tName=Bend\tCategory=OST_DuctFitting",
                "107\tFamilySymbol\tName=90\tCategory=OST_DuctFitting\tFamily=106",
                $"110\tPipe\tCategory=OST_PipeCurves\tType=101\tLevel=100\tCurve=0,0,10;10,0,10\t@RBS_PIPE_DIAMETER_PARAM={Ft(50)}\t@RBS_PIPING_SYSTEM_TYPE_PARAM=102",
                "111\tPipingSystem\tName=Heating 1\tType=102",
                $"112\tFamilyInstance\tCategory=OST_PipeFitting\tType=105\tLevel=100\tPoint=10.2,0,10\tConnectors=10,0,10/-1,0,0/Z_Pipe;10.2,0,10.2/0,0,1\tPartType=Elbow\t@Z_Pipe:Length={Ft(45)}",
                $"113\tPipe\tCategory=OST_PipeCurves\tType=101\tLevel=100\tCurve=0,1,10;10,1,10\t@RBS_PIPE_DIAMETER_PARAM={Ft(50)}\t@RBS_PIPING_SYSTEM_TYPE_PARAM=102",
                $"120\tDuct\tCategory=OST_DuctCurves\tType=103\tLevel=100\tCurve=0,5,12;10,5,12\t@RBS_CURVE_WIDTH_PARAM={Ft(400)}\t@RBS_CURVE_HEIGHT_PARAM={Ft(300)}",
                "122\tFamilyInstance\tCategory=OST_DuctFitting\tType=107\tLevel=100\tPoint=10.5,5,12\tConnectors=10,5,12/-1,0,0;10.5,5,12.5/0,0,1\tPartType=Elbow",
                "130\tViewPlan\tName=EG\tCategory=OST_Views\tLevel=100\tViewType=FloorPlan",
            });
            return file;
        }

        /// <summary>The model with the VOB and prefab shared parameters bound, as the add-in binds them when a document opens.</summary>
        Document Open()
        {
            // SharedParams reads its file from Content beside the library's folder, as loaded (the runner's shadow copy).
            var rme = typeof(SharedParams).Assembly;
            string name = "Revit_Gemeinsame_Parameter_BuYL.txt", content = Path.Combine(Path.GetDirectoryName(rme.Location), "..", "Content");
            Directory.CreateDirectory(content);
            if (!File.Exists(Path.Combine(content, name)))
                File.Copy(Path.Combine(Path.GetDirectoryName(new Uri(rme.CodeBase).LocalPath), "..", "Content", name), Path.Combine(content, name));
            var app = new Application();
            var doc = app.OpenDocumentFile(Model());
            app.SharedParametersFilename = Path.Combine(dir, "user.txt");
            File.WriteAllText(app.SharedParametersFilename, "");
            using (var t = new Transaction(doc, "bind"))
            {
                t.Start();
                Assert.True(SharedParams.CreateJalriTixMEPVOBParameters(doc));
                t.Commit();
            }
            return doc;
        }

        static double Value(Document doc, int id, string parameter) => doc.GetElement(new ElementId(id)).LookupParameter(parameter).AsDouble();

        [Fact]
        public void VobLengthAndAreaAreCalculatedForPipesDuctsAndFittings()
        {
            // what the manual VOB commands hand the add-in's updaters: all pipes and ducts, all ducts and duct fittings
            var doc = Open();
            var addIn = new AddInId(Guid.NewGuid());
            using (var t = new Transaction(doc, "VOB"))
            {
                t.Start();
                new VOBLengthPipeUpdater(addIn, true).ExecuteLengthCalc(doc, new[] { 110, 113, 120 }.Select(i => new ElementId(i)).ToList());
                new UpdaterVOBAreaDuct(addIn, true).ExecuteAreaCalc(doc, new[] { 120, 122 }.Select(i => new ElementId(i)).ToList());
                t.Commit();
            }
            // on through the elbow to its insertion point; the pipe beside it has no fitting
            Assert.Equal(10.2, Value(doc, 110, SharedParams.m_VOBLength), 9);
            Assert.Equal(10, Value(doc, 113, SharedParams.m_VOBLength), 9);
            Assert.Equal(10.5, Value(doc, 120, SharedParams.m_VOBLength), 9);
            double perimeter = 2 * (400 + 300) * Mm;
            Assert.Equal(perimeter * 10, Value(doc, 120, SharedParams.m_VOBArea), 9);
            // the fitting: the joined duct's perimeter along its two legs of 0.5 ft
            Assert.Equal(perimeter * 1, Value(doc, 122, SharedParams.m_VOBArea), 9);
        }

        [Fact]
        public void PrefabJobIsSetOnTheSelectionAndReadBackForTheProject()
        {
            // after the jobs window (OK selects the job) and the pick of the pipes
            var doc = Open();
            PrefabricationJobs.Instance.SelectedPrefabJob = "Riser 1";
            PrefabricationHandler.SetPrefabJobParameters(doc, new[] { 110, 120 }.Select(i => doc.GetElement(new ElementId(i))).ToList());

            Assert.Equal("Riser 1", doc.GetElement(new ElementId(110)).get_Parameter(SharedParams.m_prefabJobGuid).AsString());
            Assert.Null(doc.GetElement(new ElementId(113)).get_Parameter(SharedParams.m_prefabJobGuid).AsString());
            // the add-in collects the project's jobs from its elements: the pipe's job is a pipe job
            DataHolder.GetPrefabJobsForCurrentProject(doc);
            var job = PrefabricationJobs.Instance.PrefabJobs.Single();
            Assert.Equal(("Riser 1", PrefabJobType.Pipes), (job.PrefabJobName, job.PrefabJobConfigType));

            // two unsaved projects (no path) each show their own jobs, and a job added to the second's list outlives a switch
            doc.Save();
            var unsaved = new[] { "Riser 2", "Riser 3" }.Select(name =>
            {
                var project = doc.Application.NewProjectDocument(doc.PathName);
                PrefabricationJobs.Instance.SelectedPrefabJob = name;
                PrefabricationHandler.SetPrefabJobParameters(project, new[] { 110, 120 }.Select(i => project.GetElement(new ElementId(i))).ToList());
                DataHolder.GetPrefabJobsForCurrentProject(project);
                Assert.Equal(name, PrefabricationJobs.Instance.PrefabJobs.Single().PrefabJobName);
                return project;
            }).ToList();
            PrefabricationJobs.Instance.PrefabJobs.Add(new PrefabJobModel { PrefabJobName = "Riser 4" });
            DataHolder.SavePreviousPrefabJobs("", unsaved[1].Title, unsaved[0]);
            DataHolder.GetPrefabJobsForCurrentProject(unsaved[0]);
            DataHolder.SavePreviousPrefabJobs("", unsaved[0].Title, unsaved[1]);
            DataHolder.GetPrefabJobsForCurrentProject(unsaved[1]);
            Assert.Equal(new[] { "Riser 3", "Riser 4" }, PrefabricationJobs.Instance.PrefabJobs.Select(j => j.PrefabJobName));
        }

        [Fact]
        public void PrefabExportWritesTheJobsPipesToExcelAndJson()
        {
            var doc = Open();
            var pipe = doc.GetElement(new ElementId(110));
            using (var t = new Transaction(doc, "VOB"))
            {
                t.Start();
                new VOBLengthPipeUpdater(new AddInId(Guid.NewGuid()), true).ExecuteLengthCalc(doc, new[] { pipe.Id }.ToList());
                t.Commit();
            }
            PrefabricationJobs.Instance.SelectedPrefabJob = "Riser 1";
            PrefabricationHandler.SetPrefabJobParameters(doc, new[] { pipe }.ToList());

            // ExportPrefabInfo after its folder dialog: the job's pipes as components, the Excel file and the JSON beside it
            var pipes = PrefabricationHandler.GetPrefabJobWrittenElements(doc, new ElementClassFilter(typeof(Pipe)), pipe.get_Parameter(SharedParams.m_prefabJobGuid));
            var components = pipes.Select(p => PrefabricationHandler.PipeToComponent(doc, p)).ToList();
            var excel = new PrefabExcelGenerator<Component>(dir);
            excel.CreateExcelFile(components, PrefabricationJobs.Instance.SelectedPrefabJob);
            PrefabModelHandler.WritePrefabModelToJson(components, Path.ChangeExtension(excel.FilePathGenerated, ".json"));

            var component = Assert.Single(components);
            // the elbow's Z length, read from the parameter that its connector at the pipe names, is taken off the VOB length
            Assert.Equal((3109, 50, "Heating", "Elbow && Standard[Z_Pipe]", 45.0, 0.0), (component.VOBLength, component.NominalDiameter, component.System, component.PipeFitting1, component.Z1, component.Z2));
            // the calculated prefab length is written back into the pipe
            Assert.Equal(3109 - 45, Value(doc, 110, SharedParams.m_prefabLength) / Mm, 6);
            using (var document = SpreadsheetDocument.Open(excel.FilePathGenerated, false))
            {
                var rows = document.WorkbookPart.WorksheetParts.Single().Worksheet.Descendants<Row>().ToList();
                Assert.Equal(2, rows.Count);
                Assert.Contains("Riser 1", rows[1].Elements<Cell>().Select(c => c.InlineString?.InnerText ?? c.CellValue?.Text));
            }
            var json = JArray.Parse(File.ReadAllText(Path.ChangeExtension(excel.FilePathGenerated, ".json")));
            Assert.Equal(pipe.UniqueId, (string)json.Single()["RevitId"]);
        }

        [Fact]
        public void HostRefusesThePrefabCommandsWhileTheVobUpdaterFollowsChanges()
        {
            // the add-in beside the test add-in, whose command changes the picked pipe
            string bin = AppDomain.CurrentDomain.BaseDirectory, manifest = Path.Combine(dir, "suite.addin"), saved = Path.Combine(dir, "saved.rvt");
            string App(string dll, string cls, string id) =>
                $"<AddIn Type=\"Application\"><Assembly>{Path.Combine(bin, dll)}</Assembly><FullClassName>{cls}</FullClassName><AddInId>{id}</AddInId></AddIn>";
            File.WriteAllText(manifest, "<RevitAddIns>" + App("Belmevex.Suite.RVT.dll", "Belmevex.Suite.RVT.AddinInterface", "6F1D2C3B-8A47-4E59-B0C1-2D3E4F5A6B7C")
                + App("RevitTestPlugin.dll", "RevitTestPlugin.Plugin", "6f1e2a3b-4c5d-4e6f-8a9b-0c1d2e3f4a5b") + "</RevitAddIns>");
            string commands = "Belmevex.Suite.RVT.Modules.Prefab.Prefabrication.Commands+HangersCmd Belmevex.Suite.RVT.Modules.Prefab.Prefabrication.Commands+PrefabricationExporterCmd RevitTestPlugin.MarkCommand";
            string args = $"\"{manifest}\" --open \"{Model()}\" --pick 110 {commands} --save \"{saved}\"";
            string output = HostProgram.Run("RevitHost.exe", args, dir).Output;

            // behind the gate the hanger command would first ask for the dummy boxes, the export report its failure
            Assert.Contains("Command: Belmevex.Suite.RVT.Modules.Prefab.Prefabrication.Commands+HangersCmd", output);
            Assert.DoesNotContain("Dummy Box Selection", output);
            Assert.DoesNotContain("Export issue", output);
            Assert.Contains("1 elements marked.", output);
            // the add-in bound the VOB parameters as the document opened; its updater measured the changed pipe
            var doc = new Application().OpenDocumentFile(saved);
            Assert.Equal(10.2, Value(doc, 110, SharedParams.m_VOBLength), 9);
            Assert.Equal(0, Value(doc, 113, SharedParams.m_VOBLength), 9);
        }

        [Fact]
        public void HangersStartOnTheDummyBoxWithTheStoredConfiguration()
        {
            var doc = new Application().OpenDocumentFile(Model());
            string[] lines =
            {
                "140\tFamily\tName=Profile bar\tCategory=OST_GenericModel", "141\tFamilySymbol\tName=41x41\tCategory=OST_GenericModel\tFamily=140",
                "142\tFamily\tName=Hanger\tCategory=OST_PipeAccessory", "143\tFamilySymbol\tName=Round\tCategory=OST_PipeAccessory\tFamily=142",
                // the dummy box round both pipes
                "150\tFamilyInstance\tName=Dummy box\tCategory=OST_GenericModel\tLevel=100\tPoint=5,0.5,9.5\tBox=4,-1,9.5;6,2,11",
            };
            File.AppendAllLines(doc.PathName, lines);
            doc = new Application().OpenDocumentFile(doc.PathName);
            // the hanger family configuration as the configurator stores it in the project, and reads it again
            string config = "{\"SelectedProfileBarFamilyId\":140,\"SelectedProfileBarFamilySymbolId\":141,\"SelectedRoundHangerFamilyId\":142,\"SelectedRoundHangerFamilySymbolId\":143}";
            new MyProjectSettingStorage(SettingsType.Hangers).WriteSettings(doc, config);
            doc.SaveAs(Path.Combine(dir, "configured.rvt"));
            doc = new Application().OpenDocumentFile(Path.Combine(dir, "configured.rvt"));
            Assert.Equal(config, new MyProjectSettingStorage(SettingsType.Hangers).ReadSettings(doc));
            Assert.Null(new MyProjectSettingStorage(SettingsType.PfVManager).ReadSettings(doc));
            var settings = JObject.Parse(config);
            GlobalSettingsHangers.Instance.SelectedProfileBarFamilyId = (int)settings["SelectedProfileBarFamilyId"];
            GlobalSettingsHangers.Instance.SelectedProfileBarFamilySymbolId = (int)settings["SelectedProfileBarFamilySymbolId"];
            GlobalSettingsHangers.Instance.SelectedRoundHangerFamilyId = (int)settings["SelectedRoundHangerFamilyId"];
            GlobalSettingsHangers.Instance.SelectedRoundHangerFamilySymbolId = (int)settings["SelectedRoundHangerFamilySymbolId"];
            Assert.True(GlobalSettingsHangers.Instance.Proceed());

            // after the pick of the box: both pipes clash with it, so a profile bar is placed first, then a hanger on each pipe
            var uidoc = new UIDocument(doc) { ActiveView = (View)doc.GetElement(new ElementId(130)) };
            var handler = new HangersHandler(uidoc) { SelectedDummyBoxes = { doc.GetElement(new ElementId(150)) } };
            Assert.Equal(new[] { 110, 113 }, handler.ClashDetector.DetectClashes(handler.SelectedDummyBoxes[0]).Select(e => e.Id.IntegerValue).OrderBy(i => i));
            var failure = Record.Exception(() => handler.StartPlacements());
            var bar = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single(f => f.GetTypeId().IntegerValue == 141);
            Assert.Equal("5 0.5 11", string.Join(" ", new[] { bar.Location is LocationPoint l ? l.Point : null }.Select(p => $"{p.X:0.#} {p.Y:0.#} {p.Z:0.#}")));
            // the hanger placement names a WPF message box, which fails whole under Mono
            Assert.IsType<FileNotFoundException>(failure);
        }
    }
}
