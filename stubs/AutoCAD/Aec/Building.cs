// Stand-in for AutoCAD MEP's building members (Autodesk.Aec.Building.*): members (ducts, fittings) and the part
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
        public ObjectId SystemId { get => systemId; set => systemId = value; }
        public double InsulationThickness { get => insulationThickness; set => insulationThickness = value; }
    }
}

namespace Autodesk.Aec.Building.Piping.DatabaseServices
{
    public class Pipe : Building.DatabaseServices.Member { }
    public class PipeFitting : Building.DatabaseServices.Member { }
}

namespace Autodesk.Aec.Building.Hvac.DatabaseServices
{
    /// <summary>A straight duct from its start to its end point.</summary>
    public class Duct : Building.DatabaseServices.Member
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
}

namespace Autodesk.Aec.Building.ApplicationServices
{
    public class DataField
    {
        public DataField(string name, object value) { Name = name; Value = value; }
        public string Name { get; }
        public object Value { get; set; }
        public string ValueString => System.Convert.ToString(Value, CultureInfo.InvariantCulture) ?? "";
    }

    public class DataRecord
    {
        public List<DataField> DataFields { get; } = new List<DataField>();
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
                for (int i = 0; i < data.names.Count; i++) record.DataFields.Add(new DataField(data.names[i], data.values[i]));
            return record;
        }

        static void Set(DBObject obj, string kind, DataRecord record)
        {
            var data = Find(obj, kind);
            if (data == null) obj.Database.AddObject(data = new PartData { kind = kind }, obj.ObjectId);
            data.names = record.DataFields.Select(f => f.Name).ToList();
            data.values = record.DataFields.Select(f => f.ValueString).ToList();
        }

        class PartData : DBObject
        {
            internal string kind = "";
            internal List<string> names = new List<string>();
            internal List<string> values = new List<string>();
        }
    }
}
