// Stand-in for Revit's parameters: definitions (built-in, shared, project), values stored by storage type, and
// the unit formatting of AsValueString/SetValueString (internal units feet, shown in the document's units).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class Definition
    {
        public string Name { get; internal set; }
        public ParameterType ParameterType { get; internal set; } = ParameterType.Text;
        public BuiltInParameterGroup ParameterGroup { get; internal set; } = BuiltInParameterGroup.PG_DATA;
        public UnitType UnitType => Units.UnitTypeOf(ParameterType);
        /// <summary>
        /// In this stub the type id is just the ParameterType enum name, such as "Length", unlike
        /// Revit, whose type ids are qualified strings such as "autodesk.spec.aec:length-2.0.0".
        /// </summary>
        public ForgeTypeId GetDataType() => new ForgeTypeId(ParameterType.ToString());
        internal StorageType StorageType => StorageTypeOf(ParameterType);
        internal static StorageType StorageTypeOf(ParameterType type)
        {
            switch (type)
            {
                case ParameterType.Text: case ParameterType.URL: case ParameterType.MultilineText: return StorageType.String;
                case ParameterType.Integer: case ParameterType.YesNo: return StorageType.Integer;
                case ParameterType.Material: case ParameterType.FamilyType: case ParameterType.Image: case ParameterType.LoadClassification: return StorageType.ElementId;
                case ParameterType.Invalid: return StorageType.None;
                default: return StorageType.Double;
            }
        }
    }

    public class InternalDefinition : Definition
    {
        public BuiltInParameter BuiltInParameter { get; internal set; } = BuiltInParameter.INVALID;
        public bool Visible { get; internal set; } = true;
        public ElementId Id { get; internal set; }
    }

    public class ExternalDefinition : Definition
    {
        public Guid GUID { get; internal set; }
        public bool Visible { get; internal set; } = true;
        public string Description { get; internal set; } = "";
        public bool UserModifiable { get; internal set; } = true;
        public DefinitionGroup OwnerGroup { get; internal set; }
    }

    public class ForgeTypeId
    {
        public ForgeTypeId(string typeId) { TypeId = typeId; }
        public string TypeId { get; }
        public override string ToString() => TypeId;
        public override bool Equals(object obj) => obj is ForgeTypeId f && f.TypeId == TypeId;
        public override int GetHashCode() => TypeId?.GetHashCode() ?? 0;
    }

    public class Parameter
    {
        internal object value;
        internal Parameter(Element element, Definition definition, bool shared, Guid guid)
        {
            Element = element; Definition = definition; IsShared = shared; GUID = guid;
            switch (definition.StorageType)
            {
                case StorageType.Integer: value = 0; break;
                case StorageType.Double: value = 0.0; break;
                case StorageType.ElementId: value = ElementId.InvalidElementId; break;
            }
        }
        public Element Element { get; }
        public Definition Definition { get; }
        public StorageType StorageType => Definition.StorageType;
        public bool IsShared { get; }
        public Guid GUID { get; }
        public bool IsReadOnly { get; internal set; }
        public bool HasValue { get; internal set; }
        public bool UserModifiable => !IsReadOnly;
        public ElementId Id => Definition is InternalDefinition i && i.BuiltInParameter != BuiltInParameter.INVALID ? new ElementId(i.BuiltInParameter) : (Definition as InternalDefinition)?.Id ?? ElementId.InvalidElementId;
        public DisplayUnitType DisplayUnitType => Element.Document.GetUnits().GetFormatOptions(Definition.UnitType).DisplayUnits;
        /// <summary>
        /// As with GetDataType, the id here is the DisplayUnitType enum name, not a qualified Revit
        /// unit type id string.
        /// </summary>
        public ForgeTypeId GetUnitTypeId() => new ForgeTypeId(DisplayUnitType.ToString());

        public double AsDouble() => value is double d ? d : value is int i ? i : 0;
        public int AsInteger() => value is int i ? i : 0;
        public string AsString() => value as string;
        public ElementId AsElementId() => value as ElementId ?? ElementId.InvalidElementId;

        public string AsValueString()
        {
            switch (StorageType)
            {
                case StorageType.Double:
                    if (Definition.ParameterType == ParameterType.Number) return AsDouble().ToString("0.###", CultureInfo.CurrentCulture);
                    return UnitFormatUtils.Format(Element.Document.GetUnits(), Definition.UnitType, AsDouble(), false, false);
                case StorageType.Integer:
                    if (Definition.ParameterType == ParameterType.YesNo) return AsInteger() == 0 ? "No" : "Yes";
                    return AsInteger().ToString(CultureInfo.CurrentCulture);
                case StorageType.ElementId:
                    var id = AsElementId();
                    return id.IntegerValue < 0 ? "" : Element.Document.GetElement(id)?.Name ?? "";
                case StorageType.String: return AsString();
            }
            return null;
        }

        public bool Set(double v) => Store(StorageType.Double, v);
        public bool Set(int v) => Store(StorageType.Integer, v);
        public bool Set(string v) => Store(StorageType.String, v);
        public bool Set(ElementId v) => Store(StorageType.ElementId, v);

        public bool SetValueString(string text)
        {
            if (StorageType == StorageType.Double)
            {
                if (!UnitFormatUtils.TryParse(Element.Document.GetUnits(), Definition.UnitType, text, out double d)) return false;
                return Store(StorageType.Double, d);
            }
            if (StorageType == StorageType.Integer && int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out int i)) return Store(StorageType.Integer, i);
            return false;
        }

        bool Store(StorageType type, object v)
        {
            if (type != StorageType) throw new Exceptions.InvalidOperationException("The parameter's storage type is " + StorageType + ", not " + type + ".");
            if (IsReadOnly) throw new Exceptions.InvalidOperationException("The parameter is read-only.");
            Element.Document.CheckModifiable();
            value = v;
            HasValue = true;
            Element.Document.Changed(Element, this);
            return true;
        }
    }

    public class ParameterSet : IEnumerable<Parameter>
    {
        readonly List<Parameter> items;
        internal ParameterSet(IEnumerable<Parameter> items) { this.items = items.ToList(); }
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public IEnumerator<Parameter> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
        public ParameterSetIterator ForwardIterator() => new ParameterSetIterator(items);
    }

    public class ParameterSetIterator : System.Collections.IEnumerator
    {
        readonly List<Parameter> items; int i = -1;
        internal ParameterSetIterator(List<Parameter> items) { this.items = items; }
        public object Current => items[i];
        public bool MoveNext() => ++i < items.Count;
        public void Reset() => i = -1;
    }

    /// <summary>The built-in parameters the stand-in knows: name shown, type, and whether the element computes it.</summary>
    internal static class BuiltIns
    {
        static readonly Dictionary<BuiltInParameter, InternalDefinition> table = new Dictionary<BuiltInParameter, InternalDefinition>();

        static void Add(BuiltInParameter p, string name, ParameterType type) =>
            table[p] = new InternalDefinition { Name = name, ParameterType = type, BuiltInParameter = p, ParameterGroup = BuiltInParameterGroup.PG_IDENTITY_DATA, Id = new ElementId(p) };

        static BuiltIns()
        {
            Add(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, "Comments", ParameterType.Text);
            Add(BuiltInParameter.ALL_MODEL_MARK, "Mark", ParameterType.Text);
            Add(BuiltInParameter.ALL_MODEL_MODEL, "Model", ParameterType.Text);
            Add(BuiltInParameter.ALL_MODEL_TYPE_COMMENTS, "Type Comments", ParameterType.Text);
            Add(BuiltInParameter.ALL_MODEL_DESCRIPTION, "Description", ParameterType.Text);
            Add(BuiltInParameter.ALL_MODEL_MANUFACTURER, "Manufacturer", ParameterType.Text);
            Add(BuiltInParameter.ALL_MODEL_TYPE_NAME, "Type Name", ParameterType.Text);
            Add(BuiltInParameter.ALL_MODEL_FAMILY_NAME, "Family Name", ParameterType.Text);
            Add(BuiltInParameter.SYMBOL_NAME_PARAM, "Type Name", ParameterType.Text);
            Add(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM, "Family and Type", ParameterType.FamilyType);
            Add(BuiltInParameter.ELEM_TYPE_PARAM, "Type", ParameterType.FamilyType);
            Add(BuiltInParameter.ELEM_FAMILY_PARAM, "Family", ParameterType.FamilyType);
            Add(BuiltInParameter.CURVE_ELEM_LENGTH, "Length", ParameterType.Length);
            Add(BuiltInParameter.FABRICATION_PART_LENGTH, "Length", ParameterType.Length);
            Add(BuiltInParameter.LEVEL_ELEV, "Elevation", ParameterType.Length);
            Add(BuiltInParameter.FAMILY_LEVEL_PARAM, "Level", ParameterType.FamilyType);
            Add(BuiltInParameter.RBS_START_LEVEL_PARAM, "Reference Level", ParameterType.FamilyType);
            Add(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, "Diameter", ParameterType.PipeSize);
            Add(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER, "Outside Diameter", ParameterType.PipeSize);
            Add(BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM, "Inside Diameter", ParameterType.PipeSize);
            Add(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, "Diameter", ParameterType.HVACDuctSize);
            Add(BuiltInParameter.RBS_CURVE_WIDTH_PARAM, "Width", ParameterType.HVACDuctSize);
            Add(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, "Height", ParameterType.HVACDuctSize);
            Add(BuiltInParameter.RBS_CURVE_SURFACE_AREA, "Area", ParameterType.Area);
            Add(BuiltInParameter.RBS_PIPE_MATERIAL_PARAM, "Material", ParameterType.Material);
            Add(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM, "System Type", ParameterType.FamilyType);
            Add(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM, "System Type", ParameterType.FamilyType);
            Add(BuiltInParameter.RBS_SYSTEM_NAME_PARAM, "System Name", ParameterType.Text);
            Add(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM, "System Classification", ParameterType.Text);
            Add(BuiltInParameter.RBS_PIPE_INSULATION_THICKNESS, "Insulation Thickness", ParameterType.Length);
            Add(BuiltInParameter.RBS_INSULATION_THICKNESS_FOR_DUCT, "Insulation Thickness", ParameterType.Length);
            Add(BuiltInParameter.RBS_REFERENCE_INSULATION_TYPE, "Insulation Type", ParameterType.Text);
            Add(BuiltInParameter.FABRICATION_PART_CATEGORY, "Part Category", ParameterType.Text);
            Add(BuiltInParameter.FABRICATION_PART_MATERIAL, "Part Material", ParameterType.Integer);
            Add(BuiltInParameter.FABRICATION_PART_NOMINAL_DIAMETER_ACTUAL, "Main Primary Diameter", ParameterType.PipeSize);
            Add(BuiltInParameter.FABRICATION_PART_ROUTED_LENGTH, "Routed Length", ParameterType.Length);
            Add(BuiltInParameter.FABRICATION_SERVICE, "Service", ParameterType.Integer);
            Add(BuiltInParameter.ROOM_NUMBER, "Number", ParameterType.Text);
            Add(BuiltInParameter.ROOM_NAME, "Name", ParameterType.Text);
            Add(BuiltInParameter.ROOM_AREA, "Area", ParameterType.Area);
            Add(BuiltInParameter.VIEWER__CROP_REGION_OFFSET, "Crop Region Offset", ParameterType.Length);
            Add(BuiltInParameter.WALL_HEIGHT_TYPE, "Top Constraint", ParameterType.FamilyType);
            Add(BuiltInParameter.WALL_BASE_CONSTRAINT, "Base Constraint", ParameterType.FamilyType);
            Add(BuiltInParameter.WALL_USER_HEIGHT_PARAM, "Unconnected Height", ParameterType.Length);
            Add(BuiltInParameter.HOST_AREA_COMPUTED, "Area", ParameterType.Area);
            Add(BuiltInParameter.VIEW_NAME, "View Name", ParameterType.Text);
            Add(BuiltInParameter.VIEW_PHASE, "Phase", ParameterType.FamilyType);
            Add(BuiltInParameter.PHASE_CREATED, "Phase Created", ParameterType.FamilyType);
        }

        /// <summary>
        /// A built-in parameter missing from the table gets a Text definition named after its enum
        /// member, which is then cached, unlike Revit, which gives each built-in parameter its own
        /// label and data type.
        /// </summary>
        internal static InternalDefinition Get(BuiltInParameter p) =>
            table.TryGetValue(p, out var d) ? d : table[p] = new InternalDefinition { Name = p.ToString(), ParameterType = ParameterType.Text, BuiltInParameter = p, Id = new ElementId(p) };
    }
}
