// Stand-in for Revit's extensible storage: schemas (built once per session, kept in the documents that use them),
// entities of a schema with simple, array and map fields, set on elements and on DataStorage elements.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel { Public, Vendor, Application }
    public enum ContainerType { Simple, Array, Map }

    public class Schema
    {
        static readonly Dictionary<Guid, Schema> registry = new Dictionary<Guid, Schema>();
        internal readonly List<Field> fields = new List<Field>();
        internal Schema(Guid guid, string name) { GUID = guid; SchemaName = name; }
        public Guid GUID { get; }
        public string SchemaName { get; internal set; }
        public string VendorId { get; internal set; } = "";
        public string Documentation { get; internal set; } = "";
        public AccessLevel ReadAccessLevel { get; internal set; }
        public AccessLevel WriteAccessLevel { get; internal set; }
        public Guid ApplicationGUID { get; internal set; }
        public bool IsValidObject => registry.ContainsKey(GUID);
        public static Schema Lookup(Guid guid) => registry.TryGetValue(guid, out var s) ? s : null;
        public static IList<Schema> ListSchemas() => registry.Values.ToList();
        /// <summary>
        /// This only drops the schema from the registry, so entities of it stay on elements, and
        /// the access flag is ignored; Revit erases every entity of the schema too.
        /// </summary>
        public static void EraseSchemaAndAllEntities(Schema schema, bool overrideWriteAccessWithUserPermission) => registry.Remove(schema.GUID);
        public IList<Field> ListFields() => fields.ToList();
        public Field GetField(string name) => fields.FirstOrDefault(f => f.FieldName == name);
        /// <summary>
        /// Both access checks return true whatever the access levels and vendor, unlike Revit,
        /// which checks them against the calling add-in.
        /// </summary>
        public bool ReadAccessGranted() => true;
        public bool WriteAccessGranted() => true;
        internal static Schema Register(Schema s) { if (!registry.ContainsKey(s.GUID)) registry[s.GUID] = s; return registry[s.GUID]; }
    }

    public class Field
    {
        internal Field(Schema schema, string name, ContainerType container, Type valueType, Type keyType)
        {
            Schema = schema; FieldName = name; ContainerType = container; ValueType = valueType; KeyType = keyType;
        }
        public Schema Schema { get; }
        public string FieldName { get; }
        public ContainerType ContainerType { get; }
        public Type ValueType { get; }
        public Type KeyType { get; }
        public string Documentation { get; internal set; } = "";
        public UnitType UnitType { get; internal set; } = UnitType.UT_Undefined;
        public bool IsValidObject => true;
    }

    public class SchemaBuilder
    {
        readonly Schema schema;
        bool finished;
        public SchemaBuilder(Guid guid) { schema = new Schema(guid, ""); }
        public SchemaBuilder SetSchemaName(string name) { schema.SchemaName = name; return this; }
        public SchemaBuilder SetVendorId(string vendorId) { schema.VendorId = vendorId; return this; }
        public SchemaBuilder SetDocumentation(string documentation) { schema.Documentation = documentation; return this; }
        public SchemaBuilder SetReadAccessLevel(AccessLevel level) { schema.ReadAccessLevel = level; return this; }
        public SchemaBuilder SetWriteAccessLevel(AccessLevel level) { schema.WriteAccessLevel = level; return this; }
        public SchemaBuilder SetApplicationGUID(Guid guid) { schema.ApplicationGUID = guid; return this; }
        public bool Ready() => !finished;
        public static bool GUIDIsValid(Guid guid) => guid != Guid.Empty;
        public bool AcceptableName(string name) => !string.IsNullOrEmpty(name) && char.IsLetter(name[0]) && name.All(c => char.IsLetterOrDigit(c) || c == '_');
        FieldBuilder Add(string name, ContainerType container, Type value, Type key)
        {
            if (!AcceptableName(name)) throw new Exceptions.ArgumentException("The field name " + name + " is not acceptable.");
            var f = new Field(schema, name, container, value, key);
            schema.fields.Add(f);
            return new FieldBuilder(f);
        }
        public FieldBuilder AddSimpleField(string name, Type type) => Add(name, ContainerType.Simple, type, null);
        public FieldBuilder AddArrayField(string name, Type type) => Add(name, ContainerType.Array, type, null);
        public FieldBuilder AddMapField(string name, Type keyType, Type valueType) => Add(name, ContainerType.Map, valueType, keyType);
        public Schema Finish()
        {
            if (string.IsNullOrEmpty(schema.SchemaName)) throw new Exceptions.InvalidOperationException("The schema has no name.");
            finished = true;
            return Schema.Register(schema);
        }
    }

    public class FieldBuilder
    {
        readonly Field field;
        internal FieldBuilder(Field field) { this.field = field; }
        public FieldBuilder SetDocumentation(string documentation) { field.Documentation = documentation; return this; }
        public FieldBuilder SetUnitType(UnitType unitType) { field.UnitType = unitType; return this; }
        /// <summary>
        /// The sub-schema GUID is ignored in this stub, whereas Revit records it for fields that
        /// hold entities.
        /// </summary>
        public FieldBuilder SetSubSchemaGUID(Guid guid) => this;
        public bool NeedsUnits() => field.ValueType == typeof(double) || field.ValueType == typeof(float) || field.ValueType == typeof(XYZ) || field.ValueType == typeof(UV);
    }

    public class Entity
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Entity() { }
        public Entity(Schema schema) { Schema = schema; }
        public Entity(Guid guid) { Schema = Schema.Lookup(guid); }
        public Entity(Entity other) { Schema = other.Schema; foreach (var v in other.values) values[v.Key] = v.Value; }
        public Schema Schema { get; }
        public Guid SchemaGUID => Schema?.GUID ?? Guid.Empty;
        public bool IsValid() => Schema != null;
        public bool IsValidObject => true;
        internal Entity Copy() => new Entity(this);

        Field Check(string name)
        {
            if (Schema == null) throw new Exceptions.InvalidOperationException("The entity is not valid.");
            return Schema.GetField(name) ?? throw new Exceptions.ArgumentException("The schema has no field " + name + ".");
        }
        public FieldType Get<FieldType>(string fieldName) => Get<FieldType>(Check(fieldName));
        /// <summary>
        /// The display units are ignored here and in the Set overloads that take units, so values
        /// are stored and read as given; Revit converts them between those units and internal
        /// units.
        /// </summary>
        public FieldType Get<FieldType>(string fieldName, DisplayUnitType units) => Get<FieldType>(fieldName);
        public FieldType Get<FieldType>(Field field, DisplayUnitType units) => Get<FieldType>(field);
        public FieldType Get<FieldType>(Field field)
        {
            if (values.TryGetValue(field.FieldName, out var v)) return (FieldType)v;
            // An unset field reads as its type's default: an empty string, zero, an empty list or map.
            if (typeof(FieldType) == typeof(string)) return (FieldType)(object)"";
            if (field.ContainerType != ContainerType.Simple || typeof(FieldType).IsInterface) return (FieldType)Activator.CreateInstance(Concrete(field));
            return default;
        }
        static Type Concrete(Field f) => f.ContainerType == ContainerType.Map ? typeof(Dictionary<,>).MakeGenericType(f.KeyType, f.ValueType) : typeof(List<>).MakeGenericType(f.ValueType);
        public void Set<FieldType>(string fieldName, FieldType value) => Set(Check(fieldName), value);
        public void Set<FieldType>(string fieldName, FieldType value, DisplayUnitType units) => Set(Check(fieldName), value);
        public void Set<FieldType>(Field field, FieldType value, DisplayUnitType units) => Set(field, value);
        /// <summary>
        /// Nothing checks here that the value's type fits the field, whereas Revit throws when it
        /// does not.
        /// </summary>
        public void Set<FieldType>(Field field, FieldType value)
        {
            object v = value;
            if (field.ContainerType != ContainerType.Simple && value != null) v = Activator.CreateInstance(Concrete(field), value);
            values[field.FieldName] = v;
        }
        public void Clear(string fieldName) => values.Remove(fieldName);
    }

    /// <summary>Passes the elements that hold an entity of the schema.</summary>
    public class ExtensibleStorageFilter : ElementQuickFilter
    {
        readonly Guid schemaGuid;
        public ExtensibleStorageFilter(Guid schemaGuid) : base(false) { this.schemaGuid = schemaGuid; }
        internal override bool Test(Element e) => e.entities.ContainsKey(schemaGuid);
    }

    public class DataStorage : Element
    {
        internal DataStorage() { }
        public static DataStorage Create(Document document)
        {
            document.CheckModifiable();
            return (DataStorage)document.AddElement(new DataStorage());
        }
    }
}
