// Stand-in for AutoCAD Architecture's property data (Autodesk.Aec.PropertyData.DatabaseServices): property-set
// definitions kept in the drawing's AEC_PROPERTY_SET_DEFS dictionary, and property sets attached to objects (a set
// is owned by its object) holding values by property id. Automatic properties read the object's own property
// named by their source (Space "Area", ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Autodesk.Aec.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Aec.PropertyData.DatabaseServices
{
    public enum DataType
    {
        Text = 0,
        Real = 1,
        Integer = 2,
        TrueFalse = 3,
        AutoIncrement = 4
    }

    public class DictionaryPropertySetDefinitions : Dictionary
    {
        public DictionaryPropertySetDefinitions(Database database) : base(database, "AEC_PROPERTY_SET_DEFS", typeof(PropertySetDefinition)) { }
    }

    /// <summary>One property of a definition; added to a definition with Definitions.Add.</summary>
    public class PropertyDefinition
    {
        public int Id { get; internal set; } = -1;
        public string Name { get; set; } = "";
        public DataType DataType { get; set; }
        public object DefaultData { get; set; }
        public bool Automatic { get; internal set; }
        public bool ContainsFields => false;
        internal string AutomaticClass = "", AutomaticSource = "";

        /// <summary>Makes the property automatic: its value is the named property of objects of the class (AecDbSpace ...).</summary>
        public void SetAutomaticData(string className, string sourceName)
        {
            Automatic = true;
            AutomaticClass = className;
            AutomaticSource = sourceName;
        }

        public List<AutomaticPropertyData> GetAutomaticData() =>
            Automatic ? new List<AutomaticPropertyData> { new AutomaticPropertyData(AutomaticClass, AutomaticSource) } : new List<AutomaticPropertyData>();

        /// <summary>A stored text as a value of the property's type (null for an empty number).</summary>
        internal object Convert(object value)
        {
            if (value == null) return null;
            var s = value as string;
            switch (DataType)
            {
                case DataType.Real: return s == null ? System.Convert.ToDouble(value, CultureInfo.InvariantCulture) : s.Length == 0 ? (object)null : double.Parse(s, CultureInfo.InvariantCulture);
                case DataType.Integer:
                case DataType.AutoIncrement: return s == null ? System.Convert.ToInt32(value, CultureInfo.InvariantCulture) : s.Length == 0 ? (object)null : int.Parse(s, CultureInfo.InvariantCulture);
                case DataType.TrueFalse: return s == null ? System.Convert.ToBoolean(value, CultureInfo.InvariantCulture) : s.Length == 0 ? (object)null : bool.Parse(s);
                default: return System.Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }

    public class AutomaticPropertyData
    {
        internal AutomaticPropertyData(string className, string sourceName) { ClassName = className; SourceName = sourceName; }
        public string ClassName { get; }
        public string SourceName { get; }
    }

    public class PropertyDefinitionCollection : IEnumerable<PropertyDefinition>
    {
        readonly PropertySetDefinition owner;
        internal PropertyDefinitionCollection(PropertySetDefinition owner) { this.owner = owner; }

        public int Count => owner.ids.Count;
        public PropertyDefinition this[int index] => owner.Definition(index);

        public void Add(PropertyDefinition definition)
        {
            int id = owner.ids.Count == 0 ? 1 : owner.ids.Max() + 1;
            definition.Id = id;
            owner.ids.Add(id);
            owner.names.Add(definition.Name);
            owner.types.Add(definition.DataType);
            owner.defaults.Add(definition.DefaultData == null ? "" : System.Convert.ToString(definition.DefaultData, CultureInfo.InvariantCulture));
            owner.automatic.Add(definition.Automatic ? definition.AutomaticClass + ":" + definition.AutomaticSource : "");
        }

        public IEnumerator<PropertyDefinition> GetEnumerator() => Enumerable.Range(0, Count).Select(owner.Definition).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class PropertySetDefinition : DictionaryRecord
    {
        internal List<string> appliesTo = new List<string>();
        internal bool appliesToStyles;
        internal List<int> ids = new List<int>();
        internal List<string> names = new List<string>();
        internal List<DataType> types = new List<DataType>();
        internal List<string> defaults = new List<string>();
        internal List<string> automatic = new List<string>();

        internal static StringCollection Strings(IEnumerable<string> items)
        {
            var c = new StringCollection();
            c.AddRange(items.ToArray());
            return c;
        }

        /// <summary>Runtime class names (AecDbSpace, AcDbBlockReference ...) of the objects the sets apply to.</summary>
        public StringCollection AppliesToFilter => Strings(appliesTo);
        public bool AppliesToStyles => appliesToStyles;

        public void SetAppliesToFilter(StringCollection filter, bool appliesToStyles)
        {
            appliesTo = filter.Cast<string>().ToList();
            this.appliesToStyles = appliesToStyles;
        }

        public PropertyDefinitionCollection Definitions => new PropertyDefinitionCollection(this);

        internal PropertyDefinition Definition(int index)
        {
            var d = new PropertyDefinition { Id = ids[index], Name = names[index], DataType = types[index] };
            // a property without a default starts empty, zero or false
            d.DefaultData = d.Convert(At(defaults, index)) ?? (d.DataType == DataType.Real ? 0.0 : d.DataType == DataType.TrueFalse ? (object)false : d.DataType == DataType.Text ? "" : (object)0);
            if (At(automatic, index).Length > 0)
            {
                var parts = At(automatic, index).Split(new[] { ':' }, 2);
                d.SetAutomaticData(parts[0], parts[1]);
            }
            return d;
        }

        /// <summary>A text of a list; a stored list of empty texts reads back shorter.</summary>
        static string At(List<string> list, int index) => index < list.Count ? list[index] : "";

        internal PropertyDefinition ById(int id)
        {
            int i = ids.IndexOf(id);
            if (i < 0) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound, "no property with id " + id);
            return Definition(i);
        }

        /// <summary>The value of an automatic property for the object; null for a property that is not automatic.</summary>
        public object GetValue(int id, ObjectId objectId, ObjectIdCollection ids)
        {
            var def = ById(id);
            if (!def.Automatic) return null;
            var obj = objectId.Database.Find(objectId.Value);
            if (obj == null || obj.GetRXClass().Name != def.AutomaticClass) return null;
            var pi = obj.GetType().GetProperty(def.AutomaticSource);
            return pi == null ? null : def.Convert(pi.GetValue(obj, null));
        }
    }

    /// <summary>Whether a value is in metric or imperial units (the drawing's units).</summary>
    public class UnitType
    {
        internal UnitType(bool imperial) { IsImperial = imperial; }
        public bool IsImperial { get; }
        public bool IsMetric => !IsImperial;
    }

    public class PropertyValueUnitPair
    {
        internal PropertyValueUnitPair(object value, UnitType unitType) { Value = value; UnitType = unitType; }
        public object Value { get; }
        public UnitType UnitType { get; }
    }

    /// <summary>The values of one definition's properties for the object that owns the set.</summary>
    public class PropertySet : DBObject
    {
        internal ObjectId definition;
        internal List<int> valueIds = new List<int>();
        internal List<string> values = new List<string>();

        public ObjectId PropertySetDefinition => definition;
        PropertySetDefinition Definition => (PropertySetDefinition)definition.Database.Find(definition.Value);
        public string PropertySetDefinitionName => Definition.Name;

        public int PropertyNameToId(string name)
        {
            var def = Definition;
            int i = def.names.IndexOf(name);
            if (i < 0) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound, "no property named " + name);
            return def.ids[i];
        }

        /// <summary>The stored value, the default when none is stored, or the object's own value for an automatic property.</summary>
        public PropertyValueUnitPair GetValueAndUnitAt(int id)
        {
            var setDef = Definition;
            var def = setDef.ById(id);
            object value;
            if (def.Automatic) value = setDef.GetValue(id, OwnerId, null);
            else
            {
                int i = valueIds.IndexOf(id);
                value = i < 0 ? def.DefaultData : def.Convert(values[i]);
            }
            var units = db.Insunits;
            return new PropertyValueUnitPair(value, new UnitType(units == UnitsValue.Inches || units == UnitsValue.Feet || units == UnitsValue.Miles));
        }

        public object GetAt(int id) => GetValueAndUnitAt(id).Value;

        /// <summary>Stores the value in the property's type; automatic properties cannot be set.</summary>
        public void SetAt(int id, object value)
        {
            if (!IsWriteEnabled) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable, "property set is not open for write");
            var def = Definition.ById(id);
            if (def.Automatic) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable, "property " + def.Name + " is automatic");
            string text = System.Convert.ToString(def.Convert(value), CultureInfo.InvariantCulture) ?? "";
            if (def.DataType == DataType.Real && value != null) text = ((double)def.Convert(value)).ToString("R", CultureInfo.InvariantCulture);
            int i = valueIds.IndexOf(id);
            if (i < 0) { valueIds.Add(id); values.Add(text); }
            else values[i] = text;
        }
    }

    public static class PropertyDataServices
    {
        /// <summary>The property sets attached to the object.</summary>
        public static ObjectIdCollection GetPropertySets(DBObject dbObject)
        {
            var ids = new ObjectIdCollection();
            if (dbObject?.Database == null) return ids;
            var id = dbObject.ObjectId;
            foreach (var ps in dbObject.Database.Objects.OfType<PropertySet>().Where(p => !p.IsErased && p.OwnerId == id).OrderBy(p => p.Handle.Value))
                ids.Add(ps.ObjectId);
            return ids;
        }

        /// <summary>Attaches a set of the definition to the object; an object has at most one set per definition.</summary>
        public static void AddPropertySet(DBObject dbObject, ObjectId propertySetDefinitionId)
        {
            var db = dbObject.Database ?? throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable, "object is not in a drawing");
            foreach (ObjectId id in GetPropertySets(dbObject))
                if (((PropertySet)db.Find(id.Value)).definition == propertySetDefinitionId)
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.DuplicateKey, "object has a set of this definition");
            var set = new PropertySet { definition = propertySetDefinitionId };
            db.AddObject(set, dbObject.ObjectId);
            db.TransactionManager.TopTransaction?.AddNewlyCreatedDBObject(set, true);
        }
    }
}
