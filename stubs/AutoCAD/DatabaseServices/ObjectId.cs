// Stand-in for AutoCAD's ObjectId and Handle: an object of the stand-in's in-memory Database, named by its handle.
using System;
using System.Globalization;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct Handle
    {
        readonly long value;
        public Handle(long value) { this.value = value; }
        public long Value => value;
        /// <summary>Hexadecimal, as AutoCAD shows handles.</summary>
        public override string ToString() => value.ToString("X", CultureInfo.InvariantCulture);
    }

    public struct ObjectId : IEquatable<ObjectId>
    {
        readonly Database db;
        readonly long handle;

        internal ObjectId(Database db, long handle) { this.db = db; this.handle = handle; }

        public static ObjectId Null => new ObjectId();
        public bool IsNull => db == null || handle == 0;
        public bool IsErased => !IsNull && (db.Find(handle)?.IsErased ?? true);
        public bool IsValid => !IsNull && db.Find(handle) != null;
        public Database Database => db;
        public Handle Handle => new Handle(handle);
        internal long Value => handle;

        /// <summary>Runtime class of the object, or null for a null or unknown id.</summary>
        public RXClass ObjectClass
        {
            get
            {
                var obj = IsNull ? null : db.Find(handle);
                return obj == null ? null : RXClass.GetClass(obj.GetType());
            }
        }

        /// <summary>Opens the object through the top transaction, or directly when none runs.</summary>
        public DBObject GetObject(OpenMode mode)
        {
            if (IsNull) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            var top = db.TransactionManager.TopTransaction;
            // With no transaction running, this stub opens the object directly, where AutoCAD's
            // ObjectId.GetObject throws eNoActiveTransactions instead.
            return top != null ? top.GetObject(this, mode) : db.Open(this, mode, false);
        }

        public bool Equals(ObjectId other) => (IsNull && other.IsNull) || (db == other.db && handle == other.handle);
        public override bool Equals(object obj) => obj is ObjectId o && Equals(o);
        public override int GetHashCode() => IsNull ? 0 : handle.GetHashCode();
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
        /// <summary>
        /// Prints the handle in decimal, whereas AutoCAD prints the id's in-memory number, which is
        /// not the handle.
        /// </summary>
        public override string ToString() => "(" + (IsNull ? "0" : handle.ToString(CultureInfo.InvariantCulture)) + ")";
    }

    public class ObjectIdCollection : System.Collections.Generic.List<ObjectId>
    {
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) : base(ids) { }
    }

    /// <summary>Source id to clone id pairs of one WblockCloneObjects call.</summary>
    public class IdMapping : System.Collections.Generic.IEnumerable<IdPair>
    {
        internal readonly System.Collections.Generic.Dictionary<ObjectId, ObjectId> Map = new System.Collections.Generic.Dictionary<ObjectId, ObjectId>();
        public bool Contains(ObjectId key) => Map.ContainsKey(key);
        public IdPair this[ObjectId key] => new IdPair(key, Map[key]);
        public System.Collections.Generic.IEnumerator<IdPair> GetEnumerator()
        {
            foreach (var p in Map) yield return new IdPair(p.Key, p.Value);
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public struct IdPair
    {
        public IdPair(ObjectId key, ObjectId value) { Key = key; Value = value; }
        public ObjectId Key { get; }
        public ObjectId Value { get; }
    }
}
