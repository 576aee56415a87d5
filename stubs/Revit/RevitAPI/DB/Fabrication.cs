// Stand-in for Revit's fabrication parts: a part of a fabrication service with connectors at points, its item
// data and its dimensions (name=value pairs of the part, lengths in feet).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FabricationPart : Element
    {
        internal FabricationPart() { }
        internal readonly List<(XYZ, XYZ, string)> connectorPoints = new List<(XYZ, XYZ, string)>();
        internal readonly Dictionary<string, double> dimensions = new Dictionary<string, double>();
        public ConnectorManager ConnectorManager => new ConnectorManager(this, connectorPoints);
        public int ItemCustomId { get; internal set; }
        public string ProductCode { get; internal set; } = "";
        public string ProductName { get; internal set; } = "";
        public string Alias { get; internal set; } = "";
        public string ItemNumber { get; set; } = "";
        public string SpoolName { get; set; } = "";
        public int ServiceId { get; internal set; }
        public string ServiceName { get; internal set; } = "";
        public string Size { get; internal set; } = "";
        /// <summary>
        /// In this stub this is the straight distance between the first two connectors, so a bend
        /// gives its chord. Revit gives the length along the part's centerline.
        /// </summary>
        public double CenterlineLength => connectorPoints.Count < 2 ? 0 : connectorPoints[0].Item1.DistanceTo(connectorPoints[1].Item1);
        public bool IsAStraight() => ItemCustomId == 2041 || connectorPoints.Count == 2 && dimensions.ContainsKey("Length");
        public IList<FabricationDimensionDefinition> GetDimensions() => dimensions.Keys.Select(k => new FabricationDimensionDefinition(k)).ToList();
        /// <summary>The part's placement: at its first connector, X along its run.</summary>
        public Transform GetTransform()
        {
            var t = Transform.Identity;
            if (connectorPoints.Count == 0) return t;
            t.Origin = connectorPoints[0].Item1;
            var x = connectorPoints.Count > 1 ? (connectorPoints[1].Item1 - connectorPoints[0].Item1).Normalize() : -connectorPoints[0].Item2;
            if (x.IsZeroLength() || Math.Abs(x.Z) > 0.99) return t;
            t.BasisX = x; t.BasisY = XYZ.BasisZ.CrossProduct(x).Normalize(); t.BasisZ = x.CrossProduct(t.BasisY);
            return t;
        }
        public double GetDimensionValue(FabricationDimensionDefinition dimension) => dimensions.TryGetValue(dimension.Name, out var v) ? v : 0;
        public void SetDimensionValue(FabricationDimensionDefinition dimension, double value) { Document.CheckModifiable(); dimensions[dimension.Name] = value; Document.Changed(this, null); }
        /// <summary>
        /// Always gives null in this stub, unlike Revit, which creates and places a new part from
        /// the button on the level.
        /// </summary>
        public static FabricationPart Create(Document document, FabricationServiceButton button, ElementId levelId) => null;
        internal override void Initialize()
        {
            base.Initialize();
            AddBuiltIn(BuiltInParameter.FABRICATION_PART_CATEGORY, null, true);
            AddBuiltIn(BuiltInParameter.FABRICATION_SERVICE, 0, true);
            AddBuiltIn(BuiltInParameter.FABRICATION_PART_LENGTH, 0.0, true);
        }
        internal override void Compute()
        {
            base.Compute();
            if (get_Parameter(BuiltInParameter.FABRICATION_PART_LENGTH) is Parameter l) { l.value = CenterlineLength; l.HasValue = true; }
            if (get_Parameter(BuiltInParameter.FABRICATION_SERVICE) is Parameter s) { s.value = ServiceId; s.HasValue = true; }
        }
    }

    public class FabricationServiceButton { internal FabricationServiceButton() { } }

    public enum FabricationDimensionUnitType { Distance, Angular, Geometry, Other }

    public class FabricationDimensionDefinition
    {
        internal FabricationDimensionDefinition(string name)
        {
            // A dimension named as an angle holds radians; the others are lengths.
            Name = name;
            UnitType = name.IndexOf("Angle", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Winkel", StringComparison.OrdinalIgnoreCase) >= 0 ? FabricationDimensionUnitType.Angular : FabricationDimensionUnitType.Distance;
        }
        public string Name { get; }
        public FabricationDimensionUnitType UnitType { get; }
    }
}

namespace Autodesk.Revit.DB.Fabrication
{
    public enum FabricationPartRouteEnd { Start, End }
}
