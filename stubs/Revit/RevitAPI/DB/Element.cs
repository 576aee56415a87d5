// Stand-in for Revit's elements: an element of a document with its id, category, type, level, location, bounding
// box, parameters (built-in, and shared or project ones bound to its category) and extensible-storage entities.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public partial class Element : IDisposable
    {
        internal readonly List<Parameter> parameters = new List<Parameter>();
        internal readonly Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();
        internal string name = "";
        internal ElementId typeId = ElementId.InvalidElementId;
        internal XYZ boxMin, boxMax;

        internal Element() { }
        protected Element(Document document) { Document = document; }

        public Document Document { get; internal set; }
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        /// <summary>
        /// UniqueId here joins the first 24 characters of the document GUID to the id as eight hex
        /// digits, 32 characters in all, while Revit's UniqueId is a GUID, a hyphen and eight hex
        /// digits.
        /// </summary>
        public string UniqueId => Document?.Guid.ToString("D").Substring(0, 24) + Id.IntegerValue.ToString("x8");
        public bool IsValidObject => Document != null && Document.GetElement(Id) == this;
        public virtual string Name
        {
            get => name;
            set { Document?.CheckModifiable(); name = value; Document?.Changed(this, null); }
        }
        public Category Category { get; internal set; }
        public ElementId LevelId { get; internal set; } = ElementId.InvalidElementId;
        public Location Location { get; internal set; }
        /// <summary>
        /// Setting Pinned skips the modifiable check, so it works outside a transaction, unlike
        /// Revit, which throws there.
        /// </summary>
        public bool Pinned { get; set; }
        public ElementId OwnerViewId { get; internal set; } = ElementId.InvalidElementId;
        public ElementId GroupId { get; internal set; } = ElementId.InvalidElementId;
        public ElementId AssemblyInstanceId { get; internal set; } = ElementId.InvalidElementId;
        public ElementId CreatedPhaseId { get; internal set; } = ElementId.InvalidElementId;
        public bool ViewSpecific => OwnerViewId != ElementId.InvalidElementId;

        public ElementId GetTypeId() => typeId;
        public virtual ElementId ChangeTypeId(ElementId typeId)
        {
            Document.CheckModifiable();
            this.typeId = typeId;
            Document.Changed(this, null);
            return typeId;
        }
        public ParameterSet Parameters => new ParameterSet(parameters);
        public IList<Parameter> GetOrderedParameters() => parameters.ToList();
        public Parameter get_Parameter(BuiltInParameter parameterId) => parameters.FirstOrDefault(p => p.Definition is InternalDefinition d && d.BuiltInParameter == parameterId);
        public Parameter get_Parameter(Guid guid) => parameters.FirstOrDefault(p => p.IsShared && p.GUID == guid);
        public Parameter get_Parameter(Definition definition) => parameters.FirstOrDefault(p => p.Definition == definition || p.Definition.Name == definition.Name && (p.GUID == (definition as ExternalDefinition)?.GUID));
        public Parameter LookupParameter(string name) => parameters.FirstOrDefault(p => p.Definition.Name == name);
        public IList<Parameter> GetParameters(string name) => parameters.Where(p => p.Definition.Name == name).ToList();

        /// <summary>
        /// The view argument is ignored, unlike Revit, which gives the box of the element as it
        /// appears in that view.
        /// </summary>
        public virtual BoundingBoxXYZ get_BoundingBox(View view)
        {
            if (boxMin == null)
            {
                if (Location is LocationCurve lc)
                {
                    XYZ a = lc.Curve.GetEndPoint(0), b = lc.Curve.GetEndPoint(1);
                    double r = Radius;
                    return new BoundingBoxXYZ { Min = new XYZ(Math.Min(a.X, b.X) - r, Math.Min(a.Y, b.Y) - r, Math.Min(a.Z, b.Z) - r), Max = new XYZ(Math.Max(a.X, b.X) + r, Math.Max(a.Y, b.Y) + r, Math.Max(a.Z, b.Z) + r) };
                }
                return null;
            }
            return new BoundingBoxXYZ { Min = boxMin, Max = boxMax };
        }
        internal virtual double Radius => 0;
        /// <summary>
        /// The options are ignored and the geometry is only a box solid over the bounding box,
        /// unlike Revit, which returns the element's modelled geometry.
        /// </summary>
        public virtual GeometryElement get_Geometry(Options options)
        {
            var box = get_BoundingBox(null);
            return box == null ? null : new GeometryElement(new List<GeometryObject> { Solid.Box(box.Min, box.Max) });
        }

        public Entity GetEntity(Schema schema) => entities.TryGetValue(schema.GUID, out var e) ? e : new Entity();
        public void SetEntity(Entity entity)
        {
            Document.CheckModifiable();
            entities[entity.Schema.GUID] = entity.Copy();
            Document.Changed(this, null);
        }
        public bool DeleteEntity(Schema schema)
        {
            Document.CheckModifiable();
            bool removed = entities.Remove(schema.GUID);
            if (removed) Document.Changed(this, null);
            return removed;
        }
        public IList<Guid> GetEntitySchemaGuids() => entities.Keys.ToList();
        public ICollection<ElementId> GetDependentElements(ElementFilter filter) =>
            Document.elements.Values.Where(e => e != this && (e.typeId == Id || e is FamilySymbol s && s.familyId == Id || e.hostId == Id) && (filter == null || filter.PassesFilter(e))).Select(e => e.Id).ToList();
        internal ElementId hostId = ElementId.InvalidElementId;

        /// <summary>Adds a parameter to this element for the definition (once), as a binding or the element's own data does.</summary>
        internal Parameter AddParameter(Definition definition, bool shared, Guid guid)
        {
            var p = parameters.FirstOrDefault(x => x.Definition.Name == definition.Name && x.IsShared == shared && x.GUID == guid);
            if (p == null) parameters.Add(p = new Parameter(this, definition, shared, guid));
            return p;
        }
        internal Parameter AddBuiltIn(BuiltInParameter bip, object value, bool readOnly = false)
        {
            var p = AddParameter(BuiltIns.Get(bip), false, Guid.Empty);
            if (value != null) { p.value = value; p.HasValue = true; }
            p.IsReadOnly = readOnly;
            return p;
        }

        /// <summary>Sets up what the element of this class holds after it was read or created (built-in parameters it computes).</summary>
        internal virtual void Initialize()
        {
            if (this is ElementType)
            {
                AddBuiltIn(BuiltInParameter.ALL_MODEL_TYPE_COMMENTS, null);
                AddBuiltIn(BuiltInParameter.ALL_MODEL_MODEL, null);
                AddBuiltIn(BuiltInParameter.ALL_MODEL_DESCRIPTION, null);
                AddBuiltIn(BuiltInParameter.ALL_MODEL_MANUFACTURER, null);
                AddBuiltIn(BuiltInParameter.SYMBOL_NAME_PARAM, null, true);
            }
            else if (Category != null && Category.CategoryType == CategoryType.Model && !(this is Family))
            {
                AddBuiltIn(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, null);
                AddBuiltIn(BuiltInParameter.ALL_MODEL_MARK, null);
                AddBuiltIn(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM, null, true);
                AddBuiltIn(BuiltInParameter.ELEM_TYPE_PARAM, null, true);
            }
        }

        /// <summary>Refreshes the computed built-in parameters (read-only ones that follow the element's own data).</summary>
        internal virtual void Compute()
        {
            foreach (var p in parameters.Where(x => x.Definition is InternalDefinition))
            {
                switch (((InternalDefinition)p.Definition).BuiltInParameter)
                {
                    case BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM:
                    case BuiltInParameter.ELEM_TYPE_PARAM: p.value = typeId; p.HasValue = true; break;
                    case BuiltInParameter.SYMBOL_NAME_PARAM:
                    case BuiltInParameter.ALL_MODEL_TYPE_NAME: p.value = name; p.HasValue = true; break;
                }
            }
        }

        /// <summary>
        /// Dispose does nothing here, unlike Revit, where it releases the native object behind the
        /// element.
        /// </summary>
        public void Dispose() { }
    }

    public class ElementType : Element
    {
        internal ElementType() { }
        public string FamilyName => this is FamilySymbol s ? s.Family?.Name ?? "" : familyName;
        internal string familyName = "";
        /// <summary>
        /// CanBeDeleted is fixed at true here, while Revit reports false for types that cannot be
        /// deleted.
        /// </summary>
        public bool CanBeDeleted => true;
        public bool CanBeRenamed => true;
        /// <summary>
        /// A name already used by another type is accepted here, unlike Revit, which throws an
        /// ArgumentException.
        /// </summary>
        public virtual ElementType Duplicate(string name)
        {
            Document.CheckModifiable();
            var copy = Document.CopyElement(this);
            copy.name = name;
            return (ElementType)copy;
        }
    }

    public abstract class Location
    {
        public virtual bool Move(XYZ translation) => false;
        public virtual bool Rotate(Line axis, double angle) => false;
    }

    public class LocationPoint : Location
    {
        internal LocationPoint(XYZ point) { Point = point; }
        public XYZ Point { get; set; }
        public double Rotation { get; internal set; }
        public override bool Move(XYZ translation) { Point = Point + translation; return true; }
        /// <summary>
        /// Only the angle is added: the axis is ignored and the point never moves, unlike Revit,
        /// which rotates the element about that axis.
        /// </summary>
        public override bool Rotate(Line axis, double angle) { Rotation += angle; return true; }
    }

    public class LocationCurve : Location
    {
        internal LocationCurve(Curve curve) { Curve = curve; }
        public Curve Curve { get; set; }
        /// <summary>
        /// Any curve is replaced by a straight line between its moved end points, so an arc loses
        /// its shape, unlike Revit, which keeps the curve kind; Rotate is not overridden here and
        /// returns false.
        /// </summary>
        public override bool Move(XYZ translation)
        {
            Curve = Line.CreateBound(Curve.GetEndPoint(0) + translation, Curve.GetEndPoint(1) + translation);
            return true;
        }
    }

    public class Category
    {
        internal Category(BuiltInCategory bic, string name, CategoryType type) { Id = new ElementId(bic); Name = name; CategoryType = type; }
        public ElementId Id { get; }
        public string Name { get; }
        public CategoryType CategoryType { get; }
        public Category Parent => null;
        public bool AllowsBoundParameters => CategoryType == CategoryType.Model;
        /// <summary>
        /// IsCuttable is fixed at false and SubCategories is always empty here, unlike Revit, where
        /// many model categories are cuttable and have subcategories.
        /// </summary>
        public bool IsCuttable => false;
        public bool IsTagCategory => Name.EndsWith(" Tags");
        public bool HasMaterialQuantities => CategoryType == CategoryType.Model;
        public CategoryNameMap SubCategories => new CategoryNameMap();
        internal BuiltInCategory BuiltIn => (BuiltInCategory)Id.IntegerValue;
        public static Category GetCategory(Document document, BuiltInCategory categoryId) => document.Settings.Categories.get_Item(categoryId);
        public static Category GetCategory(Document document, ElementId categoryId) => document.Settings.Categories.get_Item((BuiltInCategory)categoryId.IntegerValue);

        static readonly Dictionary<BuiltInCategory, string> names = new Dictionary<BuiltInCategory, string>
        {
            [BuiltInCategory.OST_PipeCurves] = "Pipes", [BuiltInCategory.OST_PipeFitting] = "Pipe Fittings", [BuiltInCategory.OST_PipeAccessory] = "Pipe Accessories",
            [BuiltInCategory.OST_FlexPipeCurves] = "Flex Pipes", [BuiltInCategory.OST_DuctCurves] = "Ducts", [BuiltInCategory.OST_DuctFitting] = "Duct Fittings",
            [BuiltInCategory.OST_DuctAccessory] = "Duct Accessories", [BuiltInCategory.OST_FlexDuctCurves] = "Flex Ducts", [BuiltInCategory.OST_DuctTerminal] = "Air Terminals",
            [BuiltInCategory.OST_MEPSpaces] = "Spaces", [BuiltInCategory.OST_RvtLinks] = "RVT Links", [BuiltInCategory.OST_FabricationDuctwork] = "MEP Fabrication Ductwork",
            [BuiltInCategory.OST_FabricationPipework] = "MEP Fabrication Pipework", [BuiltInCategory.OST_DuctInsulations] = "Duct Insulations",
            [BuiltInCategory.OST_PipeInsulations] = "Pipe Insulations", [BuiltInCategory.OST_GenericModel] = "Generic Models",
        };
        internal static Category Create(BuiltInCategory bic)
        {
            string name = names.TryGetValue(bic, out var n) ? n : System.Text.RegularExpressions.Regex.Replace(bic.ToString().Substring(4), "(?<=[a-z])(?=[A-Z])", " ");
            var type = bic == BuiltInCategory.OST_Levels || bic == BuiltInCategory.OST_Views || bic == BuiltInCategory.OST_Sheets || bic == BuiltInCategory.OST_Materials ? CategoryType.Annotation : CategoryType.Model;
            return new Category(bic, name, type);
        }
    }

    public class CategoryNameMap : IEnumerable<Category>
    {
        internal readonly Dictionary<string, Category> map = new Dictionary<string, Category>();
        public int Size => map.Count;
        public bool Contains(string name) => map.ContainsKey(name);
        public Category get_Item(string name) => map.TryGetValue(name, out var c) ? c : null;
        public IEnumerator<Category> GetEnumerator() => map.Values.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Categories : CategoryNameMap
    {
        readonly Dictionary<BuiltInCategory, Category> byId = new Dictionary<BuiltInCategory, Category>();
        internal Categories()
        {
            foreach (BuiltInCategory bic in Enum.GetValues(typeof(BuiltInCategory)))
                if (bic != BuiltInCategory.INVALID) { var c = Category.Create(bic); byId[bic] = c; map[c.Name] = c; }
        }
        public Category get_Item(BuiltInCategory categoryId) => byId.TryGetValue(categoryId, out var c) ? c : null;
        public new Category get_Item(string name) => base.get_Item(name);
    }

    public class Settings
    {
        internal Settings() { }
        public Categories Categories { get; } = new Categories();
    }

    public class CategorySet : IEnumerable<Category>
    {
        readonly List<Category> items = new List<Category>();
        public bool Insert(Category category)
        {
            if (category == null || items.Any(c => c.Id == category.Id)) return false;
            items.Add(category);
            return true;
        }
        public bool Erase(Category category) => items.RemoveAll(c => c.Id == category.Id) > 0;
        public bool Contains(Category category) => category != null && items.Any(c => c.Id == category.Id);
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public void Clear() => items.Clear();
        public IEnumerator<Category> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ElementSet : IEnumerable<Element>
    {
        readonly List<Element> items = new List<Element>();
        public bool Insert(Element e) { if (items.Contains(e)) return false; items.Add(e); return true; }
        public bool Contains(Element e) => items.Contains(e);
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public void Clear() => items.Clear();
        public IEnumerator<Element> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
