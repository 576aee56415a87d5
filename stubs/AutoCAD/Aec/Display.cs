// Stand-in for AutoCAD Architecture's display system (Autodesk.Aec.DatabaseServices): display representations of
// object classes, their default display properties and per-object overrides. A drawing has the representations
// stored in its AEC_DISP_REP_DEFS dictionary.
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Aec.DatabaseServices
{
    public class DictionaryDisplayRepresentation : Dictionary
    {
        public DictionaryDisplayRepresentation(Database database) : base(database, "AEC_DISP_REP_DEFS", typeof(DisplayRepresentation)) { }
    }

    /// <summary>How objects of some classes are shown in a view (plan, model ...).</summary>
    public class DisplayRepresentation : DictionaryRecord
    {
        internal List<string> classes = new List<string>();
        internal ObjectId defaultDisplayProperties;

        /// <summary>Runtime class names (AecDbSpace ...) the representation works for.</summary>
        public List<string> Classes => classes;
        public ObjectId DisplayPropertiesClass => defaultDisplayProperties;
        public ObjectId DefaultDisplayPropertiesId { get => defaultDisplayProperties; set => defaultDisplayProperties = value; }

        /// <summary>The object's override of this representation, or null.</summary>
        public ObjectId FindDisplayPropertiesOverride(Geo geo)
        {
            foreach (var id in geo.overrides)
                if (id.IsValid && id.Database.Find(id.Value) is OverrideDisplayProperties o && o.viewId == ObjectId) return o.displayPropertyId;
            return ObjectId.Null;
        }

        public ObjectId GetDisplayPropertiesId(Geo geo)
        {
            var id = FindDisplayPropertiesOverride(geo);
            return id.IsNull ? defaultDisplayProperties : id;
        }
    }

    public class DisplayRepresentationManager
    {
        readonly Database db;
        public DisplayRepresentationManager(Database database) { db = database; }

        public ObjectIdCollection GetAllDisplayRepresentationsWorkForSpecifiedClass(RXClass rxClass)
        {
            var ids = new ObjectIdCollection();
            foreach (ObjectId id in new DictionaryDisplayRepresentation(db).Records)
                if (((DisplayRepresentation)db.Find(id.Value)).classes.Contains(rxClass.Name)) ids.Add(id);
            return ids;
        }
    }

    public abstract class Override : DBObject
    {
        /// <summary>Attaches the override to the object.</summary>
        public void AddToOverrideExtensionDictionaryAndClose(Geo geo)
        {
            var db = geo.Database;
            if (this.db == null) db.AddObject(this, geo.ObjectId);
            geo.overrides.Add(ObjectId);
        }
    }

    /// <summary>Display properties an object uses in one representation instead of the default ones.</summary>
    public class OverrideDisplayProperties : Override
    {
        internal ObjectId viewId, displayPropertyId;
        public ObjectId ViewId { get => viewId; set => viewId = value; }
        public ObjectId DisplayPropertyId { get => displayPropertyId; set => displayPropertyId = value; }
    }
}
