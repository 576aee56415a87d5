using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Belmevex.Suite.RVT.Modules.AIA;
using Belmevex.Tracker;
using JalriTix.AIA.Editor.Lib.Interfaces.Storage;
using JalriTix.Cad.Rme.AEC;
using JalriTix.Cad.Rme.CutOut.PfV;
using JalriTix.Cad.Rme.MEP;
using JalriTix.Cad.Rme.MEP.PositionNumbering;
using JalriTix.Rvt.AIA.Editor.Interfaces;
using JalriTix.Rvt.AIA.Editor.UI.Classifier;
using JalriTix.Utils;
using Serilog.Events;
using Xunit;

namespace Belmevex.Suite.Tests
{
    /// <summary>The Revit add-in's AIA editor, MEP utils and PfV manager modules (Belmevex.Suite.RVT over JalriTix.Cad.Rme) on stand-in documents.</summary>
    public class RvtModulesTests : IDisposable
    {
        /// <summary>
        /// A unique folder per test instance, since every Open writes the same model.rvt name.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "RvtModulesTests" + Guid.NewGuid().ToString("N"));

        public RvtModulesTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// Discards every message, for handlers that demand a log.
        /// </summary>
        private class NoLog : ILogManager
        {
            public void Log(string message, LogEventLevel level = LogEventLevel.Information) { }
            public void Close() { }
        }

        /// <summary>
        /// Keeps the rows the presenter pushes so the test can inspect and edit them.
        /// </summary>
        private class RowsView : IView
        {
            public List<PropertyRow> Rows;
            public void SetSupportedItemProperties(List<PropertyRow> lstRow) => Rows = lstRow;
        }

        /// <summary>Levels EG (0) and OG (11), a rectangular and a round duct type, a supply-air system and the lines given.</summary>
        Document Open(Application app, params string[] lines)
        {
            string file = Path.Combine(dir, "model.rvt");
            // Ids 100 to 105 are fixed here, so the lines added by tests must use other ids.
            // Lengths and elevations are in feet.
            File.WriteAllLines(file, new[]
            {
                "100\tLevel\tName=EG\tCategory=OST_Levels\tElevation=0",
                "101\tLevel\tName=OG\tCategory=OST_Levels\tElevation=11",
                "102\tDuctType\tName=Rectangular",
                "103\tMechanicalSystemType\tName=Supply Air",
                "104\tMechanicalSystem\tName=Supply Air 1\tType=103",
                "105\tPipeType\tName=Steel",
            }.Concat(lines));
            return app.OpenDocumentFile(file);
        }

        /// <summary>
        /// The default width of 1 ft and height of 0.8 ft put each duct on level EG in supply-air
        /// system 103.
        /// </summary>
        static string Duct(int id, string curve, double width = 1) => $"{id}\tDuct\tCategory=OST_DuctCurves\tType=102\tLevel=100\tCurve={curve}\t@RBS_CURVE_WIDTH_PARAM={width}\t@RBS_CURVE_HEIGHT_PARAM=0.8\t@RBS_DUCT_SYSTEM_TYPE_PARAM=103";

        // The host program's --pick answers, as the picks of a command in the host.
        static void Pick(params string[] answers)
        {
            // Picks is a private static queue shared by all tests. Clearing it keeps answers left
            // by an earlier test from feeding this one.
            var picks = (Queue<string>)typeof(Selection).GetField("Picks", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            picks.Clear();
            foreach (var a in answers) picks.Enqueue(a);
        }

        /// <summary>
        /// Rounds to 6 decimals in the invariant culture so positions compare as strings like
        /// "5,4.75,4". It only works for point-located elements, since the cast throws for others.
        /// </summary>
        static string At(Element e)
        {
            XYZ p = ((LocationPoint)e.Location).Point;
            return string.Join(",", new[] { p.X, p.Y, p.Z }.Select(v => Math.Round(v, 6).ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void HostRefusesTheLicensedPfVAndAIACommands()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory, saved = Path.Combine(dir, "saved.rvt");
            Open(new Application(), "110\tWall\tCategory=OST_Walls\tLevel=100\tCurve=0,5,0;20,5,0", Duct(120, "5,0,4;5,10,4"));
            // --pick 120 would answer a pick. The licensed PfV command must stop before asking for
            // it.
            string args = $"\"{Path.Combine(bin, "Belmevex.Suite.RVT.addin")}\" --open \"{Path.Combine(dir, "model.rvt")}\" --pick 120 --save \"{saved}\" " +
                "Belmevex.Suite.RVT.Modules.PfvManager.Commands+PlacePfVSlaveWallCmd Belmevex.Suite.RVT.Modules.AIA.Commands+AIAShowClassifierWindow";
            string output = HostProgram.Run("RevitHost.exe", args, dir).Output;

            Assert.Contains("Panel: PfV Manager", output);
            Assert.Contains("Command: Belmevex.Suite.RVT.Modules.AIA.Commands+AIAShowClassifierWindow", output);
            Assert.DoesNotContain("Pick:", output);
            // No opening was placed in the saved model.
            Assert.Empty(new FilteredElementCollector(new Application().OpenDocumentFile(saved)).OfClass(typeof(FamilyInstance)));
        }

        [Fact]
        public void DuctIsSplitWithAUnionAndTwoDuctsAreJoinedWithATransition()
        {
            // Duct 110 runs x 0 to 10; duct 111 runs x 12 to 20 and is wider (1.5 ft), which calls
            // for a transition.
            var doc = Open(new Application(), Duct(110, "0,0,4;10,0,4"), Duct(111, "12,0,4;20,0,4", 1.5));
            var uidoc = new UIDocument(doc);

            // The picked point lies off the duct. It splits at x = 4, so 110 keeps 0 to 4 and a
            // new duct of width 1 takes 4 to 10.
            Pick("110", "4,1,0");
            new CurveSplitter().SplitCurve(uidoc);
            var ducts = new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Mechanical.Duct)).Cast<MEPCurve>().ToList();
            Assert.Equal(3, ducts.Count);
            Assert.Equal(4, ((LocationCurve)doc.GetElement(new ElementId(110)).Location).Curve.Length, 6);
            // The new duct is the only one whose id is above the fixture ids.
            var part = ducts.Single(d => d.Id.IntegerValue > 111);
            Assert.True(((LocationCurve)part.Location).Curve.GetEndPoint(0).IsAlmostEqualTo(new XYZ(4, 0, 4)));
            Assert.Equal(1, part.Width, 6);

            Pick(part.Id.IntegerValue.ToString(), "111");
            new CurveSplitter().CreateTransitionFitting(uidoc);
            var fittings = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
            // The union comes from the split and the transition from the join.
            Assert.Equal(new[] { PartType.Union, PartType.Transition }, fittings.Select(f => ((MechanicalFitting)f.MEPModel).PartType).ToArray());
            // the transition sits at the split part's end, nearest to the second duct
            Assert.Equal("10,0,4", At(fittings[1]));
        }

        [Fact]
        public void PipeRunsAreNumberedPerLevelWithThePatterns()
        {
            // Pipes 120 and 121 meet at 5,0,1 and form one run. Pipe 122 stands apart, and 123 is
            // on level OG.
            var doc = Open(new Application(),
                "120\tPipe\tCategory=OST_PipeCurves\tType=105\tLevel=100\tCurve=0,0,1;5,0,1",
                "121\tPipe\tCategory=OST_PipeCurves\tType=105\tLevel=100\tCurve=5,0,1;5,5,1",
                "122\tPipe\tCategory=OST_PipeCurves\tType=105\tLevel=100\tCurve=0,9,1;5,9,1",
                "123\tPipe\tCategory=OST_PipeCurves\tType=105\tLevel=101\tCurve=0,0,12;5,0,12");
            var settings = SettingsPipeNumbering.Instance;
            // Pattern "R-{0:00}" gives R-01, and LevelPrefix "{0}." gives "EG.", so the first mark
            // is "EG.R-01".
            settings.PrefixPattern = "R-{0:00}";
            settings.LevelPrefix = "{0}.";
            // With PipeRun on, connected pipes share one number.
            settings.PipeRun = true;
            settings.Ischecked = false;

            var uidoc = new UIDocument(doc);
            Assert.Equal(Result.Succeeded, new PosNrCmdHandler().PositionNumbering(null, uidoc.Application, uidoc, doc, new NoLog()));
            string Mark(int id) => doc.GetElement(new ElementId(id)).get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString();
            // Numbering restarts per level: OG's only pipe gets R-01 again.
            Assert.Equal(new[] { "EG.R-01", "EG.R-01", "EG.R-02", "OG.R-01" }, new[] { Mark(120), Mark(121), Mark(122), Mark(123) });

            // With PipeRun off, every pipe gets its own number, so 121 moves from R-01 to R-02.
            settings.PipeRun = false;
            new PosNrCmdHandler().PositionNumbering(null, uidoc.Application, uidoc, doc, new NoLog());
            Assert.Equal(new[] { "EG.R-01", "EG.R-02", "EG.R-03" }, new[] { Mark(120), Mark(121), Mark(122) });
        }

        [Fact]
        public void PfVOpeningsArePlacedWhereDuctsCrossAWallAndAFloor()
        {
            var doc = Open(new Application(),
                "106\tFamily\tName=PfV\tCategory=OST_GenericModel",
                "107\tFamilySymbol\tName=Rectangular\tCategory=OST_GenericModel\tFamily=106",
                "108\tParameterElement\tName=PfV Width\tParamType=Length\tBinding=Instance\tCategories=OST_GenericModel",
                "109\tWallType\tName=Basic\tWidth=0.5",
                "110\tWall\tCategory=OST_Walls\tType=109\tLevel=100\tCurve=0,5,0;20,5,0",
                "111\tFloor\tCategory=OST_Floors\tLevel=101\tBox=0,20,11;10,30,12",
                Duct(120, "5,0,4;5,10,4"), Duct(121, "5,25,6;5,25,16"), Duct(122, "30,0,4;30,10,4"),
                "112\tWall\tCategory=OST_Walls\tType=109\tLevel=100\tCurve=40,0,0;50,10,0", Duct(123, "40,5,4;50,5,4"),
                "124\tPipe\tCategory=OST_PipeCurves\tType=105\tLevel=100\tCurve=10,0,4;10,10,4\t@RBS_PIPE_DIAMETER_PARAM=0.5",
                "125\tPipeInsulation\tCategory=OST_PipeInsulations\tHost=124\tThickness=0.1");
            // GlobalSettingsPfV is a singleton, so these settings carry over to any later test in
            // the process.
            var settings = GlobalSettingsPfV.Instance;
            settings.LevelLowerWall = settings.LevelLowerSlab = (Level)doc.GetElement(new ElementId(101));
            settings.WallRectangularCutoutFamilyTypeId = settings.SlabRectangularCutoutFamilyTypeId = 107;
            // The opening width is the duct width plus the offset in millimetres on each side: 1 +
            // 2 * 50 / 304.8 ≈ 1.328 ft.
            settings.CurrentOffset = 50;
            settings.PfVWidth = "PfV Width";
            var cutOuts = new CutOuts(new NoLog());
            Element[] ducts = { doc.GetElement(new ElementId(120)), doc.GetElement(new ElementId(121)), doc.GetElement(new ElementId(122)) };

            // Duct 120 crosses wall 110 (y = 5, 0.5 thick) at x = 5, so the opening sits 0.25 off
            // the wall line, at y = 4.75.
            var wall = cutOuts.PlaceCutouts(doc, ducts, PfVHost.Wall, CutOuts.PfVType.Slave).Single();
            Assert.Equal(110, wall.Host.Id.IntegerValue);
            Assert.Equal("5,4.75,4", At(wall));
            Assert.Equal(1 + 100 / 304.8, wall.LookupParameter("PfV Width").AsDouble(), 6);

            // Vertical duct 121 crosses the floor box spanning z 11 to 12, and its opening sits at
            // the box's bottom, z = 11.
            var floor = cutOuts.PlaceCutouts(doc, ducts, PfVHost.Slab, CutOuts.PfVType.Master).Single();
            Assert.Equal(111, floor.Host.Id.IntegerValue);
            Assert.Equal("5,25,11", At(floor));

            // Duct 122 at x = 30 lies beyond wall 110's span of x 0 to 20, so nothing is placed.
            Assert.Empty(cutOuts.PlaceCutouts(doc, new[] { ducts[2] }, PfVHost.Wall, CutOuts.PfVType.Slave));

            // a diagonal wall: the opening sits on its face where the duct crosses it
            Assert.Equal("45.353553,5,4", At(cutOuts.PlaceCutouts(doc, new[] { doc.GetElement(new ElementId(123)) }, PfVHost.Wall, CutOuts.PfVType.Slave).Single()));
            // an insulated pipe: its diameter with the insulation on both sides
            settings.WallRoundCutoutFamilyTypeId = 107;
            // The round opening writes its diameter into the same PfV Width parameter.
            settings.PfVDiameter = "PfV Width";
            var pipe = cutOuts.PlaceCutouts(doc, new[] { doc.GetElement(new ElementId(124)) }, PfVHost.Wall, CutOuts.PfVType.Slave).Single();
            // Diameter 0.5 plus 0.1 insulation on each side plus the 100 mm of offsets.
            Assert.Equal(0.5 + 0.2 + 100 / 304.8, pipe.LookupParameter("PfV Width").AsDouble(), 6);
        }

        [Fact]
        public void ClassifiedFamilyTypesGetTheirPropertiesAndThePaneWritesEditsBack()
        {
            string sharedParams = Path.Combine(dir, "aia.txt");
            // A shared parameter file in Revit's text format: two TEXT parameters in group AIA.
            File.WriteAllLines(sharedParams, new[]
            {
                "*META\tVERSION\tMINVERSION", "META\t2\t1", "*GROUP\tID\tNAME", "GROUP\t1\tAIA",
                "*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE",
                "PARAM\t6f1c2b0e-0d4e-4a53-9a55-3b1d1a2c0001\tFire Rating\tTEXT\t\t1\t1\t\t1",
                "PARAM\t6f1c2b0e-0d4e-4a53-9a55-3b1d1a2c0002\tManufacturer\tTEXT\t\t1\t1\t\t1",
            });
            var app = new Application();
            var doc = Open(app,
                "200\tFamily\tName=Door\tCategory=OST_Doors",
                "201\tFamilySymbol\tName=Single\tCategory=OST_Doors\tFamily=200\t@ALL_MODEL_MODEL=Door",
                "210\tFamilyInstance\tCategory=OST_Doors\tType=201\tLevel=100\tPoint=0,0,0");
            // The module reads the application and the current document from static members, and
            // CurrentDoc's setter is non-public.
            Belmevex.Suite.RVT.Modules.AIA.DataHold.DataHolder.uiApplication = new UIApplication(app);
            typeof(EditorPanelController).Assembly.GetType("Belmevex.Suite.RVT.Modules.AIA.Utils.SelectionChangedHandler")
                .GetProperty("CurrentDoc", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new UIDocument(doc));
            // the settings window's choices
            var presenter = CommandHandler.PresenterInstance;
            string guideline = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Guideline", "Guideline.xml");
            presenter.SettingsManager.GuidelineFile = guideline;
            presenter.SettingsManager.SharedParameterFile = sharedParams;
            presenter.ProjectSettings.Value = new AIAProjectSettings { AIAFile = guideline, AIAClassifyProperty = "Model" };
            presenter.SetNewModel();

            // the classifier's families marked for initialization, classified as Door
            var door = new OutFamilyTypeInfo { TypeId = 201, modelParam = "Door", ReInitialize = true };
            // Initializing binds the shared parameters, so the door instance gains Manufacturer.
            EditorPanelController.InitializeFamilies(new[] { door });
            Assert.True(door.IsInitialized);
            Element instance = doc.GetElement(new ElementId(210));
            Assert.NotNull(instance.LookupParameter("Manufacturer"));

            var view = new RowsView();
            presenter.SetView(view);
            EditorPanelController.elementIdCollection = new List<ElementId> { instance.Id };
            EditorPanelController.ShowAIAControl();
            // The rows collapse to one distinct row for the single selected instance.
            PropertyRow row = view.Rows.Distinct().Single();
            // Property names drop the spaces of the parameter names: "Fire Rating" becomes
            // FireRating.
            Assert.Equal(new[] { "FireRating", "Manufacturer" }, row.Properties.Cast<PropertySpec>().Select(s => s.Name));

            row["FireRating"] = "EI90";
            presenter.UpdateExternalProperties(view.Rows);
            EditorPanelController.ApplyChanges(new UIDocument(doc));
            Assert.Equal("EI90", instance.LookupParameter("Fire Rating").AsString());

            // deselecting one of three selected elements hands the other two to the pane
            if (EditorPanelController.ExternalEventForElementSelection == null)
                EditorPanelController.ExternalEventForElementSelection = ExternalEvent.Create(null);
            var uiApp = new UIApplication(app);
            foreach (var ids in new[] { new[] { 200, 201, 210 }, new[] { 200, 210 } })
            {
                uiApp.ActiveUIDocument.Selection.SetElementIds(ids.Select(i => new ElementId(i)).ToList());
                // IsCommandAvailable is where the handler reacts to a changed selection. It runs
                // once per selection.
                new Commands.AIASelectionHandlingCmd().IsCommandAvailable(uiApp, null);
            }
            Assert.Equal(new[] { 200, 210 }, EditorPanelController.elementIdCollection.Select(i => i.IntegerValue));
        }
    }
}
