// Stand-in for AutoCAD Architecture's display themes (Autodesk.Aec.DatabaseServices): a display theme object in the
// drawing shows the components of its style, each a colour and the property rules that pick the objects shown so.
// The components live with the style in memory; the drawing file does not keep them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Aec.DatabaseServices
{
    public enum DisplayThemeRuleComparisonOperator
    {
        Equals = 0,
        NotEquals = 1,
        GreaterThan = 2,
        LessThan = 3
    }

    public enum DisplayThemeNextNodeOperator
    {
        None = 0,
        And = 1,
        Or = 2
    }

    /// <summary>The legend object of a display theme.</summary>
    public class DisplayTheme : Geo { }

    public class DisplayThemeStyle : DictionaryRecord
    {
        [NonSerialized] internal DisplayThemeComponentCollection components;

        public DisplayThemeComponentCollection DisplayThemeComponents => components ?? (components = new DisplayThemeComponentCollection());
    }

    public class DictionaryDisplayThemeStyle : Dictionary
    {
        public DictionaryDisplayThemeStyle(Database database) : base(database, "AEC_DISPLAY_THEME_STYLES", typeof(DisplayThemeStyle)) { }
    }

    /// <summary>The components of a style in order; enumerating goes over a copy, so the list may change meanwhile.</summary>
    public class DisplayThemeComponentCollection : IEnumerable
    {
        readonly List<DisplayThemeComponentBase> items = new List<DisplayThemeComponentBase>();

        public int Count => items.Count;
        public DisplayThemeComponentBase this[int index] => items[index];
        public void Add(DisplayThemeComponentBase component) => items.Add(component);
        public void Insert(int index, DisplayThemeComponentBase component) => items.Insert(index, component);
        public int IndexOf(DisplayThemeComponentBase component) => items.IndexOf(component);
        public void RemoveAt(int index) => items.RemoveAt(index);
        public void Clear() => items.Clear();
        public IEnumerator GetEnumerator() => items.ToList().GetEnumerator();
    }

    /// <summary>An object of the AEC implementation that is not stored by itself (theme components and rules).</summary>
    public abstract class ImpObject
    {
        public virtual void SubSetDatabaseDefaults(Database database) { }
        public virtual void SetToStandard(Database database) { }
    }

    public class DisplayThemeComponentBase : ImpObject
    {
        readonly DisplayProperties properties = new DisplayProperties();

        public DisplayThemeComponentBase() { properties.AddDisplayComponent("Theme"); }

        public string Name { get; set; } = "";
        /// <summary>The look (colour) of the objects the rules pick.</summary>
        public DisplayComponent DisplayProperties => properties.GetDisplayComponents(out _)[0];
        public DisplayThemeScheduleDataRule Rules { get; set; }
    }

    /// <summary>A rule comparing a property (set name and property) with a value; a rule may hold further rules.</summary>
    public class DisplayThemeScheduleDataRule : ImpObject
    {
        public DisplayThemeRuleComparisonOperator ComparisonOperator { get; set; }
        public DisplayThemeNextNodeOperator NextNodeOperator { get; set; }
        public string PropertyOwnerName { get; set; } = "";
        public string PropertyName { get; set; } = "";
        public string Value { get; set; } = "";
        public List<DisplayThemeScheduleDataRule> DisplayThemeRules { get; } = new List<DisplayThemeScheduleDataRule>();
    }
}
