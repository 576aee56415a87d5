// Stand-in for AutoCAD's DBObject: an object stored in a Database under a handle, with owner, xdata and annotation scales.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1,
        ForNotify = 2
    }

    public enum AnnotativeStates
    {
        NotApplicable = 0,
        False = 1,
        True = 2
    }

    public abstract class DBObject : Drawable
    {
        [NonSerialized] internal Database db;
        [NonSerialized] internal long handle;
        [NonSerialized] internal bool writeEnabled;
        [NonSerialized] internal bool erased;
        internal ObjectId ownerId;
        internal List<TypedValue> xdata = new List<TypedValue>();
        internal List<string> contexts = new List<string>();
        internal AnnotativeStates annotative = AnnotativeStates.NotApplicable;

        protected DBObject() { writeEnabled = true; }

        public ObjectId ObjectId => db == null ? ObjectId.Null : new ObjectId(db, handle);
        public ObjectId Id => ObjectId;
        public Handle Handle => new Handle(handle);
        public ObjectId OwnerId => ownerId;
        public Database Database => db;
        public bool IsWriteEnabled => writeEnabled;
        public bool IsErased => erased;
        public bool IsNewObject => db == null;
        public RXClass GetRXClass() => RXClass.GetClass(GetType());

        /// <summary>Marks the object's graphics as changed (to be drawn again); the stand-in draws nothing.</summary>
        public void RecordGraphicsModified(bool setModified) { }

        public void UpgradeOpen()
        {
            if (db != null && !writeEnabled) db.TransactionManager.TopTransaction?.Snapshot(this);
            writeEnabled = true;
        }

        public void DowngradeOpen() { if (db != null) writeEnabled = false; }

        public void Erase()
        {
            if (db != null) db.TransactionManager.TopTransaction?.Snapshot(this);
            erased = true;
        }

        /// <summary>Extended data of all applications: each group starts with a 1001 (application name) value.</summary>
        public ResultBuffer XData
        {
            get => xdata.Count == 0 ? null : new ResultBuffer(xdata.ToArray());
            set
            {
                // Each application in the buffer replaces its own group; a group with only the name removes it.
                foreach (var group in Groups(value?.AsArray() ?? new TypedValue[0]))
                {
                    var groups = Groups(xdata.ToArray());
                    string app = (string)group[0].Value;
                    groups.RemoveAll(g => string.Equals((string)g[0].Value, app, StringComparison.OrdinalIgnoreCase));
                    if (group.Count > 1) groups.Add(group);
                    xdata = groups.SelectMany(g => g).ToList();
                }
            }
        }

        /// <summary>The extended data of one application (its 1001 name first), or null when it has none.</summary>
        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            var group = Groups(xdata.ToArray()).FirstOrDefault(g => string.Equals((string)g[0].Value, applicationName, StringComparison.OrdinalIgnoreCase));
            return group == null ? null : new ResultBuffer(group.ToArray());
        }

        static List<List<TypedValue>> Groups(TypedValue[] values)
        {
            var groups = new List<List<TypedValue>>();
            foreach (var tv in values)
            {
                if (tv.TypeCode == 1001) groups.Add(new List<TypedValue>());
                if (groups.Count == 0) throw new Runtime.Exception(ErrorStatus.InvalidInput, "xdata must start with an application name (1001)");
                groups[groups.Count - 1].Add(tv);
            }
            return groups;
        }

        public AnnotativeStates Annotative
        {
            get => annotative;
            set => annotative = value;
        }

        /// <summary>Attaches an annotation scale; the object must be annotative.</summary>
        public void AddContext(ObjectContext context)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            if (annotative != AnnotativeStates.True) throw new Runtime.Exception(ErrorStatus.NotApplicable, "object is not annotative");
            if (!contexts.Contains(context.Name)) contexts.Add(context.Name);
        }

        public bool HasContext(ObjectContext context) => contexts.Contains(context.Name);

        /// <summary>A copy that belongs to no database yet.</summary>
        public virtual object Clone()
        {
            var copy = (DBObject)MemberwiseClone();
            DrawingFile.CopyLists(copy);
            copy.db = null;
            copy.handle = 0;
            copy.ownerId = ObjectId.Null;
            copy.writeEnabled = true;
            return copy;
        }
    }

    /// <summary>Plain data record kept in a dictionary.</summary>
    public class Xrecord : DBObject
    {
        internal List<TypedValue> data = new List<TypedValue>();

        public ResultBuffer Data
        {
            get => data.Count == 0 ? null : new ResultBuffer(data.ToArray());
            set => data = value == null ? new List<TypedValue>() : value.AsArray().ToList();
        }
    }
}
