// Stand-in for AutoCAD MEP's building members (Autodesk.Aec.Building.*): members (ducts, pipes, fittings, devices ...), systems, style dictionaries and the part
// and engineering data that the part manager keeps for an object (its style or the member itself).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Aec.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.Aec.Building.DatabaseServices
{
    public enum BuiltInShape
    {
        Undefined = 0,
        Round = 1,
        Rectangular = 2,
        Rectangle = 3,
        Square = 4,
        Ellipse = 5,
        Eccentric = 6,
        DoublePanel = 7,
        FloatingPanel = 8
    }

    /// <summary>The cross-section of a connection: shape and nominal sizes.</summary>
    public class ProfileDefinition : DictionaryRecord
    {
        internal BuiltInShape shape;
        internal double nominalWidth, nominalHeight;
        public BuiltInShape ProfileShape { get => shape; set => shape = value; }
        public double NominalWidth { get => nominalWidth; set => nominalWidth = value; }
        public double NominalHeight { get => nominalHeight; set => nominalHeight = value; }
    }

    /// <summary>A connection of a member, with the profile of its cross-section.</summary>
    public class ConnectionComponentMember
    {
        public ObjectId ProfileId { get; set; }
    }

    /// <summary>A member of a building system (duct, pipe, fitting ...).</summary>
    public abstract class Member : Geo
    {
        internal ObjectId systemId;
        internal double insulationThickness;
        internal string partSubType = "";
        public ObjectId SystemId { get => systemId; set => systemId = value; }
        public string PartSubType { get => partSubType; set => partSubType = value ?? ""; }
        public double InsulationThickness { get => insulationThickness; set => insulationThickness = value; }
    }
}

namespace Autodesk.Aec.Building.DatabaseServices
{
    /// <summary>A straight run of a system (duct, pipe, cable tray ...).</summary>
    public abstract class Segment : Member { }

    /// <summary>A schematic line between two points.</summary>
    public class Schematic : Member
    {
        internal Point3d start, end;
        public Point3d StartPoint { get => start; set => start = value; }
        public Point3d EndPoint { get => end; set => end = value; }
        internal override Extents3d Extents() => new Extents3d(start, end);
    }

    /// <summary>A part built from the views of its style (devices, equipment ...).</summary>
    public class MultiViewPart : Member { }

    public class MultiViewPartStyle : DictionaryRecord { }

    public class BuildingException : System.Exception
    {
        public BuildingException(string message) : base(message) { }
    }
}

namespace Autodesk.Aec.Building.Elec.DatabaseServices
{
    public class CableTray : Building.DatabaseServices.Segment { }
    public class Wire : Building.DatabaseServices.Segment { }
    public class Device : Building.DatabaseServices.Member { }
    public class Panel : Building.DatabaseServices.Member { }

    public class DeviceStyle : DictionaryRecord { }
    public class PanelStyle : DictionaryRecord { }
    public class ElectricalSystemDefinition : Building.DatabaseServices.SystemDefinition { }

    public class DictionaryDeviceStyle : Dictionary
    {
        public DictionaryDeviceStyle(Database database) : base(database, "AEC_DEVICE_STYLES", typeof(DeviceStyle)) { }
    }

    public class DictionaryPanelStyle : Dictionary
    {
        public DictionaryPanelStyle(Database database) : base(database, "AEC_PANEL_STYLES", typeof(PanelStyle)) { }
    }

    public class DictionaryElectricalSystemDefinition : Dictionary
    {
        public DictionaryElectricalSystemDefinition(Database database) : base(database, "AEC_ELEC_SYSTEM_DEFS", typeof(ElectricalSystemDefinition)) { }
    }
}

namespace Autodesk.Aec.Building.Piping.DatabaseServices
{
    public class Pipe : Building.DatabaseServices.Segment { }
    public class PipeFitting : Building.DatabaseServices.Member { }
    public class PipeFlex : Building.DatabaseServices.Segment { }
}

namespace Autodesk.Aec.Building.Hvac.DatabaseServices
{
    /// <summary>A straight duct from its start to its end point.</summary>
    public class Duct : Building.DatabaseServices.Segment
    {
        internal Point3d start, end;
        internal ObjectId routingPreferenceId;

        public Point3d StartPoint { get => start; set => start = value; }
        public Point3d EndPoint { get => end; set { end = value; } }
        public double Length => (end - start).Length;
        public ObjectId RoutingPreferenceId { get => routingPreferenceId; set => routingPreferenceId = value; }

        internal override Extents3d Extents() => new Extents3d(start, end);
    }

    public class DuctFitting : Building.DatabaseServices.Member { }
    public class DuctFlex : Building.DatabaseServices.Segment { }

    public class DuctSystemDefinition : Building.DatabaseServices.SystemDefinition { }

    public class DictionaryDuctSystemDefinition : Dictionary
    {
        public DictionaryDuctSystemDefinition(Database database) : base(database, "AEC_DUCT_SYSTEM_DEFS", typeof(DuctSystemDefinition)) { }
    }
}

namespace Autodesk.Aec.Building.ApplicationServices
{
    /// <summary>What a catalog field means for the part.</summary>
    public enum Context
    {
        Unknown = 0,
        PartSizeName = 1,
        RoutingDefinition = 2,
        Shape = 3,
        Width = 4,
        Height = 5,
        Diameter = 6,
        MajorAxis = 7,
        MinorAxis = 8
    }

    public enum CatalogDataType
    {
        eString = 0,
        eDouble = 1,
        eInteger = 2,
        eBoolean = 3,
        eObjectId = 4,
        Lookup = 5
    }

    public class DataField
    {
        public DataField(string name, object value) : this(name, value, Context.Unknown) { }

        /// <summary>A field of the value's type (text, number, yes/no or object id).</summary>
        public DataField(string name, object value, Context context)
        {
            Name = name;
            Value = value;
            Context = context;
            CalculatedType = value is double ? CatalogDataType.eDouble : value is int ? CatalogDataType.eInteger : value is bool ? CatalogDataType.eBoolean
                : value is ObjectId ? CatalogDataType.eObjectId : CatalogDataType.eString;
        }

        public string Name { get; }
        public Context Context { get; set; }
        public CatalogDataType CalculatedType { get; set; }
        public object Value { get; set; }
        public string ValueString => System.Convert.ToString(Value, CultureInfo.InvariantCulture) ?? "";
        public double ValueDouble => System.Convert.ToDouble(Value, CultureInfo.InvariantCulture);
        public ObjectId ValueObjectId => Value is ObjectId id ? id : ObjectId.Null;
    }

    public class DataFieldCollection : List<DataField>
    {
        /// <summary>The field of the name, or null.</summary>
        public DataField FindByName(string name, bool ignoreCase) =>
            this.FirstOrDefault(f => string.Equals(f.Name, name, ignoreCase ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal));

        /// <summary>The field of the meaning, or null.</summary>
        public DataField FindByContext(Context context) => this.FirstOrDefault(f => f.Context == context);
    }

    public class DataRecord
    {
        public DataFieldCollection DataFields { get; } = new DataFieldCollection();
        public DataField FindByContext(Context context) => DataFields.FindByContext(context);
    }

    /// <summary>Part data (of a part style) and engineering data (of a member), stored with the object.</summary>
    public static class PartManager
    {
        public static DataRecord GetPartData(DBObject obj) => Get(obj, "part");
        public static DataRecord GetEngineeringData(DBObject obj) => Get(obj, "engineering");
        public static void SetPartData(DBObject obj, DataRecord data) => Set(obj, "part", data);
        public static void SetEngineeringData(DBObject obj, DataRecord data) => Set(obj, "engineering", data);

        static PartData Find(DBObject obj, string kind) =>
            obj.Database.Objects.OfType<PartData>().FirstOrDefault(p => !p.IsErased && p.OwnerId == obj.ObjectId && p.kind == kind);

        static DataRecord Get(DBObject obj, string kind)
        {
            var record = new DataRecord();
            var data = Find(obj, kind);
            if (data != null)
                for (int i = 0; i < data.names.Count; i++)
                {
                    var type = data.types[i];
                    string v = data.values.Count > i ? data.values[i] : "";
                    object value = type == CatalogDataType.eDouble ? double.Parse(v, CultureInfo.InvariantCulture)
                        : type == CatalogDataType.eInteger ? int.Parse(v, CultureInfo.InvariantCulture)
                        : type == CatalogDataType.eBoolean ? bool.Parse(v)
                        : type == CatalogDataType.eObjectId || type == CatalogDataType.Lookup ? obj.Database.GetObjectId(true, new Handle(long.Parse(v, NumberStyles.HexNumber, CultureInfo.InvariantCulture)), 0)
                        : (object)v;
                    record.DataFields.Add(new DataField(data.names[i], value, data.contexts[i]) { CalculatedType = type });
                }
            return record;
        }

        static void Set(DBObject obj, string kind, DataRecord record)
        {
            var data = Find(obj, kind);
            if (data == null) obj.Database.AddObject(data = new PartData { kind = kind }, obj.ObjectId);
            data.names = record.DataFields.Select(f => f.Name).ToList();
            data.values = record.DataFields.Select(f => f.Value is ObjectId id ? id.Handle.ToString() : f.ValueString).ToList();
            data.contexts = record.DataFields.Select(f => f.Context).ToList();
            data.types = record.DataFields.Select(f => f.CalculatedType).ToList();
        }

        class PartData : DBObject
        {
            internal string kind = "";
            internal List<string> names = new List<string>();
            internal List<string> values = new List<string>();
            internal List<Context> contexts = new List<Context>();
            internal List<CatalogDataType> types = new List<CatalogDataType>();
        }
    }
}
