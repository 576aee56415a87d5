/*
 * Builds drawings in code, runs JalriTix.Cad.Aca jobs on them and checks the property values,
 * selections, images, walls and attributes those jobs leave behind. NewDrawing registers the three
 * property-set definitions and the named styles, then hands model space to a callback that adds
 * the test's objects in the same transaction. AddSpace, Furniture and Set attach property sets and
 * write values, Style looks up a style by name, and Value reads results back through
 * MyPropertyManager. Jobs that prompt get their answers queued on doc.Editor.Input beforehand.
 * Jobs that open modal dialogs run inside Dismissing, which closes the dialogs and returns their
 * texts.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using Autodesk.Aec.Arch.DatabaseServices;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using JalriTix.Cad.Aca.Fm;
using JalriTix.Cad.Aca.Property.Exchange;
using JalriTix.Cad.Aca.PropertyManager;
using JalriTix.Cad.Aca.Updater;
using JalriTix.Cad.Aca.Utils;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Belmevex.Suite.Tests
{
    /// <summary>JalriTix.Cad.Aca's CAFM and property-set jobs on drawings built in the AutoCAD stand-in (settings from JalriTix.Cad.Aca.dll.config).</summary>
    public class AcaTests
    {
        /// <summary>A new active drawing (metres) with the CAFM property-set definitions and styles of the shipped settings.</summary>
        internal static Document NewDrawing(Action<Database, Transaction, BlockTableRecord> build)
        {
            var doc = Application.DocumentManager.Add(null);
            var db = doc.Database;
            // Metres are the default unit here; the feet-and-inches import test switches the unit
            // to inches inside its callback before adding spaces.
            db.Insunits = UnitsValue.Meters;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                // The applies-to filters decide which object kinds may carry each set:
                // BeltalioCAFM only spaces, the inventory set multi-view blocks and mass elements,
                // DeviceToRoom plain block references. The property-set test relies on this when a
                // block reference receives no BeltalioCAFM set.
                Definition(db, "BeltalioCAFM", new[] { "AecDbSpace" }, ("RaumNummer", DataType.Text), ("NettoFlaeche", DataType.Real),
                    ("NettoFlaecheMitEinbauten", DataType.Real), ("Reinigungsflaeche", DataType.Real), ("Geschoss", DataType.Integer));
                Definition(db, "BeltalioCAFM_Inventar", new[] { "AecDbMultiViewBlockReference", "AecDbMassElement" }, ("RaumNummer", DataType.Text),
                    ("Flaeche", DataType.Real), ("Fest", DataType.TrueFalse), ("Zusatzflaeche", DataType.TrueFalse));
                Definition(db, "DeviceToRoom", new[] { "AcDbBlockReference" }, ("Spacename", DataType.Text), ("SpaceHandle", DataType.Text));
                // Styles are registered under fixed names so that Style<T> can find them later by
                // the same name.
                new DictionarySpaceStyle(db).AddNewRecord("Raum", new SpaceStyle());
                new DictionaryMassElementStyle(db).AddNewRecord("Raumzusatz", new MassElementStyle());
                new DictionaryMultiViewBlockDefinition(db).AddNewRecord("Moebel_Rechteckig", new MultiViewBlockDefinition());
                // The callback gets model space already open for write inside this transaction, so
                // anything it appends is committed with the definitions when it returns.
                build(db, tr, (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite));
                tr.Commit();
            }
            return doc;
        }

        /// <summary>
        /// Creates a property-set definition, registers it under its name, and then adds one
        /// property per tuple with the requested data type.
        /// </summary>
        static PropertySetDefinition Definition(Database db, string name, string[] appliesTo, params (string name, DataType type)[] props)
        {
            var psd = new PropertySetDefinition();
            var filter = new StringCollection();
            filter.AddRange(appliesTo);
            psd.SetAppliesToFilter(filter, false);
            new DictionaryPropertySetDefinitions(db).AddNewRecord(name, psd);
            foreach (var p in props)
            {
                var def = new PropertyDefinition { Name = p.name, DataType = p.type };
                // Only NettoFlaeche is automatic: it takes the space's Area. A 5 x 4 outline
                // therefore reads "20", and a space created without a base profile reads "0".
                if (p.name == "NettoFlaeche") def.SetAutomaticData("AecDbSpace", "Area");
                psd.Definitions.Add(def);
            }
            return psd;
        }

        /// <summary>
        /// Builds the dictionary wrapper of type T through its constructor that takes a Database,
        /// using reflection, and returns the id stored under the name. A T without such a
        /// constructor throws at this point.
        /// </summary>
        static ObjectId Style<T>(Database db, string name) where T : Dictionary => ((Dictionary)Activator.CreateInstance(typeof(T), db)).GetAt(name);

        /// <summary>A w x h space at (x, y) with its room number.</summary>
        internal static Space AddSpace(Database db, BlockTableRecord ms, string code, double x, double w, double h)
        {
            // The space sits at (x, 0, 0) and its rectangle starts at the profile origin. A space
            // added with x = 2 and a 3 x 3 outline is therefore found at (2, 0, 0) with area 9.
            var space = new Space { Name = "Raum " + code, StyleId = Style<DictionarySpaceStyle>(db, "Raum"), Location = new Point3d(x, 0, 0) };
            space.BaseProfile = Autodesk.Aec.Geometry.Profile.CreateRectangle(w, h, 0, 0, false, new Point2d(0, 0));
            ms.AppendEntity(space);
            // The CAFM set is attached after the space is appended; the room number is then
            // written through Set.
            PropertyDataServices.AddPropertySet(space, new DictionaryPropertySetDefinitions(db).GetAt("BeltalioCAFM"));
            Set(space, "RaumNummer", code);
            return space;
        }

        /// <summary>
        /// Tries each attached set in turn. A set that lacks the property throws an AutoCAD runtime
        /// exception, which is swallowed, and the loop moves on. The method returns after the first
        /// successful write, and if no set has the property nothing is written and no error
        /// surfaces.
        /// </summary>
        static void Set(DBObject obj, string prop, object value)
        {
            foreach (ObjectId id in PropertyDataServices.GetPropertySets(obj))
            {
                var ps = (PropertySet)id.GetObject(OpenMode.ForWrite);
                try { ps.SetAt(ps.PropertyNameToId(prop), value); return; } catch (Autodesk.AutoCAD.Runtime.Exception) { }
            }
        }

        /// <summary>
        /// Appends the entity, attaches the inventory set and writes its room number and area.
        /// </summary>
        static T Furniture<T>(Database db, BlockTableRecord ms, T e, string room, double area, bool fixedOrAddon) where T : Geo
        {
            ms.AppendEntity(e);
            PropertyDataServices.AddPropertySet(e, new DictionaryPropertySetDefinitions(db).GetAt("BeltalioCAFM_Inventar"));
            Set(e, "RaumNummer", room);
            Set(e, "Flaeche", area);
            // The flag goes to Zusatzflaeche on mass elements and to Fest on everything else, so
            // true means add-on area for a mass element and fixed furniture for a block.
            Set(e, e is MassElement ? "Zusatzflaeche" : "Fest", fixedOrAddon);
            return e;
        }

        /// <summary>Runs the job, closing the modal dialogs it opens; gives their texts.</summary>
        internal static List<string> Dismissing(Action job, Func<System.Windows.Forms.Form, string> describe = null)
        {
            // The texts are collected in the order the dialogs are closed. A job that opens no
            // dialog gives an empty list, and the import tests count on exactly that.
            var shown = new List<string>();
            // A WinForms timer ticks on the calling thread, so its ticks arrive only while a modal
            // dialog opened by the job is running its message loop. A tick closes the dialog, and
            // control returns into the job.
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // The open modal forms are copied with ToList first, because closing a form
                    // changes Application.OpenForms during the loop.
                    foreach (var f in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.Modal).ToList())
                    {
                        // Without a describe function, a dialog is recorded as its title followed
                        // by the texts of its top-level controls, joined by spaces. That is why
                        // the area test can match a dialog by the start of its title.
                        shown.Add(describe != null ? describe(f) : string.Join(" ", new[] { f.Text }.Concat(f.Controls.Cast<System.Windows.Forms.Control>().Select(c => c.Text))));
                        f.Close();
                    }
                };
                timer.Start();
                job();
            }
            return shown;
        }

        /// <summary>
        /// Looks up the object with the same handle in another database. The tests use it to swap
        /// objects created before a save for their copies in the reopened file.
        /// </summary>
        static T Same<T>(Database db, T obj) where T : DBObject => (T)db.GetObjectId(false, obj.Handle, 0).GetObject(OpenMode.ForRead);

        /// <summary>
        /// Values come back as strings, for example "20" or "14.5", and as null for an unknown
        /// property name.
        /// </summary>
        internal static object Value(DBObject obj, string set, string prop) => new MyPropertyManager().GetPropertyValue(obj, set, prop);

        [Fact]
        public void SpaceAreasSubtractFixedAndMovableFurnitureAndAddAddonArea()
        {
            // These are set inside the build callback and then swapped for their counterparts in
            // the reopened drawing.
            Space room = null, twin1 = null, twin2 = null;
            var doc = NewDrawing((db, tr, ms) =>
            {
                room = AddSpace(db, ms, "101", 0, 5, 4);
                var mv = Style<DictionaryMultiViewBlockDefinition>(db, "Moebel_Rechteckig");
                Furniture(db, ms, new MultiViewBlockReference { BlockDefId = mv }, "101", 3, true);
                Furniture(db, ms, new MultiViewBlockReference { BlockDefId = mv }, "101", 4.5, false);
                Furniture(db, ms, new MassElement { StyleId = Style<DictionaryMassElementStyle>(db, "Raumzusatz") }, "101", 2, true);
                // This block names room 999, which no space has, so its area of 1 must not change
                // any result.
                Furniture(db, ms, new MultiViewBlockReference { BlockDefId = mv }, "999", 1, true);
                // The two spaces sharing number 102 have different areas, 4 and 9, so a result of
                // 0 cannot come from the outlines themselves.
                twin1 = AddSpace(db, ms, "102", 10, 2, 2);
                twin2 = AddSpace(db, ms, "102", 20, 3, 3);
            });

            // run on the drawing as saved and opened again (the stand-in's text form)
            string file = Path.Combine(Path.GetTempPath(), "spaces-" + Guid.NewGuid().ToString("N") + ".dwg");
            // The job runs against the reopened database, not the one built in memory, so saving
            // and reopening must happen before it.
            doc.Database.SaveAs(file, DwgVersion.Current);
            var opened = Application.DocumentManager.Open(file).Database;
            (room, twin1, twin2) = (Same(opened, room), Same(opened, twin1), Same(opened, twin2));
            // UpdateSpaceAreas takes no document argument; it runs while the reopened drawing is
            // the one just opened.
            var dialogs = Dismissing(Updater_Space.UpdateSpaceAreas);
            // The temporary file is deleted only after the job has finished with it.
            File.Delete(file);

            // net 20 (automatic, from the outline) + addon 2 - fixed 3 = 19; cleaning 22 - 3 - 4.5 = 14.5
            Assert.Equal("20", Value(room, "BeltalioCAFM", "NettoFlaeche"));
            Assert.Equal("19", Value(room, "BeltalioCAFM", "NettoFlaecheMitEinbauten"));
            Assert.Equal("14.5", Value(room, "BeltalioCAFM", "Reinigungsflaeche"));
            // a room number used twice gives both spaces zero, with a warning
            Assert.Contains(dialogs, d => d.StartsWith("CAFM Tools"));
            Assert.Equal("0", Value(twin1, "BeltalioCAFM", "Reinigungsflaeche"));
            Assert.Equal("0", Value(twin2, "BeltalioCAFM", "NettoFlaecheMitEinbauten"));
        }

        [Fact]
        public void PropertySetsAreAttachedOnlyWhereTheyApplyAndValuesSetAndReadByName()
        {
            Space space = null;
            BlockReference bref = null;
            NewDrawing((db, tr, ms) =>
            {
                space = new Space { StyleId = Style<DictionarySpaceStyle>(db, "Raum") };
                ms.AppendEntity(space);
                bref = new BlockReference(Point3d.Origin, ObjectId.Null);
                ms.AppendEntity(bref);
            });
            var pm = new MyPropertyManager();

            // With false the set is only looked for, and it is not there yet. With true it is
            // added and the call returns true; a second call with true still returns true.
            Assert.False(pm.CheckForPsetAtEntity("BeltalioCAFM", space.ObjectId, false));
            Assert.True(pm.CheckForPsetAtEntity("BeltalioCAFM", space.ObjectId, true));
            Assert.True(pm.CheckForPsetAtEntity("BeltalioCAFM", space.ObjectId, true));
            // After two calls that were allowed to add, only one set is attached, so an existing
            // set is not added twice.
            Assert.Single(PropertyDataServices.GetPropertySets(space));
            // not for block references, and no set of an unknown definition
            pm.CheckForPsetAtEntity("BeltalioCAFM", bref.ObjectId, true);
            Assert.Empty(PropertyDataServices.GetPropertySets(bref));
            // A definition name that the drawing does not hold gives false instead of an
            // exception.
            Assert.False(pm.AddPropertySetToEntity("Missing", space.ObjectId));

            Assert.True(pm.SetValuesFromPropertyByName("BeltalioCAFM", "RaumNummer", space, "A-12"));
            Assert.True(pm.SetValuesFromPropertyByName("BeltalioCAFM", "Geschoss", space, 3));
            // Writing fails because the space carries no DeviceToRoom set, since that definition
            // applies only to block references.
            Assert.False(pm.SetValuesFromPropertyByName("DeviceToRoom", "Spacename", space, "x"));
            Assert.Equal("A-12", pm.GetPropertyValue(space, "BeltalioCAFM", "RaumNummer"));
            Assert.Null(pm.GetPropertyValue(space, "BeltalioCAFM", "Unknown"));
            var all = pm.GetPropertiesAndValuesByStylename("BeltalioCAFM", space, true);
            // The dictionary keys have the form "Set:Property", and numbers are given back as
            // text.
            Assert.Equal("3", all["BeltalioCAFM:Geschoss"]);
            // "0" here is the automatic area of a space that has no outline.
            Assert.Equal("0", all["BeltalioCAFM:NettoFlaeche"]);
        }

        [Fact]
        public void ImportPropsWritesTableRowsByHandleConvertingToThePropertyType()
        {
            Space a = null, b = null;
            NewDrawing((db, tr, ms) => { a = AddSpace(db, ms, "1", 0, 1, 1); b = AddSpace(db, ms, "2", 5, 1, 1); });
            var dt = new DataTable();
            foreach (var c in new[] { "Handle", "BeltalioCAFM:RaumNummer", "BeltalioCAFM:Reinigungsflaeche", "BeltalioCAFM:Geschoss", "Comment", "BeltalioCAFM:NettoFlaecheMitEinbauten" })
                dt.Columns.Add(c, typeof(string));
            // The first row carries no real handle. The constructor argument 1 goes with it, and
            // no dialog may come of this row.
            dt.Rows.Add("header", "", "", "", "", "");
            // The cell texts test the conversion to each property's type. "12,5 m²" becomes 12.5
            // once the comma is read as a decimal mark and the unit is dropped, "1.204" in the
            // integer Geschoss becomes 1204, and "10,5m" becomes 10.5.
            dt.Rows.Add(a.Handle.ToString(), "R-101", "12,5 m²", "1.204", "x", "10,5m");
            dt.Rows.Add(b.Handle.ToString(), "R-102", "7.25", "2", "y", "3");

            // Column 4, "Comment", has no "Set:" prefix. Although it is listed among the property
            // columns, the import must show no dialog.
            Assert.Empty(Dismissing(new ImportProps(dt, 1) { HandleColumn = 0, PropertyColumns = new List<int> { 1, 2, 3, 4, 5 } }.ApplyDataTableToProps));

            Assert.Equal("R-101", Value(a, "BeltalioCAFM", "RaumNummer"));
            Assert.Equal("12.5", Value(a, "BeltalioCAFM", "Reinigungsflaeche"));
            Assert.Equal("1204", Value(a, "BeltalioCAFM", "Geschoss"));
            Assert.Equal("7.25", Value(b, "BeltalioCAFM", "Reinigungsflaeche"));
            Assert.Equal("10.5", Value(a, "BeltalioCAFM", "NettoFlaecheMitEinbauten"));
        }

        [Fact]
        public void ImportPropsReadsFeetAndInchesAndLogsADashInsteadOfWritingZero()
        {
            Space a = null, b = null;
            // In inches, the cleaning area of space b starts at 9, so the dash row can be checked
            // to leave the old value in place.
            NewDrawing((db, tr, ms) => { db.Insunits = UnitsValue.Inches; a = AddSpace(db, ms, "1", 0, 1, 1); b = AddSpace(db, ms, "2", 5, 1, 1); Set(b, "Reinigungsflaeche", 9.0); });
            var dt = new DataTable();
            foreach (var c in new[] { "Handle", "BeltalioCAFM:Reinigungsflaeche" })
                dt.Columns.Add(c, typeof(string));
            dt.Rows.Add("header", "");
            // Five feet ten and a half inches reads as 5 * 12 + 10.5 = 70.5 in drawing units.
            dt.Rows.Add(a.Handle.ToString(), "5'-10 1/2\"");
            dt.Rows.Add(b.Handle.ToString(), "-");

            // The dash produces exactly one dialog, and the feet-and-inches row produces none.
            Assert.Single(Dismissing(new ImportProps(dt, 1) { HandleColumn = 0, PropertyColumns = new List<int> { 1 } }.ApplyDataTableToProps));

            Assert.Equal("70.5", Value(a, "BeltalioCAFM", "Reinigungsflaeche"));
            Assert.Equal("9", Value(b, "BeltalioCAFM", "Reinigungsflaeche"));
        }

        [Fact]
        public void PropertySelectionLeavesOutAnObjectFailingAnEarlierCondition()
        {
            Space a = null, b = null;
            // Both spaces get floor 2, so only the room-number condition can tell them apart.
            var doc = NewDrawing((db, tr, ms) => { a = AddSpace(db, ms, "1", 0, 1, 1); b = AddSpace(db, ms, "2", 5, 1, 1); Set(a, "Geschoss", 2); Set(b, "Geschoss", 2); });
            var set = (PropertySet)PropertyDataServices.GetPropertySets(a)[0].GetObject(OpenMode.ForRead);
            var conditions = new PropCheckedDictionary();
            // The conditions are checked in the order they were added. Space a has room number "1"
            // and fails the first condition, even though it passes the floor condition.
            conditions.Add(PropertySetType.ObjectBased, set.PropertySetDefinition, set.PropertyNameToId("RaumNummer"), "2");
            conditions.Add(PropertySetType.ObjectBased, set.PropertySetDefinition, set.PropertyNameToId("Geschoss"), "2");

            using (var tr = doc.Database.TransactionManager.StartTransaction())
                conditions.SetImpliedSelectionSet(doc.Database, tr, doc.Editor);

            // Only b, with room number "2" and floor 2, ends up in the implied selection.
            Assert.Equal(new[] { b.ObjectId }, doc.Editor.SelectImplied().Value.GetObjectIds());
        }

        [Fact]
        public void RoomRelationsLinkTheBlocksInsideASpaceToIt()
        {
            Space space = null;
            BlockReference inside = null, outside = null;
            var doc = NewDrawing((db, tr, ms) =>
            {
                space = AddSpace(db, ms, "7", 0, 5, 4);
                space.Name = "Buero";
                // The block at (1, 1, 3) lies within the 5 x 4 outline in plan; its height of 3 is
                // not meant to exclude it. The block at x = 6 lies past the outline's right edge
                // at x = 5.
                inside = new BlockReference(new Point3d(1, 1, 3), ObjectId.Null);
                outside = new BlockReference(new Point3d(6, 1, 0), ObjectId.Null);
                ms.AppendEntity(inside);
                ms.AppendEntity(outside);
            });
            // The answers are consumed in order: "N" first, then the space's handle, then both
            // block handles in one answer, and an empty answer last.
            foreach (var answer in new[] { "N", space.Handle.ToString(), inside.Handle + " " + outside.Handle, "" })
                doc.Editor.Input.Enqueue(answer);

            new RoomRelations().FindRoomRelations();

            // The space's Name, not its room number, goes into Spacename, and its handle goes into
            // SpaceHandle.
            Assert.Equal("Buero", Value(inside, "DeviceToRoom", "Spacename"));
            Assert.Equal(space.Handle.ToString(), Value(inside, "DeviceToRoom", "SpaceHandle"));
            // The outside block gets no DeviceToRoom set at all, not even one with empty values.
            Assert.Empty(PropertyDataServices.GetPropertySets(outside));
        }

        [Fact]
        public void PointInsideTestsOfTheRoomOutline()
        {
            NewDrawing((db, tr, ms) => { });
            var pl = new Polyline();
            // The fourth vertex, (2, 2), cuts a notch down from the top edge. (2, 3) lies inside
            // that notch and so outside the shape, although it is inside the bounding square.
            foreach (var p in new[] { new Point2d(0, 0), new Point2d(4, 0), new Point2d(4, 4), new Point2d(2, 2), new Point2d(0, 4) })
                pl.AddVertexAt(pl.NumberOfVertices, p, 0, 0, 0);
            // An open polyline is refused before any point test is made.
            Assert.Equal(PointResult.CurveNotClosed, RoomRelationTools.isPointInside(new Point3d(1, 1, 0), pl));
            pl.Closed = true;
            Assert.Equal(PointResult.PointInsideCurve, RoomRelationTools.isPointInside(new Point3d(1, 1, 0), pl));
            Assert.Equal(PointResult.PointInsideCurve, RoomRelationTools.isPointInside(new Point3d(0.25, 1, 0), pl));
            // (4, 1) lies on the right edge, which is reported separately from inside.
            Assert.Equal(PointResult.PointOnCurve, RoomRelationTools.isPointInside(new Point3d(4, 1, 0), pl));
            Assert.Equal(PointResult.PointOutsideCurve, RoomRelationTools.isPointInside(new Point3d(2, 3, 0), pl));
            Assert.Equal(PointResult.PointOutsideCurve, RoomRelationTools.isPointInside(new Point3d(9, 1, 0), pl));
        }

        [Fact]
        public void CodesOfThePickedLocationAreDrawnAsImagesIntoTheTitleBlock()
        {
            string dir = Path.Combine(Path.GetTempPath(), "aca-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            ObjectId xrefRef = ObjectId.Null, location = ObjectId.Null, title = ObjectId.Null;
            var built = NewDrawing((db, tr, ms) =>
            {
                var bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                ((RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForWrite)).Add(new RegAppTableRecord { Name = "TELRATEC" });
                var frame = new BlockTableRecord { Name = "SAVE_ZKOPF" };
                bt.Add(frame);
                foreach (var (type, x) in new[] { ("DOTMATRIX", 10.0), ("QRCODE", 50.0) })
                    frame.AppendEntity(new DBPoint(new Point3d(x, 5, 0)) { XData = new ResultBuffer(new TypedValue(1001, "TELRATEC"), new TypedValue(1000, type)) });
                var paper = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockPaperSpaceId(db), OpenMode.ForWrite);
                // The title block is placed at x = 100 in paper space, so its markers land at 110
                // and 150. Those are the image origins asserted below.
                var titleRef = new BlockReference(new Point3d(100, 0, 0), frame.ObjectId);
                title = paper.AppendEntity(titleRef);
                titleRef.AttributeCollection.AppendAttribute(new AttributeReference { Tag = "READOUT_FMS_NUMMER" });
                // A block with a PathName makes this reference the one picked first, by its
                // handle.
                xrefRef = ms.AppendEntity(new BlockReference(Point3d.Origin, bt.Add(new BlockTableRecord { Name = "Plan", PathName = "Plan.dwg" })));
                new DictionaryMultiViewBlockDefinition(db).AddNewRecord("Standort", new MultiViewBlockDefinition());
                var mv = new MultiViewBlockReference { BlockDefId = Style<DictionaryMultiViewBlockDefinition>(db, "Standort") };
                location = ms.AppendEntity(mv);
                PropertyDataServices.AddPropertySet(mv, new DictionaryPropertySetDefinitions(db).GetAt("DeviceToRoom"));
                // Spacename 4711 on the location block supplies the middle part of each image file
                // name and the readout text.
                Set(mv, "Spacename", "4711");
            });
            string file = Path.Combine(dir, "A1.dwg");
            built.Database.SaveAs(file, DwgVersion.Current);
            var doc = Application.DocumentManager.Open(file);
            // The title block lives in paper space, so Layout1 is made current before the job
            // runs.
            LayoutManager.Current.CurrentLayout = "Layout1";
            // The first queued answer picks the referenced plan and the second the location block.
            doc.Editor.Input.Enqueue(xrefRef.Handle.ToString());
            doc.Editor.Input.Enqueue(location.Handle.ToString());

            new JalriTix.Cad.Aca.Tags.TagHandler().GenerateCodes();

            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var paper = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockPaperSpaceId(doc.Database), OpenMode.ForRead);
                var images = paper.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<RasterImage>().ToList();
                Assert.Equal(new[] { new Point3d(110, 5, 0), new Point3d(150, 5, 0) }, images.Select(i => i.Orientation.Origin));
                Assert.All(images, i => Assert.Equal(36, i.Orientation.Xaxis.X));
                var defs = images.Select(i => (RasterImageDef)tr.GetObject(i.ImageDefId, OpenMode.ForRead)).ToList();
                // The file names follow the pattern drawing name, location Spacename and code
                // type, for example A1.4711.QRCODE.png.
                Assert.Equal(new[] { "A1.4711.DOTMATRIX.png", "A1.4711.QRCODE.png" }, defs.Select(d => Path.GetFileName(d.SourceFileName)));
                Assert.All(defs, d => Assert.True(d.IsLoaded));
                // The title block is looked up again by handle, because the document was reopened
                // from disk. Its only attribute is the readout that receives the number.
                var readout = (AttributeReference)tr.GetObject(((BlockReference)tr.GetObject(doc.Database.GetObjectId(false, title.Handle, 0), OpenMode.ForRead)).AttributeCollection.Cast<ObjectId>().Single(), OpenMode.ForRead);
                Assert.Equal("4711", readout.TextString);
            }
        }

        [Fact]
        public void DisplayThemeGetsAComponentPerFloorKeepingKnownColours()
        {
            ObjectId theme = ObjectId.Null, style = ObjectId.Null;
            var doc = NewDrawing((db, tr, ms) =>
            {
                var dts = new DisplayThemeStyle();
                new DictionaryDisplayThemeStyle(db).AddNewRecord("Geschosse", dts);
                // DE1 starts with colour 5, which must survive the update. DE9 is there to show
                // that a component not matching any floor ends up gone.
                var old = new DisplayThemeComponentBase { Name = "DE1" };
                ((DisplayComponentEntity)old.DisplayProperties).ColorIndex = 5;
                dts.DisplayThemeComponents.Add(old);
                dts.DisplayThemeComponents.Add(new DisplayThemeComponentBase { Name = "DE9" });
                style = dts.ObjectId;
                theme = ms.AppendEntity(new DisplayTheme { StyleId = style });
                int i = 0;
                // "R" + i reads i before 10 * i++ increments it, so the spaces are R0 to R3 at x =
                // 0, 10, 20 and 30, with floors 2, 1, 2 and 0.
                foreach (var floor in new[] { 2, 1, 2, 0 })
                    Set(AddSpace(db, ms, "R" + i, 10 * i++, 2, 2), "Geschoss", floor);
            });
            // The display theme is picked by its handle.
            doc.Editor.Input.Enqueue(theme.Handle.ToString());

            new Updater_DisplayThemes().UpdateDisplaytheme();

            var components = ((DisplayThemeStyle)style.GetObject(OpenMode.ForRead)).DisplayThemeComponents.Cast<DisplayThemeComponentBase>().ToList();
            // After the update the style holds DE1 and DE2 only. DE1 keeps colour 5 and DE2 gets
            // colour 7.
            Assert.Equal(new[] { "DE1", "DE2" }, components.Select(c => c.Name));
            Assert.Equal(new short[] { 5, 7 }, components.Select(c => ((DisplayComponentEntity)c.DisplayProperties).ColorIndex));
            var rule = components[1].Rules.DisplayThemeRules.Single();
            // DE2's single rule compares BeltalioCAFM Geschoss with "2".
            Assert.Equal(("BeltalioCAFM", "Geschoss", "2"), (rule.PropertyOwnerName, rule.PropertyName, rule.Value));
        }

        [Fact]
        public void WallIsGeneratedBetweenTwoParallelLines()
        {
            var wall = GeneratedWalls(new Line(new Point3d(0, 0, 0), new Point3d(5000, 0, 0)), new Line(new Point3d(0, 240, 0), new Point3d(5000, 240, 0))).Single();
            Assert.Equal(240, wall.InstanceWidth);
            Assert.Equal(new[] { 120.0, 120.0, 5000.0 }, new[] { wall.StartPoint.Y, wall.EndPoint.Y, wall.Length });

            // A second wall whose lines and midline have the same coordinate sums as the first one's
            var walls = GeneratedWalls(new Line(new Point3d(0, 0, 0), new Point3d(5000, 0, 0)), new Line(new Point3d(0, 240, 0), new Point3d(5000, 240, 0)),
                new Line(new Point3d(6000, -7000, 0), new Point3d(6000, 0, 0)), new Line(new Point3d(6240, -7000, 0), new Point3d(6240, 0, 0)));
            // The lines' coordinate sums are 5000 and 5480 for both pairs, and both midlines sum
            // to 5240. Finding two walls, starting at x = 0 and x = 6120, shows they are not
            // merged as duplicates.
            Assert.Equal(new[] { 0.0, 6120.0 }, walls.Select(w => w.StartPoint.X).OrderBy(x => x));
        }

        [Fact]
        public void WallIsGeneratedBetweenTwoParallelLinesSlopingDown()
        {
            // The first line runs along (4000, -3000), which has length 5000. The offset (144,
            // 192) is perpendicular to it, because 4000 * 144 - 3000 * 192 = 0, and has length
            // 240.
            var wall = GeneratedWalls(new Line(new Point3d(0, 3000, 0), new Point3d(4000, 0, 0)), new Line(new Point3d(144, 3192, 0), new Point3d(4144, 192, 0))).Single();
            Assert.Equal(240, wall.InstanceWidth, 6);
            // The midline is the first line shifted by half the offset, (72, 96), so it runs from
            // (72, 3096) to (4072, 96). Results are rounded to six places to absorb floating-point
            // error.
            Assert.Equal(new[] { 72.0, 3096.0, 4072.0, 96.0 }, new[] { wall.StartPoint.X, wall.StartPoint.Y, wall.EndPoint.X, wall.EndPoint.Y }.Select(v => Math.Round(v, 6)));
        }

        /// <summary>The wall generator's steps on a drawing of the given lines; the walls it adds.</summary>
        static Wall[] GeneratedWalls(params Line[] lines)
        {
            // Each call builds its own drawing holding only the given lines.
            var doc = NewDrawing((db, tr, ms) => { foreach (var l in lines) ms.AppendEntity(l); });
            var settings = new JalriTix.Cad.Aca.GeoLib.Settings();
            var borders = new JalriTix.Cad.Aca.GeoLib.Borders();
            var neighbours = new JalriTix.Cad.Aca.GeoLib.Neighbours();
            var handler = new JalriTix.Cad.Aca.BuildingEditor.BuildingHandler();
            // Every line is collected into the same borders and neighbours before any neighbour
            // search starts, and the later steps all read the one settings object.
            foreach (var l in lines) handler.CollectLines(l, borders, neighbours, settings);
            var geo = new JalriTix.Cad.Aca.GeoLib.GeoUtils { MySettings = settings };
            // The steps run in a fixed order: pairs found from borders, then colinear merging,
            // then extension, and walls are generated only after that.
            geo.FindNeighboursFromBorders(borders, neighbours);
            geo.FindColinearNeighbours(neighbours);
            geo.ExtendMasterNeighbours(neighbours);

            handler.GenerateWalls(neighbours, settings);

            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(doc.Database), OpenMode.ForRead);
                // The walls are read back in a new transaction from the model space of this call's
                // drawing.
                return ms.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<Wall>().ToArray();
            }
        }

        [Fact]
        public void ConfigurationEditorOpensOnTheLibrarysSettings()
        {
            // The describe function casts the dialog to the configuration editor and records the
            // file it opened.
            var shown = Dismissing(JalriTix.Cad.Aca.ACAConfiguration.EditConfiguration, f => ((JalriTix.ConfigManager.Editor.ConfigEditor)f).ConfigFilename);
            Assert.Equal(JalriTix.Cad.Aca.ACAConfiguration.ConfigMan.MyConfiguration.FilePath, shown.Single());
            Assert.EndsWith("JalriTix.Cad.Aca.dll.config", shown.Single());
        }

        [Fact]
        public void FmBlocksCarryThePropertyValuesAsAttributes()
        {
            Space space = null;
            var doc = NewDrawing((db, tr, ms) =>
            {
                var bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                // FM_Block is defined empty; the job fills in its attributes.
                bt.Add(new BlockTableRecord { Name = "FM_Block" });
                space = AddSpace(db, ms, "201", 2, 3, 3);
            });

            new BlockFMTools().CreateBlockDefs();

            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(doc.Database), OpenMode.ForRead);
                var fm = ms.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>().Single();
                Assert.Equal("FM_Block", fm.Name);
                // The block is placed at the space's location, (2, 0, 0).
                Assert.Equal(new Point3d(2, 0, 0), fm.Position);
                var attributes = fm.AttributeCollection.Cast<ObjectId>().Select(id => (AttributeReference)tr.GetObject(id, OpenMode.ForRead)).ToDictionary(r => r.Tag, r => r.TextString);
                Assert.Equal("201", attributes["BeltalioCAFM:RaumNummer"]);
                // NettoFlaeche is the automatic area of the 3 x 3 outline, 9. Attribute tags use
                // the "Set:Property" form.
                Assert.Equal("9", attributes["BeltalioCAFM:NettoFlaeche"]);
            }
        }

        [Fact]
        public void FmBlocksInExplodeModeKeepAnObjectWhoseExplodeGivesNoBlock()
        {
            Autodesk.Aec.Building.Elec.DatabaseServices.Device device = null;
            NewDrawing((db, tr, ms) =>
            {
                var style = new Autodesk.Aec.Building.Elec.DatabaseServices.DeviceStyle();
                new Autodesk.Aec.Building.Elec.DatabaseServices.DictionaryDeviceStyle(db).AddNewRecord("Sensor", style);
                device = new Autodesk.Aec.Building.Elec.DatabaseServices.Device { StyleId = style.ObjectId };
                ms.AppendEntity(device);
                PropertyDataServices.AddPropertySet(device, new DictionaryPropertySetDefinitions(db).GetAt("BeltalioCAFM_Inventar"));
            });
            // The library reads the .config file beside its own assembly. The test switches
            // InsertBlock to False there for this run only.
            string config = typeof(BlockFMTools).Assembly.Location + ".config", text = File.ReadAllText(config);
            File.WriteAllText(config, text.Replace("\"InsertBlock\" value=\"True\"", "\"InsertBlock\" value=\"False\""));
            // The original text is written back in finally, so a failing job cannot leave the
            // changed setting behind for other tests.
            try { new BlockFMTools().CreateBlockDefs(); }
            finally { File.WriteAllText(config, text); }

            // Exploding this device gives no block, so the object must be kept rather than erased.
            Assert.False(device.IsErased);
        }
    }
}
