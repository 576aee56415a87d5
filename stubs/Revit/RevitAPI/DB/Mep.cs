// Stand-in for Revit's MEP model: pipes, ducts, flexible ones, cable trays and conduits drawn as lines with their
// size, system and level; fittings and accessories (family instances) and fabrication parts with connectors at
// points. Connectors of two elements at the same point are connected. Insulations hosted by a pipe or duct;
// rooms and spaces.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract partial class MEPCurve : HostObject
    {
        internal MEPCurve() { }
        public ConnectorManager ConnectorManager => new ConnectorManager(this, Ends());
        public MEPSystem MEPSystem => Document.GetElement(systemId) as MEPSystem;
        internal ElementId systemId = ElementId.InvalidElementId;
        public MEPCurveType MEPCurveType => Document.GetElement(typeId) as MEPCurveType;
        public Level ReferenceLevel { get => Document.GetElement(LevelId) as Level; set => LevelId = value.Id; }
        public double Diameter { get => Value(SizeParameter); set => SetSize(SizeParameter, value); }
        public double Width { get => Value(BuiltInParameter.RBS_CURVE_WIDTH_PARAM); set => SetSize(BuiltInParameter.RBS_CURVE_WIDTH_PARAM, value); }
        public double Height { get => Value(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM); set => SetSize(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, value); }
        internal virtual BuiltInParameter SizeParameter => BuiltInParameter.RBS_CURVE_DIAMETER_PARAM;
        internal virtual BuiltInParameter SystemParameter => BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM;
        internal virtual Domain Domain => Domain.DomainHvac;
        internal bool Rectangular => Value(BuiltInParameter.RBS_CURVE_WIDTH_PARAM) > 0;
        double Value(BuiltInParameter p) => get_Parameter(p)?.AsDouble() ?? 0;
        void SetSize(BuiltInParameter p, double v) { Document.CheckModifiable(); var par = get_Parameter(p) ?? AddBuiltIn(p, 0.0); par.value = v; par.HasValue = true; Document.Changed(this, par); }
        internal override double Radius => Rectangular ? Math.Max(Width, Height) / 2 : Diameter / 2;

        IEnumerable<(XYZ, XYZ, string)> Ends()
        {
            var c = (Location as LocationCurve)?.Curve;
            if (c == null) yield break;
            XYZ a = c.GetEndPoint(0), b = c.GetEndPoint(1), d = (b - a).Normalize();
            yield return (a, -d, "");
            yield return (b, d, "");
        }

        internal override void Initialize()
        {
            base.Initialize();
            AddBuiltIn(BuiltInParameter.CURVE_ELEM_LENGTH, 0.0, true);
            AddBuiltIn(SizeParameter, 0.0);
            AddBuiltIn(SystemParameter, ElementId.InvalidElementId);
            AddBuiltIn(BuiltInParameter.RBS_SYSTEM_NAME_PARAM, null, true);
            AddBuiltIn(BuiltInParameter.RBS_START_LEVEL_PARAM, ElementId.InvalidElementId);
        }
        internal override void Compute()
        {
            base.Compute();
            if (get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH) is Parameter p && Location is LocationCurve lc) { p.value = lc.Curve.Length; p.HasValue = true; }
            if (get_Parameter(BuiltInParameter.RBS_START_LEVEL_PARAM) is Parameter l) { l.value = LevelId; l.HasValue = true; }
            // The curve belongs to the system of its system type (the stand-in keeps one system a type).
            if (get_Parameter(SystemParameter) is Parameter s && Document != null) systemId = Document.elements.Values.OfType<MEPSystem>().FirstOrDefault(x => x.typeId == s.AsElementId())?.Id ?? ElementId.InvalidElementId;
            if (get_Parameter(BuiltInParameter.RBS_SYSTEM_NAME_PARAM) is Parameter n) { n.value = MEPSystem?.Name; n.HasValue = n.value != null; }
            if (get_Parameter(BuiltInParameter.RBS_CURVE_SURFACE_AREA) is Parameter a && Location is LocationCurve c)
            {
                double perimeter = Rectangular ? 2 * (Width + Height) : Math.PI * Diameter;
                a.value = perimeter * c.Curve.Length; a.HasValue = true;
            }
        }
    }

    public abstract class MEPCurveType : ElementType
    {
        internal MEPCurveType() { }
        /// <summary>
        /// Always null in this stub, unlike Revit, where a pipe or duct type gives its routing
        /// preference manager.
        /// </summary>
        public RoutingPreferenceManager RoutingPreferenceManager => null;
    }
    public class RoutingPreferenceManager { internal RoutingPreferenceManager() { } }

    public abstract class MEPSystem : Element
    {
        internal MEPSystem() { }
        public ElementSet Elements
        {
            get
            {
                var set = new ElementSet();
                // Only curves whose system is this one are listed here, while Revit's system also
                // holds its fittings, accessories and equipment.
                foreach (var e in Document.elements.Values.OfType<MEPCurve>().Where(c => c.systemId == Id)) set.Insert(e);
                return set;
            }
        }
        /// <summary>
        /// Always null in this stub, unlike Revit, which gives the system's base equipment where
        /// one is set.
        /// </summary>
        public Element BaseEquipment => null;
        public bool IsEmpty => Elements.IsEmpty;
    }

    public abstract class MEPSystemType : ElementType
    {
        internal MEPSystemType() { }
        public string Abbreviation { get; set; } = "";
        public ElementId MaterialId { get; set; } = ElementId.InvalidElementId;
    }

    public abstract class MEPModel
    {
        internal readonly FamilyInstance owner;
        internal MEPModel(FamilyInstance owner) { this.owner = owner; }
        public ConnectorManager ConnectorManager => new ConnectorManager(owner, owner.connectorPoints);
        public ConnectorSet ConnectorSet => ConnectorManager.Connectors;
        /// <summary>
        /// Both members give nothing here (an empty set, then null) whatever systems the element is
        /// in, unlike Revit, which gives the electrical systems the element belongs to.
        /// </summary>
        public ISet<ElementId> GetElectricalSystems() => new HashSet<ElementId>();
        public ElectricalSystemSet ElectricalSystems => null;
    }
    public class ElectricalSystemSet { }

    public class MechanicalEquipment : MEPModel { internal MechanicalEquipment(FamilyInstance owner) : base(owner) { } }

    public class MechanicalFitting : MEPModel
    {
        internal MechanicalFitting(FamilyInstance owner) : base(owner) { }
        public PartType PartType => owner.partType;
    }

    public partial class FamilyInstance
    {
        internal readonly List<(XYZ, XYZ, string)> connectorPoints = new List<(XYZ, XYZ, string)>();
        internal PartType partType = PartType.Undefined;
    }

    public partial class Connector : IConnector
    {
        internal Connector(Element owner, int id, XYZ origin, XYZ direction, string description)
        {
            Owner = owner; Id = id; Origin = origin; this.direction = direction ?? XYZ.BasisZ; Description = description ?? "";
        }
        readonly XYZ direction;
        public Element Owner { get; }
        public int Id { get; }
        public XYZ Origin { get; }
        public ConnectorManager ConnectorManager => Owner is MEPCurve c ? c.ConnectorManager : (Owner as FamilyInstance)?.MEPModel.ConnectorManager ?? (Owner as FabricationPart)?.ConnectorManager;
        public Transform CoordinateSystem
        {
            get
            {
                var t = Transform.Identity;
                t.Origin = Origin;
                t.BasisZ = direction;
                t.BasisX = Math.Abs(direction.Z) > 0.99 ? XYZ.BasisX : XYZ.BasisZ.CrossProduct(direction).Normalize();
                t.BasisY = direction.CrossProduct(t.BasisX);
                return t;
            }
        }
        /// <summary>
        /// Every connector is an end connector in this stub, while Revit also has curve, physical
        /// and logical connectors.
        /// </summary>
        public ConnectorType ConnectorType => ConnectorType.End;
        /// <summary>
        /// Connectors of fittings and other owners that are not curves always report the HVAC
        /// domain here, while Revit gives each connector the domain it has, such as piping.
        /// </summary>
        public Domain Domain => (Owner as MEPCurve)?.Domain ?? Domain.DomainHvac;
        public ConnectorProfileType Shape => Sized is MEPCurve c && c.Rectangular ? ConnectorProfileType.Rectangular : ConnectorProfileType.Round;
        public double Radius => Sized?.Diameter / 2 ?? 0;
        public double Width => Sized?.Width ?? 0;
        public double Height => Sized?.Height ?? 0;
        public MEPSystem MEPSystem => Sized?.MEPSystem;
        public bool IsConnected => AllRefs.Size > 0;
        /// <summary>The connectors of other elements at the same point.</summary>
        public ConnectorSet AllRefs
        {
            get
            {
                var set = new ConnectorSet();
                // Connection here is only position: any connector of another element whose origin
                // lies within 1e-6 of this one counts, with no direction or domain check. Revit
                // lists only connectors actually joined to this one. IsConnected, IsConnectedTo
                // and UnusedConnectors follow this position test too.
                if (Owner.Document == null) return set;
                foreach (var e in Owner.Document.elements.Values)
                {
                    if (e == Owner) continue;
                    var cm = e is MEPCurve c ? c.ConnectorManager : e is FamilyInstance fi && fi.connectorPoints.Count > 0 ? fi.MEPModel.ConnectorManager : (e as FabricationPart)?.ConnectorManager;
                    if (cm == null) continue;
                    foreach (Connector other in cm.Connectors) if (other.Origin.IsAlmostEqualTo(Origin, 1e-6)) set.Insert(other);
                }
                return set;
            }
        }
        public bool IsConnectedTo(Connector other) => AllRefs.Cast<Connector>().Any(c => c.Owner == other.Owner && c.Id == other.Id);
        /// <summary>
        /// Both do nothing in this stub, unlike Revit, where they join or part two connectors. Here
        /// elements join or part only when their connector points meet or move apart.
        /// </summary>
        public void ConnectTo(Connector other) { }
        public void DisconnectFrom(Connector other) { }
        public Connector GetMEPConnectorInfo() => this;
    }

    public interface IConnector { XYZ Origin { get; } }

    public class ConnectorManager
    {
        internal ConnectorManager(Element owner, IEnumerable<(XYZ, XYZ, string)> points)
        {
            Owner = owner;
            int i = 0;
            foreach (var p in points) Connectors.Insert(new Connector(owner, i++, p.Item1, p.Item2, p.Item3));
        }
        public Element Owner { get; }
        public ConnectorSet Connectors { get; } = new ConnectorSet();
        public ConnectorSet UnusedConnectors
        {
            get { var s = new ConnectorSet(); foreach (Connector c in Connectors) if (!c.IsConnected) s.Insert(c); return s; }
        }
        public Connector Lookup(int index) => Connectors.Cast<Connector>().FirstOrDefault(c => c.Id == index);
    }

    public class ConnectorSet : IEnumerable<Connector>
    {
        readonly List<Connector> items = new List<Connector>();
        public bool Insert(Connector c) { items.Add(c); return true; }
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public bool Contains(Connector c) => items.Contains(c);
        public ConnectorSetIterator ForwardIterator() => new ConnectorSetIterator(items);
        public IEnumerator<Connector> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ConnectorSetIterator : System.Collections.IEnumerator
    {
        readonly List<Connector> items; int i = -1;
        internal ConnectorSetIterator(List<Connector> items) { this.items = items; }
        public object Current => items[i];
        public bool MoveNext() => ++i < items.Count;
        public void Reset() => i = -1;
    }

    public abstract class InsulationLiningBase : Element
    {
        internal InsulationLiningBase() { }
        public ElementId HostElementId => hostId;
        public double Thickness { get; set; }
        internal override void Initialize()
        {
            base.Initialize();
            AddBuiltIn(BuiltInParameter.RBS_REFERENCE_INSULATION_TYPE, null, true);
        }
        internal override void Compute()
        {
            base.Compute();
            if (get_Parameter(BuiltInParameter.RBS_REFERENCE_INSULATION_TYPE) is Parameter p) { p.value = Document?.GetElement(typeId)?.Name; p.HasValue = p.value != null; }
        }
        public static ICollection<ElementId> GetInsulationIds(Document document, ElementId elementId) =>
            document.elements.Values.OfType<InsulationLiningBase>().Where(i => i.hostId == elementId && !(i is LiningBase)).Select(i => i.Id).ToList();
        public static ICollection<ElementId> GetLiningIds(Document document, ElementId elementId) =>
            document.elements.Values.OfType<LiningBase>().Where(i => i.hostId == elementId).Select(i => i.Id).ToList();
    }
    public abstract class LiningBase : InsulationLiningBase { internal LiningBase() { } }

    public class SpatialElement : Element
    {
        internal SpatialElement() { }
        public string Number { get => get_Parameter(BuiltInParameter.ROOM_NUMBER)?.AsString() ?? ""; set => get_Parameter(BuiltInParameter.ROOM_NUMBER)?.Set(value); }
        public double Area => get_Parameter(BuiltInParameter.ROOM_AREA)?.AsDouble() ?? 0;
        public Level Level => Document.GetElement(LevelId) as Level;
        public override string Name
        {
            get => get_Parameter(BuiltInParameter.ROOM_NAME)?.AsString() ?? name;
            set { if (get_Parameter(BuiltInParameter.ROOM_NAME) is Parameter p) p.Set(value); else base.Name = value; }
        }
        internal override void Initialize()
        {
            base.Initialize();
            AddBuiltIn(BuiltInParameter.ROOM_NUMBER, null);
            AddBuiltIn(BuiltInParameter.ROOM_NAME, null);
            AddBuiltIn(BuiltInParameter.ROOM_AREA, 0.0, true);
        }
        internal override void Compute()
        {
            base.Compute();
            // Area is the width times the depth of the element's bounding box here, whereas Revit
            // measures the room's bounded floor area, so a room that is not a rectangle gets a
            // larger value.
            if (get_Parameter(BuiltInParameter.ROOM_AREA) is Parameter p && boxMin != null) { p.value = (boxMax.X - boxMin.X) * (boxMax.Y - boxMin.Y); p.HasValue = true; }
        }
        /// <summary>
        /// Any point inside the bounding box counts as in the room here, while Revit tests the
        /// point against the room's actual shape.
        /// </summary>
        public bool IsPointInRoom(XYZ point) => boxMin != null && new Outline(boxMin, boxMax).Contains(point, 1e-9);
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class RoomFilter : ElementSlowFilter
    {
        public RoomFilter() : base(false) { }
        internal override bool Test(Element e) => e is Room;
    }

    public class Room : SpatialElement
    {
        internal Room() { }
        public bool IsPointInRoom(XYZ point) => base.IsPointInRoom(point);
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class SpaceFilter : ElementSlowFilter
    {
        public SpaceFilter() : base(false) { }
        internal override bool Test(Element e) => e is Space;
    }

    public class Space : SpatialElement
    {
        internal Space() { }
        public bool IsPointInSpace(XYZ point) => IsPointInRoom(point);
        /// <summary>
        /// Always null here, unlike Revit, which gives the room that holds the space, if there is
        /// one.
        /// </summary>
        public Architecture.Room Room => null;
    }

    public class Duct : MEPCurve
    {
        internal Duct() { }
        public DuctType DuctType { get => Document.GetElement(typeId) as DuctType; set => ChangeTypeId(value.Id); }
        internal override void Initialize()
        {
            base.Initialize();
            AddBuiltIn(BuiltInParameter.RBS_CURVE_WIDTH_PARAM, 0.0);
            AddBuiltIn(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, 0.0);
            AddBuiltIn(BuiltInParameter.RBS_CURVE_SURFACE_AREA, 0.0, true);
        }
        public static Duct Create(Document document, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            document.CheckModifiable();
            var d = new Duct { Category = Category.GetCategory(document, BuiltInCategory.OST_DuctCurves), typeId = ductTypeId, LevelId = levelId, Location = new LocationCurve(Line.CreateBound(startPoint, endPoint)) };
            document.AddElement(d);
            d.get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM).value = systemTypeId;
            d.Compute();
            return d;
        }
    }
    public class FlexDuct : MEPCurve { internal FlexDuct() { } }
    public class DuctType : MEPCurveType { internal DuctType() { } public ConnectorProfileType Shape { get; internal set; } }
    public class FlexDuctType : MEPCurveType { internal FlexDuctType() { } }
    /// <summary>
    /// Every mechanical system is supply air here, unlike Revit, which reports the system's actual
    /// classification.
    /// </summary>
    public class MechanicalSystem : MEPSystem { internal MechanicalSystem() { } public DuctSystemType SystemType => DuctSystemType.SupplyAir; }
    public class MechanicalSystemType : MEPSystemType { internal MechanicalSystemType() { } }
    public enum DuctSystemType { UndefinedSystemType, SupplyAir, ReturnAir, ExhaustAir, OtherAir }
    public class DuctInsulation : InsulationLiningBase
    {
        internal DuctInsulation() { }
        public static DuctInsulation Create(Document document, ElementId ductOrContentElementId, ElementId ductInsulationTypeId, double thickness)
        {
            document.CheckModifiable();
            return (DuctInsulation)document.AddElement(new DuctInsulation { hostId = ductOrContentElementId, typeId = ductInsulationTypeId, Thickness = thickness, Category = Category.GetCategory(document, BuiltInCategory.OST_DuctInsulations) });
        }
    }
    public class DuctInsulationType : ElementType { internal DuctInsulationType() { } }
    public class DuctLining : LiningBase { internal DuctLining() { } }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : MEPCurve
    {
        internal Pipe() { }
        public PipeType PipeType { get => Document.GetElement(typeId) as PipeType; set => ChangeTypeId(value.Id); }
        internal override BuiltInParameter SizeParameter => BuiltInParameter.RBS_PIPE_DIAMETER_PARAM;
        internal override BuiltInParameter SystemParameter => BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM;
        internal override Domain Domain => Domain.DomainPiping;
        internal override void Initialize()
        {
            base.Initialize();
            AddBuiltIn(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER, 0.0, true);
            AddBuiltIn(BuiltInParameter.RBS_PIPE_MATERIAL_PARAM, ElementId.InvalidElementId, true);
            AddBuiltIn(BuiltInParameter.RBS_PIPE_INSULATION_THICKNESS, 0.0, true);
        }
        internal override void Compute()
        {
            base.Compute();
            if (get_Parameter(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER) is Parameter o) { o.value = Diameter + 2 * ((Document?.GetElement(typeId) as PipeType)?.WallThickness ?? 0); o.HasValue = true; }
            if (get_Parameter(BuiltInParameter.RBS_PIPE_MATERIAL_PARAM) is Parameter m) { m.value = (Document?.GetElement(typeId)?.get_Parameter(BuiltInParameter.RBS_PIPE_MATERIAL_PARAM))?.AsElementId() ?? m.value; m.HasValue = true; }
            if (get_Parameter(BuiltInParameter.RBS_PIPE_INSULATION_THICKNESS) is Parameter t && Document != null)
            {
                t.value = Document.elements.Values.OfType<PipeInsulation>().Where(i => i.hostId == Id).Select(i => i.Thickness).DefaultIfEmpty(0).Max();
                t.HasValue = true;
            }
        }
        public static Pipe Create(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            document.CheckModifiable();
            var p = new Pipe { Category = Category.GetCategory(document, BuiltInCategory.OST_PipeCurves), typeId = pipeTypeId, LevelId = levelId, Location = new LocationCurve(Line.CreateBound(startPoint, endPoint)) };
            document.AddElement(p);
            p.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM).value = systemTypeId;
            p.Compute();
            return p;
        }
    }
    public class FlexPipe : MEPCurve
    {
        internal FlexPipe() { }
        internal override BuiltInParameter SizeParameter => BuiltInParameter.RBS_PIPE_DIAMETER_PARAM;
        internal override BuiltInParameter SystemParameter => BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM;
        internal override Domain Domain => Domain.DomainPiping;
    }
    public class PipeType : MEPCurveType { internal PipeType() { } internal double WallThickness; }
    public class FlexPipeType : MEPCurveType { internal FlexPipeType() { } }
    /// <summary>
    /// The system and its type are both fixed to OtherPipe here, unlike Revit, which gives their
    /// actual classification.
    /// </summary>
    public class PipingSystem : MEPSystem { internal PipingSystem() { } public PipeSystemType SystemType => PipeSystemType.OtherPipe; }
    public class PipingSystemType : MEPSystemType { internal PipingSystemType() { } public PipeSystemType SystemClassification => PipeSystemType.OtherPipe; }
    public enum PipeSystemType { UndefinedSystemType, SupplyHydronic, ReturnHydronic, Sanitary, DomesticHotWater, DomesticColdWater, OtherPipe, FireProtectWet }
    public class PipeInsulation : InsulationLiningBase
    {
        internal PipeInsulation() { }
        public static PipeInsulation Create(Document document, ElementId pipeOrContentElementId, ElementId pipeInsulationTypeId, double thickness)
        {
            document.CheckModifiable();
            var i = (PipeInsulation)document.AddElement(new PipeInsulation { hostId = pipeOrContentElementId, typeId = pipeInsulationTypeId, Thickness = thickness, Category = Category.GetCategory(document, BuiltInCategory.OST_PipeInsulations) });
            document.GetElement(pipeOrContentElementId)?.Compute();
            return i;
        }
    }
    public class PipeInsulationType : ElementType { internal PipeInsulationType() { } }
}

namespace Autodesk.Revit.DB.Electrical
{
    public class CableTray : MEPCurve
    {
        internal CableTray() { }
        internal override Domain Domain => Domain.DomainCableTrayConduit;
        internal override void Initialize()
        {
            base.Initialize();
            AddBuiltIn(BuiltInParameter.RBS_CURVE_WIDTH_PARAM, 0.0);
            AddBuiltIn(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, 0.0);
        }
    }
    public class Conduit : MEPCurve
    {
        internal Conduit() { }
        internal override Domain Domain => Domain.DomainCableTrayConduit;
    }
    public class CableTrayType : MEPCurveType { internal CableTrayType() { } }
    public class ConduitType : MEPCurveType { internal ConduitType() { } }
    public class ElectricalSystem : MEPSystem { internal ElectricalSystem() { } }
}

