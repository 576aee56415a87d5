// Stand-in for Xbim's IFC4 schema (Xbim.Ifc4.Interfaces): the entities and attributes the IFC pipe import reads,
// each backed by the attributes of its STEP instance (the IFC2X3 positions of these attributes are the same).
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;

namespace Xbim.Ifc4.Interfaces
{
    public interface IIfcValue
    {
        object Value { get; }
    }

    public interface IIfcRoot : IPersistEntity
    {
        string GlobalId { get; }
        string Name { get; }
    }

    public interface IIfcObjectDefinition : IIfcRoot
    {
        IEnumerable<IIfcRelAssigns> HasAssignments { get; }
        IEnumerable<IIfcRelAssociates> HasAssociations { get; }
    }

    public interface IIfcObject : IIfcObjectDefinition
    {
        IEnumerable<IIfcRelDefinesByProperties> IsDefinedBy { get; }
    }

    public interface IIfcProduct : IIfcObject
    {
        IIfcObjectPlacement ObjectPlacement { get; }
        IIfcProductRepresentation Representation { get; }
    }

    public interface IIfcElement : IIfcProduct
    {
        IEnumerable<IIfcRelContainedInSpatialStructure> ContainedInStructure { get; }
    }

    public interface IIfcFlowSegment : IIfcElement { }

    public interface IIfcPipeSegment : IIfcFlowSegment { }

    public interface IIfcSpatialElement : IIfcProduct { }

    public interface IIfcBuildingStorey : IIfcSpatialElement
    {
        double? Elevation { get; }
    }

    public interface IIfcGroup : IIfcObject { }

    public interface IIfcSystem : IIfcGroup { }

    public interface IIfcRelAssigns : IIfcRoot
    {
        IEnumerable<IIfcObjectDefinition> RelatedObjects { get; }
    }

    public interface IIfcRelAssignsToGroup : IIfcRelAssigns
    {
        IIfcGroup RelatingGroup { get; }
    }

    public interface IIfcRelAssociates : IIfcRoot
    {
        IEnumerable<IIfcObjectDefinition> RelatedObjects { get; }
    }

    public interface IIfcMaterialSelect : IPersistEntity { }

    public interface IIfcMaterial : IIfcMaterialSelect
    {
        string Name { get; }
    }

    public interface IIfcRelAssociatesMaterial : IIfcRelAssociates
    {
        IIfcMaterialSelect RelatingMaterial { get; }
    }

    public interface IIfcPropertySetDefinitionSelect : IPersistEntity { }

    public interface IIfcRelDefinesByProperties : IIfcRoot
    {
        IEnumerable<IIfcObjectDefinition> RelatedObjects { get; }
        IIfcPropertySetDefinitionSelect RelatingPropertyDefinition { get; }
    }

    public interface IIfcProperty : IPersistEntity
    {
        string Name { get; }
    }

    public interface IIfcPropertySingleValue : IIfcProperty
    {
        IIfcValue NominalValue { get; }
    }

    public interface IIfcPropertySet : IIfcRoot, IIfcPropertySetDefinitionSelect
    {
        IEnumerable<IIfcProperty> HasProperties { get; }
    }

    public interface IIfcRelContainedInSpatialStructure : IIfcRoot
    {
        IEnumerable<IIfcProduct> RelatedElements { get; }
        IIfcSpatialElement RelatingStructure { get; }
    }

    public interface IIfcObjectPlacement : IPersistEntity { }

    public interface IIfcAxis2Placement : IPersistEntity { }

    public interface IIfcLocalPlacement : IIfcObjectPlacement
    {
        IIfcObjectPlacement PlacementRelTo { get; }
        IIfcAxis2Placement RelativePlacement { get; }
    }

    public interface IIfcCartesianPoint : IPersistEntity
    {
        double X { get; }
        double Y { get; }
        double Z { get; }
    }

    public interface IIfcDirection : IPersistEntity
    {
        double X { get; }
        double Y { get; }
        double Z { get; }
    }

    public interface IIfcAxis2Placement3D : IIfcAxis2Placement
    {
        IIfcCartesianPoint Location { get; }
        IIfcDirection Axis { get; }
        IIfcDirection RefDirection { get; }
    }

    public interface IIfcRepresentationItem : IPersistEntity { }

    public interface IIfcExtrudedAreaSolid : IIfcRepresentationItem
    {
        IIfcAxis2Placement3D Position { get; }
        IIfcDirection ExtrudedDirection { get; }
        double Depth { get; }
    }

    public interface IIfcRepresentation : IPersistEntity
    {
        string RepresentationIdentifier { get; }
        IEnumerable<IIfcRepresentationItem> Items { get; }
    }

    public interface IIfcProductRepresentation : IPersistEntity
    {
        IEnumerable<IIfcRepresentation> Representations { get; }
    }
}

namespace Xbim.Ifc4.MeasureResource
{
    public class IfcLengthMeasure : IIfcValue
    {
        public object Value { get; internal set; }
    }

    public class IfcPositiveLengthMeasure : IfcLengthMeasure { }
}

namespace Xbim.Ifc4
{
    /// <summary>
    /// An entity of the file: its STEP type name and attributes, read by position
    /// </summary>
    internal class PersistEntity : IPersistEntity
    {
        internal IfcStore Store;
        internal List<object> Args;

        public int EntityLabel { get; internal set; }
        public IModel Model => Store;
        internal string TypeName;

        internal T Get<T>(int i) where T : class => i < Args.Count ? Store.Resolve(Args[i]) as T : null;
        internal string Text(int i) => i < Args.Count ? Args[i] as string : null;
        internal double Number(int i) => Convert.ToDouble(Args[i]);
        internal IEnumerable<T> Many<T>(int i) => (i < Args.Count ? Args[i] as List<object> : null)?.Select(Store.Resolve).OfType<T>() ?? Enumerable.Empty<T>();

        /// <summary>
        /// The relations of type R that name this entity among their related objects (attribute 4)
        /// </summary>
        internal IEnumerable<R> Inverse<R>() where R : PersistEntity => Store.OfType<R>().Where(r => r.Many<object>(4).Contains(this));
    }

    internal class Root : PersistEntity, IIfcRoot
    {
        public string GlobalId => Text(0);
        public string Name => Text(2);
        public IEnumerable<IIfcRelAssigns> HasAssignments => Inverse<RelAssignsToGroup>();
        public IEnumerable<IIfcRelAssociates> HasAssociations => Inverse<RelAssociatesMaterial>();
        public IEnumerable<IIfcRelDefinesByProperties> IsDefinedBy => Inverse<RelDefinesByProperties>();
    }

    internal class Product : Root, IIfcProduct
    {
        public IIfcObjectPlacement ObjectPlacement => Get<IIfcObjectPlacement>(5);
        public IIfcProductRepresentation Representation => Get<IIfcProductRepresentation>(6);
    }

    internal class FlowSegment : Product, IIfcFlowSegment
    {
        public IEnumerable<IIfcRelContainedInSpatialStructure> ContainedInStructure => Inverse<RelContainedInSpatialStructure>();
    }

    internal class PipeSegment : FlowSegment, IIfcPipeSegment { }

    internal class BuildingStorey : Product, IIfcBuildingStorey
    {
        public double? Elevation => Args.Count > 9 && Args[9] != null ? Number(9) : (double?)null;
    }

    internal class SystemGroup : Root, IIfcSystem { }

    internal class RelAssignsToGroup : Root, IIfcRelAssignsToGroup
    {
        public IEnumerable<IIfcObjectDefinition> RelatedObjects => Many<IIfcObjectDefinition>(4);
        public IIfcGroup RelatingGroup => Get<IIfcGroup>(6);
    }

    internal class RelAssociatesMaterial : Root, IIfcRelAssociatesMaterial
    {
        public IEnumerable<IIfcObjectDefinition> RelatedObjects => Many<IIfcObjectDefinition>(4);
        public IIfcMaterialSelect RelatingMaterial => Get<IIfcMaterialSelect>(5);
    }

    internal class RelDefinesByProperties : Root, IIfcRelDefinesByProperties
    {
        public IEnumerable<IIfcObjectDefinition> RelatedObjects => Many<IIfcObjectDefinition>(4);
        public IIfcPropertySetDefinitionSelect RelatingPropertyDefinition => Get<IIfcPropertySetDefinitionSelect>(5);
    }

    internal class RelContainedInSpatialStructure : Root, IIfcRelContainedInSpatialStructure
    {
        public IEnumerable<IIfcProduct> RelatedElements => Many<IIfcProduct>(4);
        public IIfcSpatialElement RelatingStructure => Get<IIfcSpatialElement>(5);
    }

    internal class PropertySet : Root, IIfcPropertySet
    {
        public IEnumerable<IIfcProperty> HasProperties => Many<IIfcProperty>(4);
    }

    internal class PropertySingleValue : PersistEntity, IIfcPropertySingleValue
    {
        public string Name => Text(0);
        public IIfcValue NominalValue => Get<IIfcValue>(2);
    }

    internal class Material : PersistEntity, IIfcMaterial
    {
        public string Name => Text(0);
    }

    internal class LocalPlacement : PersistEntity, IIfcLocalPlacement
    {
        public IIfcObjectPlacement PlacementRelTo => Get<IIfcObjectPlacement>(0);
        public IIfcAxis2Placement RelativePlacement => Get<IIfcAxis2Placement>(1);
    }

    /// <summary>
    /// A cartesian point or a direction: its coordinates, 0 where a 2D one has no Z
    /// </summary>
    internal class Coordinates : PersistEntity, IIfcCartesianPoint, IIfcDirection
    {
        public double X => Many<object>(0).Select(Convert.ToDouble).ElementAtOrDefault(0);
        public double Y => Many<object>(0).Select(Convert.ToDouble).ElementAtOrDefault(1);
        public double Z => Many<object>(0).Select(Convert.ToDouble).ElementAtOrDefault(2);
    }

    internal class Axis2Placement3D : PersistEntity, IIfcAxis2Placement3D
    {
        public IIfcCartesianPoint Location => Get<IIfcCartesianPoint>(0);
        public IIfcDirection Axis => Get<IIfcDirection>(1);
        public IIfcDirection RefDirection => Get<IIfcDirection>(2);
    }

    internal class ExtrudedAreaSolid : PersistEntity, IIfcExtrudedAreaSolid
    {
        public IIfcAxis2Placement3D Position => Get<IIfcAxis2Placement3D>(1);
        public IIfcDirection ExtrudedDirection => Get<IIfcDirection>(2);
        public double Depth => Number(3);
    }

    internal class ShapeRepresentation : PersistEntity, IIfcRepresentation
    {
        public string RepresentationIdentifier => Text(1);
        public IEnumerable<IIfcRepresentationItem> Items => Many<IIfcRepresentationItem>(3);
    }

    internal class ProductDefinitionShape : PersistEntity, IIfcProductRepresentation
    {
        public IEnumerable<IIfcRepresentation> Representations => Many<IIfcRepresentation>(2);
    }

    /// <summary>
    /// A typed value other than a length, e.g. IFCLABEL('x')
    /// </summary>
    internal class TypedValue : IIfcValue
    {
        public object Value { get; internal set; }
    }

    internal static class EntityTypes
    {
        private static readonly Dictionary<string, Func<PersistEntity>> types = new Dictionary<string, Func<PersistEntity>>
        {
            { "IFCFLOWSEGMENT", () => new FlowSegment() },
            { "IFCPIPESEGMENT", () => new PipeSegment() },
            { "IFCBUILDINGSTOREY", () => new BuildingStorey() },
            { "IFCSYSTEM", () => new SystemGroup() },
            { "IFCDISTRIBUTIONSYSTEM", () => new SystemGroup() },
            { "IFCRELASSIGNSTOGROUP", () => new RelAssignsToGroup() },
            { "IFCRELASSOCIATESMATERIAL", () => new RelAssociatesMaterial() },
            { "IFCRELDEFINESBYPROPERTIES", () => new RelDefinesByProperties() },
            { "IFCRELCONTAINEDINSPATIALSTRUCTURE", () => new RelContainedInSpatialStructure() },
            { "IFCPROPERTYSET", () => new PropertySet() },
            { "IFCPROPERTYSINGLEVALUE", () => new PropertySingleValue() },
            { "IFCMATERIAL", () => new Material() },
            { "IFCLOCALPLACEMENT", () => new LocalPlacement() },
            { "IFCCARTESIANPOINT", () => new Coordinates() },
            { "IFCDIRECTION", () => new Coordinates() },
            { "IFCAXIS2PLACEMENT3D", () => new Axis2Placement3D() },
            { "IFCEXTRUDEDAREASOLID", () => new ExtrudedAreaSolid() },
            { "IFCSHAPEREPRESENTATION", () => new ShapeRepresentation() },
            { "IFCPRODUCTDEFINITIONSHAPE", () => new ProductDefinitionShape() },
        };

        public static PersistEntity Create(string type)
        {
            var entity = types.TryGetValue(type, out var create) ? create() : new PersistEntity();
            entity.TypeName = type;
            return entity;
        }

        public static IIfcValue CreateValue(string type, object value)
        {
            switch (type)
            {
                case "IFCLENGTHMEASURE": return new IfcLengthMeasure { Value = value };
                case "IFCPOSITIVELENGTHMEASURE": return new IfcPositiveLengthMeasure { Value = value };
                default: return new TypedValue { Value = value };
            }
        }
    }
}
