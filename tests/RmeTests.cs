/*
 * Exercises the Revit-side parameter, shared-parameter, export and family-lookup helpers against a
 * small model written as a tab-separated text file. It then runs the host program with a test
 * add-in and checks both its console output and the document it saved. Each test instance gets its
 * own temporary folder, which the constructor creates and Dispose deletes with its contents. Open
 * writes the model into that folder and opens it. Model lengths are given in feet, so Ft converts
 * millimetres with the Mm factor before formatting them.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using JalriTix.Cad.Mep.Manufacturer.Export;
using JalriTix.Cad.Rme.Params;
using JalriTix.Cad.Rme.Utils;
using Xunit;

namespace Belmevex.Suite.Tests
{
    /// <summary>JalriTix.Cad.Rme (JalriTix for Revit) on documents of the Revit stand-in, and the Revit host program with its test add-in.</summary>
    public class RmeTests : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name keeps repeated or parallel test instances from sharing files,
        /// and Dispose removes the whole tree recursively.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "RmeTests" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Feet per millimetre, because Revit stores lengths internally in feet: 1 mm is 1/304.8
        /// ft, so dividing a stored value by Mm gives millimetres.
        /// </summary>
        const double Mm = 1 / 304.8;

        public RmeTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// Round-trip "R" with the invariant culture writes the exact double with a dot separator,
        /// e.g. Ft(400) = 400/304.8 ≈ 1.3123 ft.
        /// </summary>
        static string Ft(double mm) => (mm * Mm).ToString("R", CultureInfo.InvariantCulture);

        /// <summary>A level, a 400 x 300 supply-air duct 3048 mm long, a 50 mm pipe, a pipe elbow family and a duct insulation type.</summary>
        Document Open(Application app)
        {
            string file = Path.Combine(dir, "model.rvt");
            // Each line holds an id, a class, then tab-separated fields. Fields starting with @
            // set parameters, either built-in by enum name or as Name:Type, such as
            // Insulated:YesNo. The duct runs 10 ft along x, which is 3048 mm.
            File.WriteAllLines(file, new[]
            {
                "100\tLevel\tName=EG\tCategory=OST_Levels\tElevation=0",
                "101\tDuctType\tName=Rectangular",
                "102\tMechanicalSystemType\tName=Supply Air",
                "103\tMechanicalSystem\tName=Supply Air 1\tType=102",
                "104\tPipeType\tName=Steel",
                "105\tFamily\tName=Elbow\tCategory=OST_PipeFitting",
                "106\tFamilySymbol\tName=Standard\tCategory=OST_PipeFitting\tFamily=105",
                "107\tDuctInsulationType\tName=Mineral wool\tCategory=OST_DuctInsulations",
                $"110\tDuct\tCategory=OST_DuctCurves\tType=101\tLevel=100\tCurve=0,0,10;10,0,10\t@RBS_CURVE_WIDTH_PARAM={Ft(400)}\t@RBS_CURVE_HEIGHT_PARAM={Ft(300)}\t@RBS_DUCT_SYSTEM_TYPE_PARAM=102\t@Insulated:YesNo=1",
                $"120\tPipe\tCategory=OST_PipeCurves\tType=104\tLevel=100\tCurve=0,5,10;6,5,10\t@RBS_PIPE_DIAMETER_PARAM={Ft(50)}",
            });
            return app.OpenDocumentFile(file);
        }

        [Fact]
        public void ParametersAreReadInMillimetresAndWrittenInTheDocumentsUnits()
        {
            var doc = Open(new Application());
            var duct = doc.GetElement(new ElementId(110));
            var pipe = (Pipe)doc.GetElement(new ElementId(120));

            var obj = new MEPMemberCollectionObject();
            // The call returns the "Name : value" display text and also stores the value in
            // obj.MEPDataFields under the parameter name. Here the 10 ft length is recorded as
            // 3048 mm, which the next assert reads back.
            Assert.StartsWith("Length : ", Parameters.GetParameterInformation(duct.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH), doc, ref obj, true));
            Assert.Equal(3048, double.Parse((string)obj.MEPDataFields["Length"]), 6);
            // A Yes/No parameter stored as 1 is shown as True.
            Assert.Equal("Insulated : True", Parameters.GetParameterInformation(duct.LookupParameter("Insulated"), doc, ref obj, true));
            // An element-id parameter is shown by the name of the element it points to, here
            // system type 102.
            Assert.Equal("System Type : Supply Air", Parameters.GetParameterInformation(duct.get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM), doc, ref obj, false));

            var diameter = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
            // Writes need a started transaction. The setter accepts a bare number or a number with
            // a unit, both taken as millimetres and stored in feet.
            using (var t = new Transaction(doc, "set"))
            {
                t.Start();
                Parameters.SetParameterValue(diameter, "63", false);
                Assert.Equal(63, diameter.AsDouble() / Mm, 6);
                Parameters.SetParameterValue(diameter, "80 mm", false);
                Assert.Equal(80, diameter.AsDouble() / Mm, 6);
                Parameters.SetParameterValue(duct.LookupParameter("Insulated"), "false", false);
                t.Commit();
            }
            // After commit the getter formats a length with its unit, while a Yes/No value comes
            // back as the integer 0 rather than as text.
            Assert.Equal("80 mm", Parameters.GetParameterValue(diameter));
            Assert.Equal(0, Parameters.GetParameterValue(duct.LookupParameter("Insulated")));
            // Insulated comes from the model line, not from Revit's built-in set, whereas the pipe
            // diameter is built-in.
            Assert.False(Parameters.IsBuiltinParameter(duct.LookupParameter("Insulated")));
            Assert.True(Parameters.IsBuiltinParameter(diameter));
        }

        [Fact]
        public void SharedParametersAreBoundFromTheSharedParameterFileToTheirCategories()
        {
            // SharedParams reads the file from Content beside the library's folder, as loaded (the runner's shadow copy).
            var rme = typeof(SharedParams).Assembly;
            string name = "Revit_Gemeinsame_Parameter_BuYL.txt", content = Path.Combine(Path.GetDirectoryName(rme.Location), "..", "Content");
            Directory.CreateDirectory(content);
            // The copy is made only when the file is missing, because tests in the same runner
            // share this Content folder. CodeBase gives the build folder, while Location gives the
            // copy that was actually loaded.
            if (!File.Exists(Path.Combine(content, name)))
                File.Copy(Path.Combine(Path.GetDirectoryName(new Uri(rme.CodeBase).LocalPath), "..", "Content", name), Path.Combine(content, name));
            var app = new Application();
            var doc = Open(app);
            // An empty user file is set here so the assert after the transaction can check that
            // the helpers restore the application's shared-parameter file instead of leaving their
            // own.
            app.SharedParametersFilename = Path.Combine(dir, "user.txt");
            File.WriteAllText(app.SharedParametersFilename, "");
            using (var t = new Transaction(doc, "bind"))
            {
                t.Start();
                // Both binding calls run inside one transaction, and each reports success as true.
                Assert.True(SharedParams.CreateJalriTixMEPVOBParameters(doc));
                Assert.True(SharedParams.CreateJalriTixMEPprivaRoParameters(doc));
                t.Commit();
            }
            Assert.Equal(Path.Combine(dir, "user.txt"), app.SharedParametersFilename);

            Element duct = doc.GetElement(new ElementId(110)), pipe = doc.GetElement(new ElementId(120)), insulationType = doc.GetElement(new ElementId(107));
            // VOB length is typed as Length and bound to pipes, while VOB area goes to ducts only,
            // so the pipe has none.
            Assert.Equal(ParameterType.Length, pipe.LookupParameter(SharedParams.m_VOBLength).Definition.ParameterType);
            Assert.NotNull(pipe.get_Parameter(SharedParams.m_prefabJobGuid));
            Assert.NotNull(duct.LookupParameter(SharedParams.m_VOBArea));
            Assert.Null(pipe.LookupParameter(SharedParams.m_VOBArea));
            Assert.NotNull(duct.LookupParameter("ALG_OrderState"));
            // The insulation code is bound to the insulation types, not to instances.
            Assert.NotNull(insulationType.LookupParameter(SharedParams.m_insulationCodeParameter));
            Assert.Null(duct.LookupParameter(SharedParams.m_insulationCodeParameter));
        }

        [Fact]
        public void PrivaRoExportCollectsTheMembersOfTheDuctwork()
        {
            // As the export worker does: its export manager first (it names the insulation fields), then one member an element.
            var doc = Open(new Application());
            var export = new ExportManager();
            // Each element is filled into its own fresh member object, passed by ref.
            foreach (var id in new[] { 110, 120 })
            {
                var obj = new MEPMemberCollectionObject();
                ParamprivaRoSupport.GetPrivaRoInformation(doc.GetElement(new ElementId(id)), ref obj, SourceManufacturerEnum.RME);
                export.MepMemberCollection.Add(obj);
            }
            // Positions are numbered only after sorting, so the numbers follow the sorted order.
            export.MepMemberCollection.SortByPosition();
            export.MepMemberCollection.AddPositionNumber();

            // The duct is picked by its system type rather than by index, because sorting may
            // reorder the two members.
            var duct = export.MepMemberCollection.MyMEPExportObjects.Single(m => (string)m.MEPDataFields["systemtype"] == "Supply Air");
            // Width and height come out in millimetres, although the model wrote them in feet.
            Assert.Equal(400, Convert.ToDouble(duct.MEPDataFields["Width"]), 6);
            Assert.Equal(300, Convert.ToDouble(duct.MEPDataFields["Height"]), 6);
            Assert.Equal("Supply Air 1", duct.MEPDataFields["systemname"]);
            Assert.Equal("EG", duct.MEPDataFields["level"]);
            // The duct is flagged Insulated, but the model has no insulation element, so the
            // thickness field is 0.0.
            Assert.Equal(0.0, duct.MEPDataFields[MEPMemberCollectionObject.InsulationThicknessName]);
            // A straight duct has two connectors.
            Assert.Equal(2, duct.Connectors.Count);
            Assert.Equal(2, export.MepMemberCollection.MyMEPExportObjects.Count);

            // Revit in a language whose name for the length the export does not know
            var dutch = new MEPMemberCollectionObject();
            ParamprivaRoSupport.GetPrivaRoInformation(Open(new Application { Language = LanguageType.Dutch }).GetElement(new ElementId(110)), ref dutch, SourceManufacturerEnum.RME);
            // The length still arrives, filed under Int_Length as 3048 mm.
            Assert.Equal(3048.0, dutch.MEPDataFields["Int_Length"]);

            // A German Revit whose duct has no parameter named "Länge": the failed step reaches the caller, which logs it
            var german = new MEPMemberCollectionObject();
            Assert.Throws<InvalidOperationException>(() => ParamprivaRoSupport.GetPrivaRoInformation(Open(new Application { Language = LanguageType.German }).GetElement(new ElementId(110)), ref german, SourceManufacturerEnum.RME));
        }

        [Fact]
        public void FamilySymbolsAndIdsAreFoundByName()
        {
            var doc = Open(new Application());
            var families = new ObservableCollection<Family>(new FilteredElementCollector(doc).OfClass(typeof(Family)).Cast<Family>());
            // Asking for the symbol (false) returns FamilySymbol id 106, asking for the family
            // (true) returns 105, and an unknown symbol name returns 0.
            Assert.Equal(106, RmeUtils.GetElementId(false, "Elbow", "Standard", families));
            Assert.Equal(105, RmeUtils.GetElementId(true, "Elbow", "Standard", families));
            Assert.Equal(0, RmeUtils.GetElementId(false, "Elbow", "Long", families));
            // families[0] is the only family in the model, and its single symbol is Standard.
            Assert.Equal(new[] { "Standard" }, RmeUtils.GetFamilySymbols(families[0]).Select(s => s.Name));
            Assert.Equal("de_DE", RmeUtils.GetLanguageCode(LanguageType.German, false));
        }

        [Fact]
        public void HostRunsAnAddinCommandOnItsDocumentAndSavesIt()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string saved = Path.Combine(dir, "marked.rvt");
            // The arguments are the manifest, --open with the model, --pick with the ids, the
            // command's full class name, then --save with the target. Element 111 comes from
            // TestModel.rvt, not from the model Open writes.
            string args = $"\"{Path.Combine(bin, "RevitTestPlugin.addin")}\" --open \"{Path.Combine(bin, "TestModel.rvt")}\" --pick \"110,111,120\" RevitTestPlugin.MarkCommand --save \"{saved}\"";
            var (output, exitCode) = HostProgram.Run("RevitHost.exe", args, dir);
            // The host's output serves as the assertion message, so a failed run shows what the
            // host printed.
            Assert.True(exitCode == 0, output);

            Assert.Contains("Button: Mark pipework -> RevitTestPlugin.MarkCommand", output);
            // Pick of 120 is refused, which is why only two of the three ids end up marked.
            Assert.Contains("120 cannot be picked", output);
            Assert.Contains("2 elements marked.", output);
            var doc = new Application().OpenDocumentFile(saved);
            Assert.Equal("checked", doc.GetElement(new ElementId(111)).get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).AsString());
            // The refused pipe keeps an empty comment.
            Assert.Null(doc.GetElement(new ElementId(120)).get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).AsString());
        }
    }
}
