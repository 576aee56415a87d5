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
        /// <summary>Stores the display properties with the object (owned by it) and gives their id.</summary>
        public static ObjectId AddToOverrideExtensionDictionaryAndClose(Geo geo, DisplayProperties displayProperties)
        {
            var db = geo.Database;
            var id = db.AddObject(displayProperties, geo.ObjectId);
            db.TransactionManager.TopTransaction?.AddNewlyCreatedDBObject(displayProperties, true);
            displayProperties.writeEnabled = false;
            return id;
        }
    }

    /// <summary>The look of an object in a representation: named display components with colour, layer and linetype.</summary>
    public class DisplayProperties : DBObject
    {
        internal List<string> names = new List<string>();
        internal List<short> colors = new List<short>();
        internal List<ObjectId> layers = new List<ObjectId>();
        internal List<ObjectId> linetypes = new List<ObjectId>();
        internal List<bool> visible = new List<bool>();
        internal List<bool> applicable = new List<bool>();
        internal List<bool> byMaterial = new List<bool>();

        /// <summary>Adds a component (visible, coloured by layer).</summary>
        public void AddDisplayComponent(string name)
        {
            names.Add(name); colors.Add(256); layers.Add(ObjectId.Null); linetypes.Add(ObjectId.Null);
            visible.Add(true); applicable.Add(true); byMaterial.Add(false);
        }

        /// <summary>The components, with their names in the same order.</summary>
        public DisplayComponent[] GetDisplayComponents(out System.Collections.Specialized.StringCollection componentNames)
        {
            componentNames = new System.Collections.Specialized.StringCollection();
            componentNames.AddRange(names.ToArray());
            return Enumerable.Range(0, names.Count).Select(i => (DisplayComponent)new DisplayComponentEntity(this, i)).ToArray();
        }
    }

    public abstract class DisplayComponent
    {
        internal readonly DisplayProperties owner;
        internal readonly int index;
        internal DisplayComponent(DisplayProperties owner, int index) { this.owner = owner; this.index = index; }
        public string Name => owner.names[index];
    }

    /// <summary>A component drawn as entities; changes go to its display properties, which must be open for write.</summary>
    public class DisplayComponentEntity : DisplayComponent
    {
        internal DisplayComponentEntity(DisplayProperties owner, int index) : base(owner, index) { }

        void Check() { if (!owner.IsWriteEnabled) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable, "display properties are not open for write"); }

        public short ColorIndex { get => owner.colors[index]; set { Check(); owner.colors[index] = value; } }
        public ObjectId LayerId { get => owner.layers[index]; set { Check(); owner.layers[index] = value; } }
        public ObjectId LinetypeId { get => owner.linetypes[index]; set { Check(); owner.linetypes[index] = value; } }
        public bool IsVisible { get => owner.visible[index]; set { Check(); owner.visible[index] = value; } }
        public bool IsApplicable { get => owner.applicable[index]; set { Check(); owner.applicable[index] = value; } }
        public bool ByMaterial { get => owner.byMaterial[index]; set { Check(); owner.byMaterial[index] = value; } }
    }

    /// <summary>Display properties an object uses in one representation instead of the default ones.</summary>
    public class OverrideDisplayProperties : DBObject
    {
        internal ObjectId viewId, displayPropertyId;
        public ObjectId ViewId { get => viewId; set => viewId = value; }
        public ObjectId DisplayPropertyId { get => displayPropertyId; set => displayPropertyId = value; }
    }
}
