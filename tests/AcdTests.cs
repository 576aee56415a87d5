/*
 * Tests a library's drawing helpers (blocks, xrefs, layers, extended data, selection, registration
 * records, zoom, scaling and cleanup) against drawings the tests build themselves, and finally
 * runs a host program that loads a plugin. Each test builds a drawing through Open or Save, and
 * Open makes it the document the helpers act on. Prompts are answered ahead of time by queuing
 * strings on the editor's input, such as handles for picks or text for prompts. Each test runs in
 * its own temporary folder, so drawing files from different tests do not collide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using JalriTix.Cad.Acd.Utilities;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Belmevex.Suite.Tests
{
    /// <summary>JalriTix.Cad.Acd's drawing helpers on drawings built in the AutoCAD stand-in, and the host program.</summary>
    public class AcdTests
    {
        /// <summary>
        /// Holds a new unique folder name per test class instance; xUnit builds one instance per
        /// test, so every test writes its drawings into its own folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "acd-" + Guid.NewGuid().ToString("N"));

        public AcdTests() { Directory.CreateDirectory(dir); }

        /// <summary>A new drawing, built and saved (in the stand-in's text form) as the active document.</summary>
        Document Open(string name, Action<Database, Transaction, BlockTableRecord> build)
        {
            // Adds a new document; the summary above relies on it becoming the active one that the
            // helpers under test read through the application.
            var doc = Application.DocumentManager.Add(null);
            Build(doc.Database, build);
            // Saving gives the drawing a file path, which the xref test needs so it can store a
            // path relative to the host.
            doc.Database.SaveAs(Path.Combine(dir, name), DwgVersion.Current);
            return doc;
        }

        /// <summary>A drawing file, built in a side database.</summary>
        string Save(string name, Action<Database, Transaction, BlockTableRecord> build, UnitsValue units = UnitsValue.Millimeters)
        {
            string file = Path.Combine(dir, name);
            // A side database never becomes the active document, so helpers that act on the
            // current drawing cannot see it until it is loaded from the saved file.
            using (var db = new Database(true, true))
            {
                // Sets the drawing units, millimetres by default; the xref test passes metres to
                // make a scale factor appear on insertion.
                db.Insunits = units;
                Build(db, build);
                db.SaveAs(file, DwgVersion.Current);
            }
            return file;
        }

        static void Build(Database db, Action<Database, Transaction, BlockTableRecord> build)
        {
            // Runs the build callback inside one transaction with model space opened for write,
            // and commits only if the callback returns without throwing.
            using (var tr = db.TransactionManager.StartTransaction())
            {
                build(db, tr, (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite));
                tr.Commit();
            }
        }

        /// <summary>
        /// Adds a layer table record by name and returns its id, so callers can assign it to
        /// entities through LayerId.
        /// </summary>
        static ObjectId AddLayer(Database db, Transaction tr, string name)
        {
            var lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite);
            var id = lt.Add(new LayerTableRecord { Name = name });
            tr.AddNewlyCreatedDBObject((DBObject)tr.GetObject(id, OpenMode.ForRead), true);
            return id;
        }

        /// <summary>
        /// Creates a block definition holding the given entities; with no entities it makes an
        /// empty definition, used to stand for an existing block with no contents.
        /// </summary>
        static ObjectId AddBlock(Database db, Transaction tr, string name, params Entity[] entities)
        {
            var bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
            var btr = new BlockTableRecord { Name = name };
            var id = bt.Add(btr);
            foreach (var e in entities) btr.AppendEntity(e);
            return id;
        }

        /// <summary>
        /// Opens an object for read in a short transaction that is disposed without a commit; the
        /// tests only read properties from the returned object.
        /// </summary>
        static T Get<T>(ObjectId id) where T : DBObject
        {
            using (var tr = id.Database.TransactionManager.StartTransaction())
                return (T)tr.GetObject(id, OpenMode.ForRead);
        }

        /// <summary>
        /// Yields model space entities of type T lazily, so the transaction stays open until the
        /// caller finishes the enumeration, which Single does in full.
        /// </summary>
        static IEnumerable<T> ModelSpace<T>(Database db) where T : Entity
        {
            using (var tr = db.TransactionManager.StartTransaction())
                foreach (ObjectId id in (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead))
                    if (tr.GetObject(id, OpenMode.ForRead) is T e) yield return e;
        }

        [Fact]
        public void BlocksAreFoundListedAndLoadedFromAnotherDrawing()
        {
            // The source drawing has a Door block on its own Doors layer with a radius 2 circle,
            // and a Window block with a radius 3 circle.
            string source = Save("source.dwg", (db, tr, ms) =>
            {
                var layer = AddLayer(db, tr, "Doors");
                AddBlock(db, tr, "Door", new Circle(new Point3d(0, 0, 0), new Vector3d(0, 0, 1), 2) { LayerId = layer });
                AddBlock(db, tr, "Window", new Circle(new Point3d(1, 1, 0), new Vector3d(0, 0, 1), 3));
            });
            // The target already has an empty Door and an anonymous-style "*U1" block, but no
            // Window.
            var doc = Open("target.dwg", (db, tr, ms) =>
            {
                AddBlock(db, tr, "Door");
                AddBlock(db, tr, "*U1");
            });

            var blocks = new Blocks();
            // The lookup ignores case, since "door" finds "Door".
            Assert.True(blocks.HasBlockDefinition("door"));
            Assert.Equal(ObjectId.Null, blocks.GetIdForBlockDefinition("Window"));
            // Only "Door" is listed, so names starting with an asterisk are left out of the list.
            Assert.Equal(new[] { "Door" }, Blocks.GetBlockNames());

            // "Missing" is not in the source; the call is expected to skip it and still load the
            // other two.
            Blocks.LoadBlocks(source, new List<string> { "Door", "Window", "Missing" });

            Assert.Equal(new[] { "Door", "Window" }, Blocks.GetBlockNames().OrderBy(n => n));
            // Replace gives the existing "Door" the source's contents, with the layer it is drawn on.
            var door = Get<BlockTableRecord>(Blocks.GetIdForBlockDefinition(doc.Database, "Door"));
            // The circle must come from the source, since the target's Door started empty; its
            // radius 2 tells it apart from the Window circle.
            var circle = Get<Circle>(door.Cast<ObjectId>().Single());
            Assert.Equal(2, circle.Radius);
            Assert.Equal("Doors", circle.Layer);
            // The layer must belong to the target database, so the Doors layer is brought over
            // with the block contents.
            Assert.Equal(doc.Database, circle.LayerId.Database);
        }

        [Fact]
        public void XrefIsAttachedWithRelativePathAndScaledToTheDrawingUnits()
        {
            // The xref is saved in metres, so inserting it into the host is expected to scale it
            // by 1000, the metre-to-millimetre ratio.
            string xref = Save("plan_Ansicht_FuR.dwg", (db, tr, ms) => ms.AppendEntity(new Circle(new Point3d(1, 1, 0), new Vector3d(0, 0, 1), 1)), UnitsValue.Meters);
            var doc = Open("host.dwg", (db, tr, ms) => { });

            Assert.True(doc.Database.XrefAttachAndInsert(xref, new Point3d(5, 0, 0)));

            var bref = ModelSpace<BlockReference>(doc.Database).Single();
            Assert.Equal(1000, bref.ScaleFactors.X);
            var btr = Get<BlockTableRecord>(bref.BlockTableRecord);
            Assert.Equal("plan_Ansicht_FuR", btr.Name);
            // Both files sit in the same folder, so the stored path is just the file name rather
            // than the absolute path.
            Assert.Equal("plan_Ansicht_FuR.dwg", btr.PathName);
            Assert.NotNull(btr.GetXrefDatabase(false));
            // A file that does not exist makes the attach report false instead of throwing.
            Assert.False(doc.Database.XrefAttachAndInsert(Path.Combine(dir, "none.dwg"), Point3d.Origin));
        }

        [Fact]
        public void LayersAreCreatedUpdatedPrefixedAndMadeCurrentFromANestedPick()
        {
            ObjectId inner = ObjectId.Null, byLayer = ObjectId.Null;
            var doc = Open("layers.dwg", (db, tr, ms) =>
            {
                AddLayer(db, tr, "Walls");
                AddLayer(db, tr, "Xref$0$Walls");
                // The hyphen in "Arch-Doors" is what the nested pick below splits on.
                var lay = AddLayer(db, tr, "Arch-Doors");
                var circle = new Circle(Point3d.Origin, new Vector3d(0, 0, 1), 1) { LayerId = lay, ColorIndex = 3 };
                var plain = new Circle(Point3d.Origin, new Vector3d(0, 0, 1), 2) { LayerId = lay };
                AddBlock(db, tr, "Door", circle, plain);
                inner = circle.ObjectId;
                byLayer = plain.ObjectId;
            });
            var tools = new LayerTools();

            // With the last argument false, a layer that does not exist is not created and a null
            // id comes back.
            Assert.Equal(ObjectId.Null, tools.getLayer("New", 1, "Continuous", null, false));
            var id = tools.getLayer("New", 1, "Continuous", "LineWeight050", true);
            var rec = Get<LayerTableRecord>(id);
            Assert.Equal(1, rec.Color.ColorIndex);
            Assert.Equal(LineWeight.LineWeight050, rec.LineWeight);
            Assert.Equal("Continuous", Get<LinetypeTableRecord>(rec.LinetypeObjectId).Name);
            // A second call with "new" finds the same record despite the case difference, and
            // updates its colour from 1 to 5.
            Assert.Equal(id, tools.getLayer("new", 5, "Missing", null, true));
            Assert.Equal(5, Get<LayerTableRecord>(id).Color.ColorIndex);

            // The part after the separator names the layer made current; it takes the entity's colour.
            doc.Editor.Input.Enqueue(inner.Handle.ToString());
            // The queued handle answers the nested entity pick; "-" is the separator, so
            // "Arch-Doors" becomes the layer "Doors".
            tools.LayerSetActualInBlock(new ArrayList { "-" });
            var current = Get<LayerTableRecord>(doc.Database.Clayer);
            Assert.Equal("Doors", current.Name);
            Assert.Equal(3, current.Color.ColorIndex);
            // An entity drawn ByLayer gives the layer the colour and linetype of its own layer.
            doc.Editor.Input.Enqueue(byLayer.Handle.ToString());
            tools.LayerSetActualInBlock(new ArrayList { "-" });
            current = Get<LayerTableRecord>(doc.Database.Clayer);
            // Colour 7 here is the colour of "Arch-Doors", which was created without one, as
            // opposed to the entity's own colour in the first pick.
            Assert.Equal(7, current.Color.ColorIndex);
            Assert.Equal("Continuous", Get<LinetypeTableRecord>(current.LinetypeObjectId).Name);

            // Answers the prefix prompt with "P_".
            doc.Editor.Input.Enqueue("P_");
            tools.Layerprefix();
            var names = new List<string>();
            using (var tr = doc.Database.TransactionManager.StartTransaction())
                foreach (ObjectId l in (LayerTable)tr.GetObject(doc.Database.LayerTableId, OpenMode.ForRead))
                    names.Add(((LayerTableRecord)tr.GetObject(l, OpenMode.ForRead)).Name);
            // Layer "0" and the name containing "$0$" keep their names while every other layer
            // gains the prefix; the list follows layer table order, and the layer created as "New"
            // is expected under the spelling "new".
            Assert.Equal(new[] { "0", "P_Walls", "Xref$0$Walls", "P_Arch-Doors", "P_new", "P_Doors" }, names);
        }

        [Fact]
        public void XDataIsWrittenReadAndRemovedPerApplication()
        {
            ObjectId id = ObjectId.Null;
            var doc = Open("xdata.dwg", (db, tr, ms) => id = ms.AppendEntity(new Circle(Point3d.Origin, new Vector3d(0, 0, 1), 1)));

            // Each call registers the application name if needed and stores the text under that
            // name, so the entity ends with data for two applications.
            XDataTools.SetXData("JALRITIX", "room 1.02", true, id);
            XDataTools.SetXData("OTHER", "keep", true, id);
            // The read returns the data of both applications as name and value pairs in the order
            // written, not only the entries of the named application.
            Assert.Equal(new[] { "JALRITIX", "room 1.02", "OTHER", "keep" }, XDataTools.GetXData("JALRITIX", true, id).Cast<string>());
            using (var tr = doc.Database.TransactionManager.StartTransaction())
                Assert.True(((RegAppTable)tr.GetObject(doc.Database.RegAppTableId, OpenMode.ForRead)).Has("JALRITIX"));

            // Removing one application's data leaves the other application's entries untouched.
            XDataTools.RemoveXData("JALRITIX", true, id);
            Assert.Equal(new[] { "OTHER", "keep" }, XDataTools.GetXData("JALRITIX", true, id).Cast<string>());
        }

        [Fact]
        public void SelectionTakesThePickfirstSetOrAsksForObjects()
        {
            ObjectId a = ObjectId.Null, b = ObjectId.Null;
            var doc = Open("select.dwg", (db, tr, ms) =>
            {
                a = ms.AppendEntity(new Circle(Point3d.Origin, new Vector3d(0, 0, 1), 1));
                b = ms.AppendEntity(new DBText { TextString = "x" });
            });

            var asked = new Selection();
            // Handles separated by a space answer the object prompt with both entities in the
            // order given.
            doc.Editor.Input.Enqueue(a.Handle + " " + b.Handle);
            Assert.True(asked.CollectObjectIDs(false));
            Assert.Equal(new[] { a, b }, asked.ObjectIDs);

            var single = new Selection();
            doc.Editor.Input.Enqueue(b.Handle + " " + a.Handle);
            // With true only one object is taken, the first handle given, so b is kept and a is
            // dropped.
            Assert.True(single.CollectObjectIDs(true));
            Assert.Equal(new[] { b }, single.ObjectIDs);

            // An allowed base class admits the entities derived from it only.
            var curves = new Selection();
            // Circle derives from Curve and DBText does not, so the text is filtered out.
            curves.AllowedClasses.Add(typeof(Curve), false);
            doc.Editor.Input.Enqueue(a.Handle + " " + b.Handle);
            Assert.True(curves.CollectObjectIDs(false));
            Assert.Equal(new[] { a }, curves.ObjectIDs);

            var implied = new Selection();
            implied.AllowedClasses.Add(typeof(Circle), false);
            // With a pick-first set present, it is used without reading the queued input, and the
            // allowed Circle class passes a.
            doc.Editor.PickFirst = new[] { a };
            Assert.True(implied.CollectObjectIDs(false));
            Assert.Equal(new[] { a }, implied.ObjectIDs);
            // Clears the pick-first set so the last call has neither pre-selected objects nor
            // input.
            doc.Editor.PickFirst = new ObjectId[0];

            // With nothing selected and nothing queued, collection reports false.
            Assert.False(new Selection().CollectObjectIDs(false));
        }

        [Fact]
        public void RegistrationRecordIsStoredInTheNamedObjectsDictionaryAndReadBack()
        {
            var doc = Open("reg.dwg", (db, tr, ms) => { });
            var reg = new AppRegistration();
            var written = new Xrecord { Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, "licensed")) };

            // The last argument true writes the given record under the three keys, and false reads
            // it back into the ref argument.
            reg.CheckRegistrationInformationForDWG("JalriTix", "Acd", "Module", ref written, true);
            Xrecord read = null;
            reg.CheckRegistrationInformationForDWG("JalriTix", "Acd", "Module", ref read, false);
            Xrecord missing = new Xrecord();
            // A key with no stored record sets the ref argument to null, replacing the empty
            // record passed in.
            reg.CheckRegistrationInformationForDWG("JalriTix", "Acd", "Other", ref missing, false);

            Assert.Equal("licensed", read.Data.AsArray()[0].Value);
            Assert.Null(missing);
            // Calling it twice gives the same result, so an existing base entry is reused rather
            // than added again.
            Assert.Equal(reg.CreateBaseDictionaryEntry("JalriTix"), reg.CreateBaseDictionaryEntry("JalriTix"));
        }

        [Fact]
        public void ZoomToHandleShowsTheEntityWithMarginAndScaleKeepsTheBasePoint()
        {
            ObjectId id = ObjectId.Null;
            var doc = Open("zoom.dwg", (db, tr, ms) => id = ms.AppendEntity(new Circle(new Point3d(10, 0, 0), new Vector3d(0, 0, 1), 5)));

            // The circle spans x 5 to 15 and y -5 to 5, a 10 by 10 extent centred on (10, 0); the
            // expected 12 by 12 view adds one unit on every side.
            new ZoomTools().ZoomToHandle(id.Handle.ToString());
            var view = doc.Editor.CurrentView;
            Assert.Equal(new Point2d(10, 0), view.CenterPoint);
            Assert.Equal(12, view.Width, 9);
            Assert.Equal(12, view.Height, 9);

            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                // Scaling by 0.5 about the origin moves the centre from (10, 0) to (5, 0) and
                // halves the radius from 5 to 2.5.
                Scale.ScaleObject(tr, id, new Point3d(0, 0, 0), 0.5);
                tr.Commit();
            }
            var circle = Get<Circle>(id);
            Assert.Equal(new Point3d(5, 0, 0), circle.Center);
            Assert.Equal(2.5, circle.Radius, 9);
        }

        [Fact]
        public void CleanupResetsSelectedEntitiesAndTheContentsOfTheirBlocksToByLayer()
        {
            ObjectId circle = ObjectId.Null, inner = ObjectId.Null, bref = ObjectId.Null;
            var doc = Open("cleanup.dwg", (db, tr, ms) =>
            {
                // The text inside the block has its own colour 2, so resetting it shows that the
                // contents of a selected block reference are changed too.
                var text = new DBText { TextString = "x", ColorIndex = 2 };
                var block = AddBlock(db, tr, "B", text);
                inner = text.ObjectId;
                circle = ms.AppendEntity(new Circle(Point3d.Origin, new Vector3d(0, 0, 1), 1) { ColorIndex = 1, LineWeight = LineWeight.LineWeight050 });
                bref = ms.AppendEntity(new BlockReference(Point3d.Origin, block) { ColorIndex = 3 });
            });
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                ((Entity)tr.GetObject(circle, OpenMode.ForWrite)).Linetype = "Continuous";
                tr.Commit();
            }

            // The two "N" answer the yes or no prompts before the object prompt, and the selection
            // holds the circle and the block reference.
            foreach (var answer in new[] { "N", "N", circle.Handle + " " + bref.Handle }) doc.Editor.Input.Enqueue(answer);
            new CleanupDWG().RunCleanUp();

            var c = Get<Circle>(circle);
            // Colour index 256 means ByLayer, which the circle, the reference and the text inside
            // the block are all expected to have.
            Assert.Equal(256, c.ColorIndex);
            Assert.Equal("ByLayer", c.Linetype);
            Assert.Equal(LineWeight.ByLayer, c.LineWeight);
            Assert.Equal(256, Get<BlockReference>(bref).ColorIndex);
            Assert.Equal(256, Get<DBText>(inner).ColorIndex);
        }

        [Fact]
        public void HostRunsAPluginCommandOnADrawingAndSavesIt()
        {
            // A layer whose name contains "$0$" is expected to come through the prefix command
            // unchanged.
            string file = Save("hosted.dwg", (db, tr, ms) => { AddLayer(db, tr, "Walls"); AddLayer(db, tr, "Base$0$Walls"); });
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // The host loads the plugin, opens the drawing, feeds "A_" and then two commands as
            // input, and saves; the second command supplies "Sent_" itself, as the output check
            // below shows.
            string args = $"\"{Path.Combine(bin, "AcadTestPlugin.dll")}\" --open \"{file}\" --input A_ ACDLAYERPREFIX ACDPREFIXSENT --save";
            var (output, exitCode) = HostProgram.Run("AcadHost.exe", args, dir);
            // Passing the output as the message shows the host's log when the exit code is not
            // zero.
            Assert.True(exitCode == 0, output);

            Assert.Contains("AcadTestPlugin initialized", output);
            Assert.Contains("Enter Prefix for all Layers: Sent_", output);
            using (var db = new Database(false, true))
            {
                // Reads the saved file back into a fresh database, so the check sees what was
                // written to disk and not the host's memory.
                db.ReadDwgFile(file, FileOpenMode.OpenForReadAndAllShare, true, "");
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    var lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                    // "Sent_A_Walls" shows the two prefixes applied in order: "A_" first, then
                    // "Sent_" in front of it.
                    Assert.True(lt.Has("Sent_A_Walls"));
                    Assert.True(lt.Has("Base$0$Walls"));
                }
            }
        }
    }
}
