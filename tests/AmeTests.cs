/*
 * Tests a library's duct export and duct editing commands on ducts drawn by the tests: insulation,
 * engineering data, layer keys, export to a file and adding a property set. Drawing builds a
 * millimetre drawing with two rectangular ducts that share one style and carry width 400 and
 * height 300, and optionally a property set definition attached to the first duct. The exporter
 * reads and writes files in a folder beside its library, so every test starts with an empty user
 * mapping file and removes that file and the export file afterwards. Shipped copies data files
 * from the library's original folder to the folder it was loaded from, where the commands look for
 * them.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Autodesk.Aec.ApplicationServices;
using Autodesk.Aec.Building.ApplicationServices;
using Autodesk.Aec.Building.Hvac.DatabaseServices;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using JalriTix.Cad.Aca.PropertyManager;
using JalriTix.Cad.Ame.privaRo;
using JalriTix.Cad.Mep.Manufacturer.Export;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Belmevex.Suite.Tests
{
    /// <summary>JalriTix.Cad.Ame's privaRo export of ducts drawn in the AutoCAD stand-in, through JalriTix's export manager.</summary>
    public class AmeTests : IDisposable
    {
        /// <summary>
        /// Resolves the folder from the assembly's original location, not from the folder it was
        /// loaded from.
        /// </summary>
        internal static readonly string Folder = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ExportManager).Assembly.CodeBase).LocalPath), "privaRo");

        /// <summary>
        /// Empties the user mapping before every test, because xUnit builds a new instance for each
        /// test.
        /// </summary>
        public AmeTests() { File.WriteAllText(Path.Combine(Folder, "UserMapping.txt"), ""); }

        public void Dispose()
        {
            foreach (string name in new[] { "UserMapping.txt", "Export.imp" })
                File.Delete(Path.Combine(Folder, name));
        }

        /// <summary>A millimetre drawing with the privaRo set definition and two rectangular ducts, the first with the set.</summary>
        internal static (Document doc, Duct withSet, Duct without) Drawing(bool definition = true)
        {
            var doc = Application.DocumentManager.Add(null);
            var db = doc.Database;
            Duct a, b;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                // Creates the drawing setup variables on the database before ducts are added.
                DrawingSetupVariables.GetInstance(db, true);
                if (definition)
                {
                    var psd = new PropertySetDefinition();
                    // The definition applies to ducts and duct fittings, so it can be attached to
                    // both ducts.
                    psd.SetAppliesToFilter(new StringCollection { "AecbDbDuct", "AecbDbDuctFitting" }, false);
                    new DictionaryPropertySetDefinitions(db).AddNewRecord("privaRo", psd);
                    psd.Definitions.Add(new PropertyDefinition { Name = "productionHistory", DataType = DataType.Text });
                }
                // The style record under "Rectangular" carries the part size name that the user
                // mapping test matches against.
                var style = new DictionaryRecord();
                ((DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite)).SetAt("Rectangular", style);
                var part = new DataRecord();
                part.DataFields.Add(new DataField("PartSizeName", "Rectangular Duct"));
                PartManager.SetPartData(style, part);
                var ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
                // Duct a runs 1500 along X and duct b runs 800 along Y; the export test expects
                // the 1500 as the length.
                a = new Duct { StyleId = style.ObjectId, StartPoint = Point3d.Origin, EndPoint = new Point3d(1500, 0, 0) };
                b = new Duct { StyleId = style.ObjectId, StartPoint = Point3d.Origin, EndPoint = new Point3d(0, 800, 0) };
                foreach (var duct in new[] { a, b })
                {
                    ms.AppendEntity(duct);
                    var eng = new DataRecord();
                    eng.DataFields.Add(new DataField("Width", 400.0));
                    eng.DataFields.Add(new DataField("Height", 300.0));
                    PartManager.SetEngineeringData(duct, eng);
                }
                // Only the first duct gets the property set, which is the difference the returned
                // tuple names.
                if (definition) PropertyDataServices.AddPropertySet(a, new DictionaryPropertySetDefinitions(db).GetAt("privaRo"));
                tr.Commit();
            }
            return (doc, a, b);
        }

        /// <summary>The jobs read their files beside the library as loaded (the runner's shadow copy).</summary>
        internal static void Shipped(string name)
        {
            var ame = typeof(KlimaxExporter_MemberDataCollection).Assembly;
            // Overwrites any copy left by an earlier test.
            File.Copy(Path.Combine(Path.GetDirectoryName(new Uri(ame.CodeBase).LocalPath), name), Path.Combine(Path.GetDirectoryName(ame.Location), name), true);
        }

        [Fact]
        public void InsulationIsShownByADisplayOverrideAndRemovedAgain()
        {
            var (doc, duct, _) = Drawing();
            var db = doc.Database;
            ObjectId plan;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var props = new DisplayProperties();
                // The display properties have "Body" at index 0 and "Insulation" at index 1; the
                // checks below read both by position and by name.
                props.AddDisplayComponent("Body");
                props.AddDisplayComponent("Insulation");
                ((DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite)).SetAt("DuctPlanProps", props);
                var rep = new DisplayRepresentation { DefaultDisplayPropertiesId = props.ObjectId };
                rep.Classes.Add("AecbDbDuct");
                new DictionaryDisplayRepresentation(db).AddNewRecord("Plan", rep);
                plan = rep.ObjectId;
                var psd = new PropertySetDefinition();
                psd.SetAppliesToFilter(new StringCollection { "AecbDbDuct" }, false);
                new DictionaryPropertySetDefinitions(db).AddNewRecord("Insulation", psd);
                psd.Definitions.Add(new PropertyDefinition { Name = "InsulationType", DataType = DataType.Text });
                tr.Commit();
            }
            // The insulation command reads its choices from this file beside its library.
            Shipped("Insulation.xml");
            var insulation = new JalriTix.Cad.Ame.Insulation.Insulation();
            // Builds a dialog handler that picks the second entry of the form's first list box,
            // closes the form with the given result and reports the form's type name.
            Func<System.Windows.Forms.DialogResult, Func<System.Windows.Forms.Form, string>> answer = result => f =>
            {
                ((System.Windows.Forms.ListBox)f.Controls[0]).SelectedIndex = 1;
                f.DialogResult = result;
                return f.GetType().Name;
            };

            doc.Editor.Input.Enqueue(duct.Handle.ToString());
            // Exactly one dialog of that type is expected; OK applies the chosen entry.
            Assert.Equal("IsoDLG", AcaTests.Dismissing(insulation.SetInsulationForMember, answer(System.Windows.Forms.DialogResult.OK)).Single());

            // Choosing the second entry gives a thickness of 50 and writes the matching text into
            // the insulation property set.
            Assert.Equal(50, duct.InsulationThickness);
            Assert.Equal("Mineralwolle 50 mm", new MyPropertyManager().GetPropertyValue(duct, "Insulation", "InsulationType"));
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var rep = (DisplayRepresentation)tr.GetObject(plan, OpenMode.ForRead);
                var shown = (DisplayProperties)tr.GetObject(rep.GetDisplayPropertiesId(duct), OpenMode.ForRead);
                // The duct gets its own display properties instead of the representation's default
                // ones.
                Assert.NotEqual(rep.DefaultDisplayPropertiesId, shown.ObjectId);
                var component = (DisplayComponentEntity)shown.GetDisplayComponents(out var names)[names.IndexOf("Insulation")];
                Assert.Equal(3, component.ColorIndex);
                Assert.Equal("Isolierung", ((LayerTableRecord)tr.GetObject(component.LayerId, OpenMode.ForRead)).Name);
                // The first component, the body, stays at colour 256, ByLayer, while only the
                // insulation component is coloured.
                Assert.Equal(256, ((DisplayComponentEntity)shown.GetDisplayComponents(out names)[0]).ColorIndex);
            }

            doc.Editor.Input.Enqueue(duct.Handle.ToString());
            // Closing with No removes the insulation: thickness returns to 0 and the display
            // override is dropped.
            AcaTests.Dismissing(insulation.SetInsulationForMember, answer(System.Windows.Forms.DialogResult.No));
            Assert.Equal(0, duct.InsulationThickness);
            Assert.Equal(0, duct.Overrides.Count);
        }

        [Fact]
        public void EngineeringDataComesFromThePartAndRoutingSizeAndNameAreReported()
        {
            var (doc, duct, other) = Drawing();
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var routing = new DictionaryRecord();
                ((DBDictionary)tr.GetObject(doc.Database.NamedObjectsDictionaryId, OpenMode.ForWrite)).SetAt("Verzinkt", routing);
                routing.Name = "Verzinkt";
                var part = new DataRecord();
                // Each field carries a context, which the routing report below reads.
                part.DataFields.Add(new DataField("PartSizeName", "Kanal 400x300", Context.PartSizeName));
                part.DataFields.Add(new DataField("Shape", "Rectangle", Context.Shape));
                part.DataFields.Add(new DataField("Width", 400.0, Context.Width));
                part.DataFields.Add(new DataField("Height", 300.0, Context.Height));
                PartManager.SetPartData(duct, part);
                // The same part data goes onto the shared style, so the second duct, which has
                // none of its own, can still find it.
                PartManager.SetPartData((DBObject)tr.GetObject(duct.StyleId, OpenMode.ForWrite), part);
                var eng = PartManager.GetEngineeringData(duct);
                // The routing field is a lookup to the "Verzinkt" record, whose name the report
                // prints.
                eng.DataFields.Add(new DataField("Routing", routing.ObjectId, Context.RoutingDefinition) { CalculatedType = CatalogDataType.Lookup });
                PartManager.SetEngineeringData(duct, eng);
                tr.Commit();
            }

            // Called for the duct without part data; with true the size found through the style is
            // also written into that duct's engineering data, as the next check shows.
            new JalriTix.Cad.Ame.EngineeringData().GetEngineeringData(other.ObjectId, out DataField size, "PartSizeName", true);
            Assert.Equal("Kanal 400x300", size.ValueString);
            Assert.Equal("Kanal 400x300", PartManager.GetEngineeringData(other).DataFields.FindByName("PartSizeName", false).ValueString);

            var output = new StringWriter();
            var console = Console.Out;
            // The report prints to the console, so output is captured and restored in the finally
            // block even if the call throws.
            Console.SetOut(output);
            try
            {
                doc.Editor.Input.Enqueue(duct.Handle.ToString());
                JalriTix.Cad.Ame.EngineeringData.GetRoutingDefinitionName();
            }
            finally { Console.SetOut(console); }
            Assert.Contains("The RoutingDefinitionName is: Verzinkt", output.ToString());
            // The cross size lists the height, 300, before the width, 400.
            Assert.Contains("The Crosssize is: 300x400", output.ToString());
            Assert.Contains("The PartSizeName is: Kanal 400x300", output.ToString());
        }

        [Fact]
        public void LayersTakeTheLookOfTheirLayerKeys()
        {
            var (doc, _, _) = Drawing();
            var db = doc.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                ((LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite)).Add(new LayerTableRecord { Name = "M-Zuluft" });
                var keys = new LayerKeyStyle();
                new DictionaryLayerKeyStyle(db).AddNewRecord("AIA", keys);
                // The supply key asks for colour 3, lineweight 0.35 and the last argument false,
                // which the check expects to see as not plottable.
                keys.AddKeyDefinition("SUPPLY", "M-Zuluft", "Continuous", 3, LineWeight.LineWeight035, false);
                keys.AddKeyDefinition("RETURN", "M-Abluft", "Continuous", 5, LineWeight.LineWeight035, true);
                tr.Commit();
            }
            // Answers the prompt for the layer key style name.
            doc.Editor.Input.Enqueue("AIA");

            new JalriTix.Cad.Ame.ContentEditor.Layer.LayerKey().CompareLayerWithLayerKey("");

            using (var tr = db.TransactionManager.StartTransaction())
            {
                var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                var supply = (LayerTableRecord)tr.GetObject(layers["M-Zuluft"], OpenMode.ForRead);
                Assert.Equal((3, LineWeight.LineWeight035, false), (supply.Color.ColorIndex, supply.LineWeight, supply.IsPlottable));
                // Keys whose layer is not in the drawing do not create it.
                Assert.False(layers.Has("M-Abluft"));
            }
        }

        [Fact]
        public void SelectedDuctsAreExportedToTheImpFileAndMarkedNotOrdered()
        {
            var (doc, duct, _) = Drawing();
            doc.Editor.Input.Enqueue(duct.Handle.ToString());

            // The first export shows no dialog at all.
            Assert.Empty(AcaTests.Dismissing(() => new KlimaxExporter_MemberDataCollection().StartExport(FileFormat.IMP)));

            // One line per exported duct: the duct's handle sits among the fields, A and B are its
            // width and height, and L=1500 its length.
            Assert.Equal(new[] { "1;1000;1;KR;Kanal rechteckig;" + duct.Handle + ";A=400;B=300;L=1500" }, File.ReadAllLines(Path.Combine(Folder, "Export.imp")));
            // After export, the duct's property set records that it was not yet ordered.
            Assert.Equal("notOrdered", new MyPropertyManager().GetPropertyValue(duct, "privaRo", "productionHistory"));

            File.Delete(Path.Combine(Folder, "Export.imp"));
            // Writes a user mapping whose part size matches the style's "Rectangular Duct".
            File.WriteAllText(Path.Combine(Folder, "UserMapping.txt"), "Revit;;Rectangular Duct;;2222;UR;User duct;;\n");
            doc.Editor.Input.Enqueue(duct.Handle.ToString());
            // With the mapping present one dialog appears, yet the exported line still starts with
            // the built-in code "KR".
            Assert.Single(AcaTests.Dismissing(() => new KlimaxExporter_MemberDataCollection().StartExport(FileFormat.IMP)));
            Assert.StartsWith("1;1000;1;KR;", File.ReadAllLines(Path.Combine(Folder, "Export.imp")).Single());
        }

        [Fact]
        public void PropertySetIsImportedFromTheShippedDrawingAndAddedToTheSelectedMembers()
        {
            // The drawing starts without the property set definition, so the command must import
            // it.
            var (doc, a, b) = Drawing(definition: false);
            Shipped("privaRo_PSet.dwg");
            doc.Editor.Input.Enqueue(a.Handle + " " + b.Handle);

            // Both ducts are selected, and no dialog is expected.
            Assert.Empty(AcaTests.Dismissing(new KlimaxExporter_MemberDataCollection().AddPSetToSelectedMembers));

            Assert.True(new DictionaryPropertySetDefinitions(doc.Database).Has("privaRo", null));
            Assert.Single(PropertyDataServices.GetPropertySets(a));
            // The second duct now has the set too, with its text property empty.
            Assert.Equal("", new MyPropertyManager().GetPropertyValue(b, "privaRo", "productionHistory"));
        }
    }
}
