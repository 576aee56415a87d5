// Stand-in for AutoCAD's Database: an in-memory drawing of objects by handle, with its symbol tables, named-objects
// dictionary and layouts; ReadDwgFile/SaveAs read and write the stand-in's plain text form (see DrawingFile).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DwgVersion
    {
        Current = 0,
        AC1024 = 29,
        AC1027 = 31,
        AC1032 = 33
    }

    public enum FileOpenMode
    {
        OpenForReadAndReadShare = 1,
        OpenForReadAndWriteNoShare = 2,
        OpenForReadAndAllShare = 3,
        OpenTryForReadShare = 4
    }

    public partial class Database : IDisposable
    {
        [NonSerialized] readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        [NonSerialized] TransactionManager transactionManager;
        [NonSerialized] string filename = "";
        [NonSerialized] ObjectContextManager contextManager;
        [NonSerialized] internal Database xrefHost;
        long nextHandle = 1;
        internal ObjectId blockTableId, layerTableId, linetypeTableId, regAppTableId, textStyleTableId, dimStyleTableId, viewTableId;
        internal ObjectId namedObjectsDictionaryId, layoutDictionaryId, plotSettingsDictionaryId;
        ObjectId clayer;
        UnitsValue insunits = UnitsValue.Millimeters;
        internal string currentLayout = "Model";

        /// <summary>
        /// buildDefaultDrawing gives the tables, layer "0", the standard styles, model space and one
        /// paper-space layout; without it the database stays empty until ReadDwgFile fills it.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            // noDocument is ignored in this stub; in AutoCAD it decides whether the new database
            // is tied to the current document.
            transactionManager = new ApplicationServices.TransactionManager(this);
            if (buildDefaultDrawing) BuildDefaultDrawing();
        }

        void BuildDefaultDrawing()
        {
            namedObjectsDictionaryId = AddObject(new DBDictionary(), ObjectId.Null);
            var nod = (DBDictionary)Find(namedObjectsDictionaryId.Value);
            layoutDictionaryId = nod.SetAt("ACAD_LAYOUT", new DBDictionary());
            plotSettingsDictionaryId = nod.SetAt("ACAD_PLOTSETTINGS", new DBDictionary());

            blockTableId = AddObject(new BlockTable(), ObjectId.Null);
            layerTableId = AddObject(new LayerTable(), ObjectId.Null);
            linetypeTableId = AddObject(new LinetypeTable(), ObjectId.Null);
            regAppTableId = AddObject(new RegAppTable(), ObjectId.Null);
            textStyleTableId = AddObject(new TextStyleTable(), ObjectId.Null);
            dimStyleTableId = AddObject(new DimStyleTable(), ObjectId.Null);
            // AutoCAD's default drawing also holds UCS and viewport tables, which this stub never
            // creates.
            viewTableId = AddObject(new ViewTable(), ObjectId.Null);

            var linetypes = (SymbolTable)Find(linetypeTableId.Value);
            foreach (var name in new[] { "ByBlock", "ByLayer", "Continuous" }) linetypes.Add(new LinetypeTableRecord { Name = name });
            var continuous = linetypes["Continuous"];
            clayer = ((SymbolTable)Find(layerTableId.Value)).Add(new LayerTableRecord { Name = "0", LinetypeObjectId = continuous });
            ((SymbolTable)Find(regAppTableId.Value)).Add(new RegAppTableRecord { Name = "ACAD" });
            ((SymbolTable)Find(textStyleTableId.Value)).Add(new TextStyleTableRecord { Name = "Standard" });
            ((SymbolTable)Find(dimStyleTableId.Value)).Add(new DimStyleTableRecord { Name = "Standard" });

            var blocks = (SymbolTable)Find(blockTableId.Value);
            var model = blocks.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            var paper = blocks.Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
            new Layout { LayoutName = "Model", ModelType = true, TabOrder = 0 }.AddToLayoutDictionary(this, model);
            new Layout { LayoutName = "Layout1", TabOrder = 1 }.AddToLayoutDictionary(this, paper);
        }

        /// <summary>An empty database, as Database(false, true).</summary>
        public Database() : this(false, true) { }

        /// <summary>The drawing's identity, kept with the drawing.</summary>
        public Guid FingerprintGuid
        {
            get { if (fingerprint.Length == 0) fingerprint = Guid.NewGuid().ToString("B"); return new Guid(fingerprint); }
            set => fingerprint = value.ToString("B");
        }
        string fingerprint = "";

        /// <summary>English (inch) drawings for imperial insertion units, metric otherwise.</summary>
        public MeasurementValue Measurement => insunits == UnitsValue.Inches || insunits == UnitsValue.Feet || insunits == UnitsValue.Miles ? MeasurementValue.English : MeasurementValue.Metric;

        /// <summary>Model space is current (no paper-space layout).</summary>
        public bool TileMode => string.Equals(currentLayout, "Model", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Always null here; AutoCAD gives the paper-space viewport of the current layout.
        /// </summary>
        public ObjectId PaperSpaceVportId => ObjectId.Null;
        /// <summary>The user coordinate system: the world's in the stand-in.</summary>
        public Geometry.Point3d Ucsorg => Geometry.Point3d.Origin;
        public Geometry.Vector3d Ucsxdir => new Geometry.Vector3d(1, 0, 0);
        public Geometry.Vector3d Ucsydir => new Geometry.Vector3d(0, 1, 0);
        public Geometry.Point3d Pucsorg => Geometry.Point3d.Origin;
        public Geometry.Vector3d Pucsxdir => new Geometry.Vector3d(1, 0, 0);
        public Geometry.Vector3d Pucsydir => new Geometry.Vector3d(0, 1, 0);

        public TransactionManager TransactionManager => transactionManager;
        public string Filename => filename;
        public ObjectId BlockTableId => blockTableId;
        public ObjectId LayerTableId => layerTableId;
        public ObjectId LinetypeTableId => linetypeTableId;
        public ObjectId RegAppTableId => regAppTableId;
        public ObjectId TextStyleTableId => textStyleTableId;
        public ObjectId NamedObjectsDictionaryId => namedObjectsDictionaryId;
        public ObjectId LayoutDictionaryId => layoutDictionaryId;
        public ObjectId PlotSettingsDictionaryId => plotSettingsDictionaryId;

        /// <summary>The current layer.</summary>
        public ObjectId Clayer
        {
            get => clayer;
            set => clayer = value;
        }

        /// <summary>Insertion units of the drawing.</summary>
        public UnitsValue Insunits
        {
            get => insunits;
            set => insunits = value;
        }

        /// <summary>The block record of the current layout (model space unless a paper-space layout is current).</summary>
        public ObjectId CurrentSpaceId
        {
            get
            {
                var layouts = (DBDictionary)Find(layoutDictionaryId.Value);
                if (layouts != null && layouts.Contains(currentLayout))
                    return ((Layout)Find(layouts.GetAt(currentLayout).Value)).BlockTableRecordId;
                return SymbolUtilityServices.GetBlockModelSpaceId(this);
            }
        }

        public ObjectContextManager ObjectContextManager => contextManager ?? (contextManager = new ObjectContextManager());

        internal DBObject Find(long handle) => objects.TryGetValue(handle, out var obj) ? obj : null;
        internal IEnumerable<DBObject> Objects => objects.Values;

        internal DBObject Open(ObjectId id, OpenMode mode, bool openErased)
        {
            var obj = Find(id.Value) ?? throw new Runtime.Exception(ErrorStatus.UnknownHandle, "no object " + id.Handle);
            if (obj.erased && !openErased) throw new Runtime.Exception(ErrorStatus.WasErased, "object " + id.Handle + " was erased");
            // Opening ForRead leaves writeEnabled as it was, so an object opened earlier for write
            // stays writable. AutoCAD opens it read-only, and changes then fail with
            // eNotOpenForWrite.
            if (mode == OpenMode.ForWrite) obj.writeEnabled = true;
            return obj;
        }

        /// <summary>Makes obj resident under a new handle, owned by owner.</summary>
        internal ObjectId AddObject(DBObject obj, ObjectId owner)
        {
            if (obj.db != null) throw new Runtime.Exception(ErrorStatus.InvalidInput, "object is already in a database");
            obj.db = this;
            obj.handle = nextHandle++;
            obj.ownerId = owner;
            obj.erased = false;
            objects[obj.handle] = obj;
            return obj.ObjectId;
        }

        internal void Insert(DBObject obj, long handle)
        {
            obj.db = this;
            obj.handle = handle;
            objects[handle] = obj;
            if (handle >= nextHandle) nextHandle = handle + 1;
        }

        /// <summary>Finds the object of a handle; throws for an unknown handle unless createIfNotFound.</summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            var obj = Find(objHandle.Value);
            if (obj != null) return obj.ObjectId;
            if (createIfNotFound) return new ObjectId(this, objHandle.Value);
            throw new Runtime.Exception(ErrorStatus.UnknownHandle, "no object with handle " + objHandle);
        }

        /// <summary>
        /// shareOption, mode, allowCPConversion and password are all ignored here. AutoCAD uses
        /// them for file sharing, code-page conversion and encrypted drawings.
        /// </summary>
        public void ReadDwgFile(string fileName, FileShare shareOption, bool allowCPConversion, string password) => Read(fileName);
        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password) => Read(fileName);

        void Read(string fileName)
        {
            if (!File.Exists(fileName)) throw new Runtime.Exception(ErrorStatus.FileNotFound, "file not found: " + fileName);
            objects.Clear();
            DrawingFile.Read(this, fileName);
            filename = Path.GetFullPath(fileName);
        }

        /// <summary>Imports a drawing exchange file (the stand-in's text form) and writes a log beside it.</summary>
        public void DxfIn(string fileName, string logFilename)
        {
            Read(fileName);
            File.WriteAllText(logFilename, $"{fileName}: {objects.Count} objects read\n");
        }

        /// <summary>
        /// version is ignored and the stub's own form is written, whereas AutoCAD saves in the DWG
        /// release the value names.
        /// </summary>
        public void SaveAs(string fileName, DwgVersion version)
        {
            DrawingFile.Write(this, fileName);
            filename = Path.GetFullPath(fileName);
        }

        /// <summary>
        /// Does nothing here; in AutoCAD, disposing a database frees the drawing held in memory.
        /// </summary>
        public void Dispose() { }
    }

    public static class HostApplicationServices
    {
        static Database working;

        /// <summary>The database commands work on: the active document's unless set otherwise.</summary>
        public static Database WorkingDatabase
        {
            get => working ?? ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database;
            set => working = value;
        }
    }

    public static class SymbolUtilityServices
    {
        public static ObjectId GetBlockModelSpaceId(Database db) => ((BlockTable)db.Find(db.BlockTableId.Value))[BlockTableRecord.ModelSpace];
        public static ObjectId GetBlockPaperSpaceId(Database db) => ((BlockTable)db.Find(db.BlockTableId.Value))[BlockTableRecord.PaperSpace];
    }

    /// <summary>
    /// This is a subset of AutoCAD's insertion units; the library also has values such as Yards and
    /// Microns. Those would get 0 from Meters here, so GetConversionFactor would return 1 for them.
    /// </summary>
    public enum UnitsValue
    {
        Undefined = 0,
        Inches = 1,
        Feet = 2,
        Miles = 3,
        Millimeters = 4,
        Centimeters = 5,
        Meters = 6,
        Kilometers = 7,
        Decimeters = 14
    }

    public enum MeasurementValue
    {
        English = 0,
        Metric = 1
    }

    public static class UnitsConverter
    {
        static double Meters(UnitsValue u)
        {
            switch (u)
            {
                case UnitsValue.Inches: return 0.0254;
                case UnitsValue.Feet: return 0.3048;
                case UnitsValue.Miles: return 1609.344;
                case UnitsValue.Millimeters: return 0.001;
                case UnitsValue.Centimeters: return 0.01;
                case UnitsValue.Decimeters: return 0.1;
                case UnitsValue.Kilometers: return 1000;
                case UnitsValue.Meters: return 1;
                default: return 0;
            }
        }

        /// <summary>Factor from one unit to another; 1 when either is undefined.</summary>
        public static double GetConversionFactor(UnitsValue from, UnitsValue to)
        {
            double f = Meters(from), t = Meters(to);
            return f == 0 || t == 0 ? 1.0 : f / t;
        }
    }
}
