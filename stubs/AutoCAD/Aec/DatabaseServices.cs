// Stand-in for AutoCAD Architecture's Autodesk.Aec.DatabaseServices: styled AEC entities (Entity, Geo), style
// dictionaries kept in the drawing's named-objects dictionary, multi-view blocks and classifications.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using AcDb = Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Aec.DatabaseServices
{
    /// <summary>An AEC entity: it has a style and classifications.</summary>
    public abstract class Entity : AcDb.Entity
    {
        internal ObjectId styleId;
        internal List<ObjectId> classifications = new List<ObjectId>();

        public ObjectId StyleId { get => styleId; set => styleId = value; }
        public ObjectIdCollection Classifications => new ClassificationIds(this);

        /// <summary>Writes through to the entity's classification list.</summary>
        class ClassificationIds : ObjectIdCollection
        {
            readonly Entity owner;
            public ClassificationIds(Entity owner) : base(owner.classifications.ToArray()) { this.owner = owner; }
            public new void Add(ObjectId id) { base.Add(id); owner.classifications.Add(id); }
        }

        public virtual void SubSetDatabaseDefaults(Database database) => SetDatabaseDefaults(database);
        public void SetToStandard(Database database) { }
    }

    /// <summary>An AEC entity with a location and rotation in the drawing.</summary>
    public abstract class Geo : Entity
    {
        internal Point3d location;
        internal double rotation;

        internal List<ObjectId> overrides = new List<ObjectId>();

        public Point3d Location { get => location; set => location = value; }
        public double Rotation { get => rotation; set => rotation = value; }

        /// <summary>The object's display overrides (override objects it owns).</summary>
        public OverrideCollection Overrides => new OverrideCollection(this);

        public override void GetStretchPoints(Point3dCollection stretchPoints) => stretchPoints.Add(location);

        public override void TransformBy(Matrix3d transform) => location = transform.Apply(location);
    }

    public class OverrideCollection : IEnumerable<ObjectId>
    {
        readonly Geo owner;
        internal OverrideCollection(Geo owner) { this.owner = owner; }
        public int Count => owner.overrides.Count;

        /// <summary>Stores the override with the object.</summary>
        public void Add(OverrideDisplayProperties displayOverride)
        {
            var db = owner.Database;
            if (displayOverride.Database == null)
            {
                db.AddObject(displayOverride, owner.ObjectId);
                db.TransactionManager.TopTransaction?.AddNewlyCreatedDBObject(displayOverride, true);
            }
            owner.overrides.Add(displayOverride.ObjectId);
        }

        public void Clear()
        {
            foreach (var id in owner.overrides) if (id.IsValid) id.Database.Find(id.Value).Erase();
            owner.overrides.Clear();
        }
        public IEnumerator<ObjectId> GetEnumerator() => owner.overrides.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A named record (style, definition) of an AEC dictionary.</summary>
    public class DictionaryRecord : DBObject
    {
        internal string name = "", alternateName = "", description = "";

        public string Name { get => name; set => name = value ?? ""; }
        /// <summary>The display name; the record's name unless set otherwise.</summary>
        public string AlternateName { get => alternateName.Length == 0 ? name : alternateName; set => alternateName = value ?? ""; }
        public string Description { get => description; set => description = value ?? ""; }
        /// <summary>The name shown to the user: the alternate name.</summary>
        public string DisplayName => AlternateName;
        public void SetToStandard(Database database) { }
        public void SubSetDatabaseDefaults(Database database) { }
    }

    /// <summary>The records of one kind in a drawing: a dictionary under its key in the named-objects dictionary.</summary>
    public abstract class Dictionary : IDisposable
    {
        readonly Database db;
        readonly string key;
        readonly Type recordType;

        protected Dictionary(Database database, string key, Type recordType)
        {
            db = database;
            this.key = key;
            this.recordType = recordType;
        }

        public Type RecordType => recordType;

        /// <summary>The dictionary object; created (empty) the first time a drawing is asked for it.</summary>
        public ObjectId DictionaryId
        {
            get
            {
                var nod = (DBDictionary)db.Find(db.NamedObjectsDictionaryId.Value);
                return nod.Contains(key) ? nod.GetAt(key) : nod.SetAt(key, new DBDictionary());
            }
        }

        DBDictionary Dict => (DBDictionary)db.Find(DictionaryId.Value);

        public ObjectIdCollection Records
        {
            get
            {
                var ids = new ObjectIdCollection();
                foreach (DBDictionaryEntry e in Dict) if (!e.Value.IsErased) ids.Add(e.Value);
                return ids;
            }
        }

        public bool Has(string name, Transaction trans) => Dict.Contains(name) && !Dict.GetAt(name).IsErased;
        public bool Has(ObjectId id, Transaction trans) => Dict.Contains(id);

        public ObjectId GetAt(string name) =>
            Has(name, null) ? Dict.GetAt(name) : throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound, "no record named " + name);

        /// <summary>The record whose alternate (display) name is given.</summary>
        public ObjectId GetAlternateAt(string alternateName)
        {
            foreach (ObjectId id in Records)
                if (((DictionaryRecord)db.Find(id.Value)).AlternateName == alternateName) return id;
            throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound, "no record with alternate name " + alternateName);
        }

        /// <summary>Stores a new record under its name.</summary>
        public void AddNewRecord(string name, DictionaryRecord record)
        {
            if (Has(name, null)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.DuplicateRecordName, "record exists: " + name);
            record.Name = name;
            Dict.SetAt(name, record);
        }

        public void Dispose() { }
    }

    public class DictionaryMultiViewBlockDefinition : Dictionary
    {
        public DictionaryMultiViewBlockDefinition(Database database) : base(database, "AEC_MVBLOCK_DEFS", typeof(MultiViewBlockDefinition)) { }
    }

    public class DictionaryClassificationDefinition : Dictionary
    {
        public DictionaryClassificationDefinition(Database database) : base(database, "AEC_CLASSIFICATION_SYSTEM_DEFS", typeof(ClassificationDefinition)) { }
    }

    public class DictionaryDisplaySet : Dictionary
    {
        public DictionaryDisplaySet(Database database, bool createIfNotExist) : this(database) { }
        public DictionaryDisplaySet(Database database) : base(database, "AEC_DISP_PROPS_DEFS", typeof(DictionaryRecord)) { }
    }

    /// <summary>A multi-view block: the block records it shows in its views.</summary>
    public class MultiViewBlockDefinition : DictionaryRecord
    {
        internal List<ObjectId> blocks = new List<ObjectId>();

        public ObjectIdCollection GetAllBlocksReferenced() => new ObjectIdCollection(blocks.ToArray());
        public void AddBlock(ObjectId blockTableRecordId) => blocks.Add(blockTableRecordId);
    }

    public class MultiViewBlockReference : Geo
    {
        internal bool annotative;
        internal ObjectId anchoredTo;

        public MultiViewBlockReference() { }

        /// <summary>The multi-view block definition (the reference's style).</summary>
        public ObjectId BlockDefId { get => styleId; set => styleId = value; }
        public bool HasAttributes => false;
        /// <summary>Whether the block (a tag) is anchored to an object.</summary>
        public bool IsAnchored => !anchoredTo.IsNull;

        public void UpdateViewInstances() { }
        public void UpdateViewInstancesAttributesIncludeWidth(bool includeWidth) { }
        public void UpdateAnnotative() { }

        /// <summary>A block reference of the definition's first block at the reference's location.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            var def = styleId.IsNull ? null : styleId.Database.Find(styleId.Value) as MultiViewBlockDefinition;
            if (def == null || def.blocks.Count == 0) return;
            entitySet.Add(new BlockReference(location, def.blocks[0]) { rotation = rotation, layerId = layerId });
        }
    }

    /// <summary>A classification: a node of a classification definition's tree.</summary>
    public class Classification : DBObject
    {
        internal string name = "";
        internal List<ObjectId> children = new List<ObjectId>();

        public string Name { get => name; set => name = value ?? ""; }
    }

    public class ClassificationDefinition : DictionaryRecord
    {
        internal List<string> appliesTo = new List<string>();
        internal ObjectId root;

        /// <summary>Runtime class names (AecDbSpace ...) the classifications apply to.</summary>
        public StringCollection AppliesToFilter => PropertyData.DatabaseServices.PropertySetDefinition.Strings(appliesTo);
        public void SetAppliesToFilter(StringCollection filter) => appliesTo = filter.Cast<string>().ToList();

        public ClassificationTree ClassificationTree => new ClassificationTree(root.IsNull ? ObjectId.Null : root, Database);

        /// <summary>Adds a classification under parent (or at the top when parent is null).</summary>
        public ObjectId AddClassification(string name, ObjectId parent)
        {
            var c = new Classification { Name = name };
            var id = Database.AddObject(c, ObjectId);
            if (root.IsNull) root = Database.AddObject(new Classification(), ObjectId);
            ((Classification)Database.Find((parent.IsNull ? root : parent).Value)).children.Add(id);
            return id;
        }
    }

    public class ClassificationTree
    {
        readonly Database db;
        internal ClassificationTree(ObjectId id, Database db) { Id = id; this.db = db; }

        /// <summary>The node's classification; null for the tree's root.</summary>
        public ObjectId Id { get; }

        public List<ClassificationTree> Children =>
            Id.IsNull ? new List<ClassificationTree>() : ((Classification)db.Find(Id.Value)).children.Select(c => new ClassificationTree(c, db)).ToList();
    }

    public class StringPair
    {
        public StringPair(string left, string right) { Left = left; Right = right; }
        public string Left { get; set; }
        public string Right { get; set; }
    }
}
