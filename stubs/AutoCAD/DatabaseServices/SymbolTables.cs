// Stand-in for AutoCAD's symbol tables (blocks, layers, linetypes, registered applications, text and dimension
// styles, views) and their records: records are looked up by name, case-insensitively; a layer added
// without a linetype gets Continuous, as in AutoCAD.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class SymbolTable : DBObject, IEnumerable
    {
        internal List<ObjectId> records = new List<ObjectId>();

        internal IEnumerable<SymbolTableRecord> Records =>
            records.Select(id => (SymbolTableRecord)db.Find(id.Value)).Where(r => r != null && !r.IsErased);

        internal SymbolTableRecord Lookup(string name) =>
            Records.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));

        public bool Has(string key) => Lookup(key) != null;
        public bool Has(ObjectId id) => records.Contains(id) && !id.IsErased;

        public ObjectId this[string key] => (Lookup(key) ?? throw new Runtime.Exception(ErrorStatus.KeyNotFound, "no record named " + key)).ObjectId;

        /// <summary>Adds a new record to the table and the database; a layer without a linetype gets Continuous.</summary>
        public ObjectId Add(SymbolTableRecord value)
        {
            // Add itself does not check that the table is open for write, while AutoCAD throws
            // eNotOpenForWrite for a table opened for read.
            if (db == null) throw new Runtime.Exception(ErrorStatus.NotApplicable, "table is not in a database");
            if (string.IsNullOrEmpty(value.Name) || Has(value.Name))
                throw new Runtime.Exception(ErrorStatus.DuplicateRecordName, "record name missing or in use: " + value.Name);
            if (value is LayerTableRecord layer && layer.linetypeId.IsNull)
                layer.linetypeId = (db.Find(db.LinetypeTableId.Value) as SymbolTable)?.Lookup("Continuous")?.ObjectId ?? ObjectId.Null;
            var id = db.AddObject(value, ObjectId);
            records.Add(id);
            return id;
        }

        public SymbolTableEnumerator GetEnumerator() => new SymbolTableEnumerator(Records.Select(r => r.ObjectId).ToList());
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SymbolTableEnumerator : IEnumerator<ObjectId>
    {
        readonly List<ObjectId> ids;
        int index = -1;
        internal SymbolTableEnumerator(List<ObjectId> ids) { this.ids = ids; }
        public ObjectId Current => ids[index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < ids.Count;
        public void Reset() => index = -1;
        public void Dispose() { }
    }

    public abstract class SymbolTableRecord : DBObject
    {
        internal string name;

        /// <summary>Names may not hold &lt;&gt;/\":;?*|,=` nor repeat another record's name in the table.</summary>
        public string Name
        {
            get => name;
            set
            {
                if (value == null || value.Trim().Length == 0 || (value.IndexOfAny("<>/\\\":;?*|,=`".ToCharArray()) >= 0 && !AllowsStarName(value)))
                    throw new Runtime.Exception(ErrorStatus.InvalidInput, "invalid symbol name: " + value);
                if (db != null && !ownerId.IsNull && db.Find(ownerId.Value) is SymbolTable table)
                {
                    var other = table.Lookup(value);
                    if (other != null && other != this) throw new Runtime.Exception(ErrorStatus.DuplicateRecordName, "name in use: " + value);
                }
                name = value;
            }
        }

        internal virtual bool AllowsStarName(string value) => false;
    }

    public class BlockTable : SymbolTable { }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";

        internal List<ObjectId> entities = new List<ObjectId>();
        internal UnitsValue units;
        internal string pathName;
        internal bool overlay;
        internal bool paperOrientation;
        [NonSerialized] Database xrefDatabase;

        internal override bool AllowsStarName(string value) =>
            value.StartsWith("*") && value.IndexOfAny("<>/\\\":;?|,=`".ToCharArray()) < 0;

        public bool IsLayout => name != null && (name.StartsWith(ModelSpace, StringComparison.OrdinalIgnoreCase) || name.StartsWith(PaperSpace, StringComparison.OrdinalIgnoreCase));
        public bool IsAnonymous => name != null && name.StartsWith("*") && !IsLayout;
        public bool IsFromExternalReference => !string.IsNullOrEmpty(pathName);
        public bool IsFromOverlayReference => IsFromExternalReference && overlay;

        public UnitsValue Units
        {
            get => units;
            set => units = value;
        }

        /// <summary>Path of an external reference's drawing.</summary>
        public string PathName
        {
            get => pathName ?? "";
            set { pathName = value; xrefDatabase = null; }
        }

        public void SetPaperOrientation(bool paperOriented) => paperOrientation = paperOriented;
        public bool PaperOrientation => paperOrientation;

        public ObjectId AppendEntity(Entity entity)
        {
            // AppendEntity itself does not check that the block is open for write, while AutoCAD
            // throws eNotOpenForWrite for a block opened for read.
            if (db == null) throw new Runtime.Exception(ErrorStatus.NotApplicable, "block is not in a database");
            entity.SetDatabaseDefaults(db);
            var id = db.AddObject(entity, ObjectId);
            entities.Add(id);
            return id;
        }

        internal IEnumerable<Entity> Entities =>
            entities.Select(id => db.Find(id.Value) as Entity).Where(e => e != null && !e.IsErased);

        public BlockTableRecordEnumerator GetEnumerator() => new BlockTableRecordEnumerator(Entities.Select(e => e.ObjectId).ToList());
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>The drawing of an external reference, read from PathName (relative to the host drawing's folder).</summary>
        public Database GetXrefDatabase(bool incrementUnresolved)
        {
            // The incrementUnresolved argument is ignored here, while AutoCAD uses it to raise the
            // xref's unresolved count; the stub instead reads the drawing from disk on the first
            // call and keeps it until PathName is set again.
            if (!IsFromExternalReference) return null;
            if (xrefDatabase == null)
            {
                string path = PathName;
                if (!System.IO.Path.IsPathRooted(path) && !string.IsNullOrEmpty(db.Filename))
                    path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(db.Filename), path);
                if (!System.IO.File.Exists(path)) return null;
                var xdb = new Database(false, true);
                xdb.ReadDwgFile(path, FileOpenMode.OpenForReadAndAllShare, true, "");
                xdb.xrefHost = db;
                xrefDatabase = xdb;
            }
            return xrefDatabase;
        }
    }

    public class BlockTableRecordEnumerator : SymbolTableEnumerator
    {
        internal BlockTableRecordEnumerator(List<ObjectId> ids) : base(ids) { }
    }

    public class LayerTable : SymbolTable { }

    public class LayerTableRecord : SymbolTableRecord
    {
        internal short colorIndex = 7;
        internal bool frozen;
        internal bool off;
        internal bool notPlottable;
        internal LineWeight lineWeight = LineWeight.ByLineWeightDefault;

        public bool IsPlottable { get => !notPlottable; set => notPlottable = !value; }
        internal ObjectId linetypeId;

        public Color Color
        {
            get => Color.FromColorIndex(ColorMethod.ByAci, colorIndex);
            // Only the ACI index is stored, so a true color set here reads back as an ACI color,
            // while an AutoCAD layer keeps the full color.
            set => colorIndex = value.ColorIndex;
        }

        public bool IsFrozen
        {
            get => frozen;
            set => frozen = value;
        }

        public bool IsOff
        {
            get => off;
            set => off = value;
        }

        public LineWeight LineWeight
        {
            get => lineWeight;
            set => lineWeight = value;
        }

        public ObjectId LinetypeObjectId
        {
            get => linetypeId;
            set => linetypeId = value;
        }
    }

    public class LinetypeTable : SymbolTable { }
    /// <summary>
    /// These records hold only a name here, while AutoCAD's linetype, registered application and
    /// text style records carry their own properties.
    /// </summary>
    public class LinetypeTableRecord : SymbolTableRecord { }
    public class RegAppTable : SymbolTable { }
    public class RegAppTableRecord : SymbolTableRecord { }
    public class TextStyleTable : SymbolTable { }
    public class TextStyleTableRecord : SymbolTableRecord { }
    public class DimStyleTable : SymbolTable { }

    public class DimStyleTableRecord : SymbolTableRecord
    {
        internal short dimclrd = 0, dimclre = 0, dimclrt = 0, dimtfillclr = 0;
        internal int dimtfill;

        public Color Dimclrd { get => Aci(dimclrd); set => dimclrd = value.ColorIndex; }
        public Color Dimclre { get => Aci(dimclre); set => dimclre = value.ColorIndex; }
        public Color Dimclrt { get => Aci(dimclrt); set => dimclrt = value.ColorIndex; }
        public Color Dimtfillclr { get => Aci(dimtfillclr); set => dimtfillclr = value.ColorIndex; }
        /// <summary>Text background fill: 0 none, 1 drawing background, 2 Dimtfillclr.</summary>
        public int Dimtfill { get => dimtfill; set => dimtfill = value; }

        /// <summary>
        /// Dimension colors keep only their ACI index here, while AutoCAD lets these properties
        /// hold true colors.
        /// </summary>
        static Color Aci(short index) => Color.FromColorIndex(ColorMethod.ByAci, index);
    }

    public class ViewTable : SymbolTable { }

    public class ViewTableRecord : SymbolTableRecord
    {
        internal Point2d centerPoint;
        internal double height, width;

        public Point2d CenterPoint { get => centerPoint; set => centerPoint = value; }
        public double Height { get => height; set => height = value; }
        public double Width { get => width; set => width = value; }
    }
}
