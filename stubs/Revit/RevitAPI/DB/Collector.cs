// Stand-in for Revit's FilteredElementCollector and element filters: filters tested on the document's elements.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        readonly Document doc;
        IEnumerable<Element> source;

        /// <summary>
        /// Enumerating a collector with no filter applied works here, unlike Revit, which throws
        /// until at least one filter is set.
        /// </summary>
        public FilteredElementCollector(Document document) { doc = document; source = document.elements.Values.ToList(); }
        /// <summary>
        /// This passes every categorized model element not owned by another view, without Revit's
        /// checks for hidden, cropped or filtered-out elements.
        /// </summary>
        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            // Elements seen in a view: model elements (not types) and the view's own elements.
            source = source.Where(e => !(e is ElementType) && e.Category != null && (e.OwnerViewId == ElementId.InvalidElementId || e.OwnerViewId == viewId));
        }
        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds) : this(document)
        {
            source = elementIds.Select(document.GetElement).Where(e => e != null).ToList();
        }

        FilteredElementCollector Where(Func<Element, bool> predicate) { source = source.Where(predicate); return this; }

        /// <summary>
        /// Any .NET type is accepted here, unlike Revit, which throws for classes with no native
        /// counterpart, such as Room, where SpatialElement is needed instead.
        /// </summary>
        public FilteredElementCollector OfClass(Type type) => Where(e => type.IsInstanceOfType(e));
        public FilteredElementCollector OfCategory(BuiltInCategory category) => Where(e => e.Category != null && e.Category.Id.IntegerValue == (int)category);
        public FilteredElementCollector OfCategoryId(ElementId categoryId) => Where(e => e.Category != null && e.Category.Id == categoryId);
        public FilteredElementCollector WhereElementIsElementType() => Where(e => e is ElementType);
        public FilteredElementCollector WhereElementIsNotElementType() => Where(e => !(e is ElementType));
        public FilteredElementCollector WhereElementIsViewIndependent() => Where(e => !e.ViewSpecific);
        public FilteredElementCollector WherePasses(ElementFilter filter) => Where(filter.PassesFilter);
        public FilteredElementCollector Excluding(ICollection<ElementId> ids) => Where(e => !ids.Contains(e.Id));
        public FilteredElementCollector OwnedByView(ElementId viewId) => Where(e => e.OwnerViewId == viewId);
        public FilteredElementCollector IntersectWith(FilteredElementCollector other) { var o = other.ToList(); return Where(o.Contains); }
        public FilteredElementCollector UnionWith(FilteredElementCollector other) { source = source.Union(other.ToList()).ToList(); return this; }

        public IList<Element> ToElements() => source.ToList();
        public ICollection<ElementId> ToElementIds() => source.Select(e => e.Id).ToList();
        public Element FirstElement() => source.FirstOrDefault();
        public ElementId FirstElementId() => source.FirstOrDefault()?.Id ?? ElementId.InvalidElementId;
        public int GetElementCount() => source.Count();
        public FilteredElementIterator GetElementIterator() => new FilteredElementIterator(source.ToList());
        public IEnumerator<Element> GetEnumerator() => source.ToList().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }

    public class FilteredElementIterator : IEnumerator<Element>
    {
        readonly List<Element> items; int i = -1;
        internal FilteredElementIterator(List<Element> items) { this.items = items; }
        public Element Current => items[i];
        object System.Collections.IEnumerator.Current => Current;
        public bool MoveNext() => ++i < items.Count;
        public void Reset() => i = -1;
        public void Dispose() { }
    }

    public abstract class ElementFilter : IDisposable
    {
        protected ElementFilter(bool inverted) { Inverted = inverted; }
        public bool Inverted { get; }
        internal abstract bool Test(Element e);
        public bool PassesFilter(Element element) => Test(element) != Inverted;
        public bool PassesFilter(Document document, ElementId id) => document.GetElement(id) is Element e && PassesFilter(e);
        public void Dispose() { }
    }

    public abstract class ElementQuickFilter : ElementFilter { protected ElementQuickFilter(bool inverted) : base(inverted) { } }
    public abstract class ElementSlowFilter : ElementFilter { protected ElementSlowFilter(bool inverted) : base(inverted) { } }
    public abstract class ElementLogicalFilter : ElementFilter
    {
        internal readonly List<ElementFilter> filters;
        protected ElementLogicalFilter(IEnumerable<ElementFilter> filters) : base(false) { this.filters = filters.ToList(); }
        public IList<ElementFilter> GetFilters() => filters.ToList();
    }

    public class ElementClassFilter : ElementQuickFilter
    {
        readonly Type type;
        public ElementClassFilter(Type type) : this(type, false) { }
        public ElementClassFilter(Type type, bool inverted) : base(inverted) { this.type = type; }
        internal override bool Test(Element e) => type.IsInstanceOfType(e);
    }

    public class ElementMulticlassFilter : ElementQuickFilter
    {
        readonly List<Type> types;
        public ElementMulticlassFilter(IList<Type> types) : this(types, false) { }
        public ElementMulticlassFilter(IList<Type> types, bool inverted) : base(inverted) { this.types = types.ToList(); }
        internal override bool Test(Element e) => types.Any(t => t.IsInstanceOfType(e));
    }

    public class ElementCategoryFilter : ElementQuickFilter
    {
        readonly ElementId category;
        public ElementCategoryFilter(BuiltInCategory category) : this(new ElementId(category), false) { }
        public ElementCategoryFilter(BuiltInCategory category, bool inverted) : this(new ElementId(category), inverted) { }
        public ElementCategoryFilter(ElementId categoryId) : this(categoryId, false) { }
        public ElementCategoryFilter(ElementId categoryId, bool inverted) : base(inverted) { category = categoryId; }
        public ElementId CategoryId => category;
        internal override bool Test(Element e) => e.Category != null && e.Category.Id == category;
    }

    public class ElementMulticategoryFilter : ElementQuickFilter
    {
        readonly List<ElementId> categories;
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories) : this(categories, false) { }
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories, bool inverted) : base(inverted) { this.categories = categories.Select(c => new ElementId(c)).ToList(); }
        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds) : this(categoryIds, false) { }
        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds, bool inverted) : base(inverted) { categories = categoryIds.ToList(); }
        internal override bool Test(Element e) => e.Category != null && categories.Contains(e.Category.Id);
    }

    public class ElementIsElementTypeFilter : ElementQuickFilter
    {
        public ElementIsElementTypeFilter() : base(false) { }
        public ElementIsElementTypeFilter(bool inverted) : base(inverted) { }
        internal override bool Test(Element e) => e is ElementType;
    }

    public class ElementLevelFilter : ElementQuickFilter
    {
        readonly ElementId level;
        public ElementLevelFilter(ElementId levelId) : this(levelId, false) { }
        public ElementLevelFilter(ElementId levelId, bool inverted) : base(inverted) { level = levelId; }
        internal override bool Test(Element e) => e.LevelId == level;
    }

    public class FamilySymbolFilter : ElementQuickFilter
    {
        readonly ElementId family;
        public FamilySymbolFilter(ElementId familyId) : base(false) { family = familyId; }
        internal override bool Test(Element e) => e is FamilySymbol s && s.familyId == family;
    }

    public class FamilyInstanceFilter : ElementQuickFilter
    {
        readonly ElementId symbol;
        public FamilyInstanceFilter(Document document, ElementId familySymbolId) : base(false) { symbol = familySymbolId; }
        internal override bool Test(Element e) => e is FamilyInstance && e.GetTypeId() == symbol;
    }

    public class ExclusionFilter : ElementQuickFilter
    {
        readonly ICollection<ElementId> ids;
        public ExclusionFilter(ICollection<ElementId> ids) : base(false) { this.ids = ids; }
        internal override bool Test(Element e) => !ids.Contains(e.Id);
    }

    public class BoundingBoxIntersectsFilter : ElementQuickFilter
    {
        readonly Outline outline; readonly double tolerance;
        public BoundingBoxIntersectsFilter(Outline outline) : this(outline, 0, false) { }
        public BoundingBoxIntersectsFilter(Outline outline, bool inverted) : this(outline, 0, inverted) { }
        public BoundingBoxIntersectsFilter(Outline outline, double tolerance) : this(outline, tolerance, false) { }
        public BoundingBoxIntersectsFilter(Outline outline, double tolerance, bool inverted) : base(inverted) { this.outline = outline; this.tolerance = tolerance; }
        internal override bool Test(Element e) => e.get_BoundingBox(null) is BoundingBoxXYZ b && outline.Intersects(new Outline(b.Min, b.Max), tolerance);
    }

    public class BoundingBoxIsInsideFilter : ElementQuickFilter
    {
        readonly Outline outline;
        public BoundingBoxIsInsideFilter(Outline outline) : base(false) { this.outline = outline; }
        public BoundingBoxIsInsideFilter(Outline outline, bool inverted) : base(inverted) { this.outline = outline; }
        internal override bool Test(Element e) => e.get_BoundingBox(null) is BoundingBoxXYZ b && outline.Contains(b.Min, 0) && outline.Contains(b.Max, 0);
    }

    public class ElementIntersectsSolidFilter : ElementSlowFilter
    {
        readonly Solid solid;
        public ElementIntersectsSolidFilter(Solid solid) : this(solid, false) { }
        public ElementIntersectsSolidFilter(Solid solid, bool inverted) : base(inverted) { this.solid = solid; }
        /// <summary>
        /// Only bounding boxes are compared here, so an element whose box overlaps the solid's box
        /// passes even when its geometry does not touch the solid, unlike Revit, which tests the
        /// real geometry.
        /// </summary>
        internal override bool Test(Element e)
        {
            var sb = solid.GetBoundingBox();
            return e.get_BoundingBox(null) is BoundingBoxXYZ b && new Outline(sb.Min, sb.Max).Intersects(new Outline(b.Min, b.Max), 0);
        }
    }

    public class ElementIntersectsElementFilter : ElementSlowFilter
    {
        readonly Element other;
        public ElementIntersectsElementFilter(Element element) : this(element, false) { }
        public ElementIntersectsElementFilter(Element element, bool inverted) : base(inverted) { other = element; }
        /// <summary>
        /// Only boxes are compared here too, so two elements whose boxes overlap count as
        /// intersecting even without touching geometry, as they would not in Revit.
        /// </summary>
        internal override bool Test(Element e) =>
            e != other && e.get_BoundingBox(null) is BoundingBoxXYZ b && other.get_BoundingBox(null) is BoundingBoxXYZ o && new Outline(o.Min, o.Max).Intersects(new Outline(b.Min, b.Max), 0);
    }

    public class LogicalOrFilter : ElementLogicalFilter
    {
        public LogicalOrFilter(ElementFilter a, ElementFilter b) : base(new[] { a, b }) { }
        public LogicalOrFilter(IList<ElementFilter> filters) : base(filters) { }
        internal override bool Test(Element e) => filters.Any(f => f.PassesFilter(e));
    }

    public class LogicalAndFilter : ElementLogicalFilter
    {
        public LogicalAndFilter(ElementFilter a, ElementFilter b) : base(new[] { a, b }) { }
        public LogicalAndFilter(IList<ElementFilter> filters) : base(filters) { }
        internal override bool Test(Element e) => filters.All(f => f.PassesFilter(e));
    }

    public class ElementParameterFilter : ElementSlowFilter
    {
        readonly List<FilterRule> rules;
        public ElementParameterFilter(FilterRule rule) : this(rule, false) { }
        public ElementParameterFilter(FilterRule rule, bool inverted) : base(inverted) { rules = new List<FilterRule> { rule }; }
        public ElementParameterFilter(IList<FilterRule> rules) : this(rules, false) { }
        public ElementParameterFilter(IList<FilterRule> rules, bool inverted) : base(inverted) { this.rules = rules.ToList(); }
        // An element without the rules' parameter passes neither the filter nor its inversion.
        internal override bool Test(Element e) => rules.All(r => r.ElementPasses(e)) || Inverted && rules.Any(r => r.ValueProvider != null && r.ValueProvider.Find(e) == null);
    }

    public abstract class FilterRule
    {
        public abstract bool ElementPasses(Element element);
        internal virtual ParameterValueProvider ValueProvider => null;
    }

    public class ParameterValueProvider
    {
        public ParameterValueProvider(ElementId parameter) { Parameter = parameter; }
        public ElementId Parameter { get; set; }
        internal Parameter Find(Element e) =>
            Parameter.IntegerValue < 0 ? e.get_Parameter((BuiltInParameter)Parameter.IntegerValue)
            : e.Document.GetElement(Parameter) is ParameterElement pe ? e.parameters.FirstOrDefault(p => p.Definition == pe.definition) : null;
    }

    public abstract class FilterStringRuleEvaluator
    {
        internal abstract bool Evaluate(string value, string rule, bool caseSensitive);
    }
    public class FilterStringEquals : FilterStringRuleEvaluator
    {
        internal override bool Evaluate(string v, string r, bool cs) => string.Equals(v, r, cs ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
    }
    public class FilterStringContains : FilterStringRuleEvaluator
    {
        internal override bool Evaluate(string v, string r, bool cs) => v.IndexOf(r, cs ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) >= 0;
    }
    public class FilterStringBeginsWith : FilterStringRuleEvaluator
    {
        internal override bool Evaluate(string v, string r, bool cs) => v.StartsWith(r, cs ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
    }
    public class FilterStringEndsWith : FilterStringRuleEvaluator
    {
        internal override bool Evaluate(string v, string r, bool cs) => v.EndsWith(r, cs ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
    }

    public abstract class FilterNumericRuleEvaluator { internal abstract bool Evaluate(int c); }
    public class FilterNumericEquals : FilterNumericRuleEvaluator { internal override bool Evaluate(int c) => c == 0; }
    public class FilterNumericGreater : FilterNumericRuleEvaluator { internal override bool Evaluate(int c) => c > 0; }
    public class FilterNumericLess : FilterNumericRuleEvaluator { internal override bool Evaluate(int c) => c < 0; }

    public class FilterStringRule : FilterRule
    {
        readonly ParameterValueProvider provider; readonly FilterStringRuleEvaluator evaluator; readonly string value; readonly bool caseSensitive;
        internal override ParameterValueProvider ValueProvider => provider;
        public FilterStringRule(ParameterValueProvider valueProvider, FilterStringRuleEvaluator evaluator, string ruleString, bool caseSensitive)
        {
            provider = valueProvider; this.evaluator = evaluator; value = ruleString; this.caseSensitive = caseSensitive;
        }
        public string RuleString => value;
        public override bool ElementPasses(Element e)
        {
            var p = provider.Find(e);
            if (p == null || p.StorageType != StorageType.String) return false;
            return evaluator.Evaluate(p.AsString() ?? "", value ?? "", caseSensitive);
        }
    }

    public class FilterIntegerRule : FilterRule
    {
        readonly ParameterValueProvider provider; readonly FilterNumericRuleEvaluator evaluator; readonly int value;
        internal override ParameterValueProvider ValueProvider => provider;
        public FilterIntegerRule(ParameterValueProvider valueProvider, FilterNumericRuleEvaluator evaluator, int ruleValue) { provider = valueProvider; this.evaluator = evaluator; value = ruleValue; }
        public override bool ElementPasses(Element e) => provider.Find(e) is Parameter p && p.StorageType == StorageType.Integer && evaluator.Evaluate(p.AsInteger().CompareTo(value));
    }

    public class FilterDoubleRule : FilterRule
    {
        readonly ParameterValueProvider provider; readonly FilterNumericRuleEvaluator evaluator; readonly double value, epsilon;
        internal override ParameterValueProvider ValueProvider => provider;
        public FilterDoubleRule(ParameterValueProvider valueProvider, FilterNumericRuleEvaluator evaluator, double ruleValue, double epsilon) { provider = valueProvider; this.evaluator = evaluator; value = ruleValue; this.epsilon = epsilon; }
        public override bool ElementPasses(Element e) => provider.Find(e) is Parameter p && p.StorageType == StorageType.Double && evaluator.Evaluate(Math.Abs(p.AsDouble() - value) <= epsilon ? 0 : p.AsDouble().CompareTo(value));
    }

    public class FilterElementIdRule : FilterRule
    {
        readonly ParameterValueProvider provider; readonly FilterNumericRuleEvaluator evaluator; readonly ElementId value;
        internal override ParameterValueProvider ValueProvider => provider;
        public FilterElementIdRule(ParameterValueProvider valueProvider, FilterNumericRuleEvaluator evaluator, ElementId ruleValue) { provider = valueProvider; this.evaluator = evaluator; value = ruleValue; }
        public override bool ElementPasses(Element e) => provider.Find(e) is Parameter p && p.StorageType == StorageType.ElementId && evaluator.Evaluate(p.AsElementId().CompareTo(value));
    }

    public class HasValueFilterRule : FilterRule
    {
        readonly ElementId parameter;
        public HasValueFilterRule(ElementId parameter) { this.parameter = parameter; }
        public override bool ElementPasses(Element e) => new ParameterValueProvider(parameter).Find(e) is Parameter p && p.HasValue;
    }

    public static class ParameterFilterRuleFactory
    {
        public static FilterRule CreateEqualsRule(ElementId parameter, string value, bool caseSensitive) => new FilterStringRule(new ParameterValueProvider(parameter), new FilterStringEquals(), value, caseSensitive);
        public static FilterRule CreateContainsRule(ElementId parameter, string value, bool caseSensitive) => new FilterStringRule(new ParameterValueProvider(parameter), new FilterStringContains(), value, caseSensitive);
        public static FilterRule CreateBeginsWithRule(ElementId parameter, string value, bool caseSensitive) => new FilterStringRule(new ParameterValueProvider(parameter), new FilterStringBeginsWith(), value, caseSensitive);
        public static FilterRule CreateEqualsRule(ElementId parameter, int value) => new FilterIntegerRule(new ParameterValueProvider(parameter), new FilterNumericEquals(), value);
        public static FilterRule CreateEqualsRule(ElementId parameter, double value, double epsilon) => new FilterDoubleRule(new ParameterValueProvider(parameter), new FilterNumericEquals(), value, epsilon);
        public static FilterRule CreateEqualsRule(ElementId parameter, ElementId value) => new FilterElementIdRule(new ParameterValueProvider(parameter), new FilterNumericEquals(), value);
        public static FilterRule CreateHasValueParameterRule(ElementId parameter) => new HasValueFilterRule(parameter);
    }
}
