// Stand-in for Revit's shared parameters: the shared-parameter file (tab-separated text: META, GROUP and PARAM rows)
// read into definition groups, and the document's BindingMap that binds a definition to categories, so that the
// elements of those categories (instances or types) carry the parameter.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Autodesk.Revit.DB
{
    public class DefinitionFile
    {
        internal readonly List<(int id, DefinitionGroup group)> groups = new List<(int, DefinitionGroup)>();
        internal DefinitionFile(string filename)
        {
            Filename = filename;
            Groups = new DefinitionGroups(this);
            var ids = new Dictionary<int, DefinitionGroup>();
            foreach (var line in File.ReadAllLines(filename))
            {
                var f = line.Split('\t');
                if (f[0] == "GROUP" && f.Length > 2)
                {
                    var g = new DefinitionGroup(this, f[2]);
                    ids[int.Parse(f[1])] = g;
                    groups.Add((int.Parse(f[1]), g));
                }
                else if (f[0] == "PARAM" && f.Length > 5 && ids.TryGetValue(int.Parse(f[5]), out var group))
                {
                    group.Definitions.items.Add(new ExternalDefinition
                    {
                        GUID = new Guid(f[1]), Name = f[2], ParameterType = TypeOf(f[3]), OwnerGroup = group,
                        Visible = f.Length <= 6 || f[6] != "0", Description = f.Length > 7 ? f[7] : "", UserModifiable = f.Length <= 8 || f[8] != "0"
                    });
                }
            }
        }
        public string Filename { get; }
        public DefinitionGroups Groups { get; }

        internal static ParameterType TypeOf(string dataType)
        {
            foreach (ParameterType t in Enum.GetValues(typeof(ParameterType)))
                if (DataTypeOf(t) == dataType) return t;
            return ParameterType.Text;
        }
        internal static string DataTypeOf(ParameterType t)
        {
            switch (t)
            {
                case ParameterType.PipeSize: return "PIPE_SIZE";
                case ParameterType.HVACDuctSize: return "HVAC_DUCT_SIZE";
                case ParameterType.HVACAirflow: return "HVAC_AIR_FLOW";
                default: return t.ToString().ToUpperInvariant();
            }
        }

        /// <summary>Writes the file back in the form it is read in.</summary>
        internal void Write()
        {
            var sb = new StringBuilder();
            sb.Append("# This is a Revit shared parameter file.\r\n# Do not edit manually.\r\n*META\tVERSION\tMINVERSION\r\nMETA\t2\t1\r\n*GROUP\tID\tNAME\r\n");
            foreach (var g in groups) sb.Append("GROUP\t" + g.id + "\t" + g.group.Name + "\r\n");
            sb.Append("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE\r\n");
            foreach (var g in groups)
                foreach (ExternalDefinition d in g.group.Definitions)
                    sb.Append($"PARAM\t{d.GUID:D}\t{d.Name}\t{DataTypeOf(d.ParameterType)}\t\t{g.id}\t{(d.Visible ? 1 : 0)}\t{d.Description}\t{(d.UserModifiable ? 1 : 0)}\r\n");
            File.WriteAllText(Filename, sb.ToString(), Encoding.Unicode);
        }
    }

    public class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        readonly DefinitionFile file;
        internal DefinitionGroups(DefinitionFile file) { this.file = file; }
        public int Size => file.groups.Count;
        public bool IsEmpty => Size == 0;
        public DefinitionGroup get_Item(string name) => file.groups.Select(g => g.group).FirstOrDefault(g => g.Name == name);
        public DefinitionGroup Create(string name)
        {
            if (get_Item(name) != null) throw new Exceptions.ArgumentException("A group named " + name + " exists already.");
            var g = new DefinitionGroup(file, name);
            file.groups.Add((file.groups.Count == 0 ? 1 : file.groups.Max(x => x.id) + 1, g));
            file.Write();
            return g;
        }
        public IEnumerator<DefinitionGroup> GetEnumerator() => file.groups.Select(g => g.group).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DefinitionGroup
    {
        internal DefinitionGroup(DefinitionFile file, string name) { Name = name; Definitions = new Definitions(file, this); }
        public string Name { get; }
        public Definitions Definitions { get; }
    }

    public class Definitions : IEnumerable<Definition>
    {
        internal readonly List<Definition> items = new List<Definition>();
        readonly DefinitionFile file; readonly DefinitionGroup group;
        internal Definitions(DefinitionFile file, DefinitionGroup group) { this.file = file; this.group = group; }
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public bool Contains(Definition d) => items.Contains(d);
        public Definition get_Item(string name) => items.FirstOrDefault(d => d.Name == name);
        public Definition Create(ExternalDefinitionCreationOptions options)
        {
            if (file.Groups.SelectMany(g => g.Definitions).Any(d => d.Name == options.Name && d.OwnerGroupIs(group)))
                throw new Exceptions.ArgumentException("A definition named " + options.Name + " exists already in the group.");
            var d = new ExternalDefinition
            {
                Name = options.Name, ParameterType = options.Type, GUID = options.GUID == Guid.Empty ? Guid.NewGuid() : options.GUID,
                Visible = options.Visible, Description = options.Description ?? "", UserModifiable = options.UserModifiable, OwnerGroup = group
            };
            items.Add(d);
            file.Write();
            return d;
        }
        public IEnumerator<Definition> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    internal static class DefinitionExtensions
    {
        internal static bool OwnerGroupIs(this Definition d, DefinitionGroup g) => (d as ExternalDefinition)?.OwnerGroup == g;
    }

    public class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ParameterType type) { Name = name; Type = type; }
        public string Name { get; set; }
        public ParameterType Type { get; set; }
        public Guid GUID { get; set; }
        public bool Visible { get; set; } = true;
        public bool UserModifiable { get; set; } = true;
        public string Description { get; set; } = "";
    }

    public abstract class Binding { }

    public abstract class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories) { Categories = categories ?? new CategorySet(); }
        public CategorySet Categories { get; set; }
    }

    public class InstanceBinding : ElementBinding
    {
        public InstanceBinding() : base(null) { }
        public InstanceBinding(CategorySet categories) : base(categories) { }
    }

    public class TypeBinding : ElementBinding
    {
        public TypeBinding() : base(null) { }
        public TypeBinding(CategorySet categories) : base(categories) { }
    }

    /// <summary>The element that stands for a parameter bound in the project (shared: with its GUID).</summary>
    public class ParameterElement : Element
    {
        internal ParameterElement() { }
        internal InternalDefinition definition;
        internal ElementBinding binding;
        public InternalDefinition GetDefinition() => definition;
    }

    public class SharedParameterElement : ParameterElement
    {
        internal SharedParameterElement() { }
        public Guid GuidValue { get; internal set; }
        public static SharedParameterElement Lookup(Document document, Guid guid) =>
            document.elements.Values.OfType<SharedParameterElement>().FirstOrDefault(p => p.GuidValue == guid);
    }

    public abstract class DefinitionBindingMap : IEnumerable<Binding>
    {
        public abstract bool Contains(Definition key);
        public abstract Binding this[Definition key] { get; }
        public abstract int Size { get; }
        public bool IsEmpty => Size == 0;
        public abstract DefinitionBindingMapIterator ForwardIterator();
        public DefinitionBindingMapIterator ReverseIterator() => ForwardIterator();
        public abstract IEnumerator<Binding> GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DefinitionBindingMapIterator : System.Collections.IEnumerator
    {
        readonly List<ParameterElement> items; int i = -1;
        internal DefinitionBindingMapIterator(List<ParameterElement> items) { this.items = items; }
        public Definition Key => items[i].definition;
        public object Current => items[i].binding;
        public bool MoveNext() => ++i < items.Count;
        public void Reset() => i = -1;
    }

    public class BindingMap : DefinitionBindingMap
    {
        readonly Document doc;
        internal BindingMap(Document doc) { this.doc = doc; }

        IEnumerable<ParameterElement> Bound => doc.elements.Values.OfType<ParameterElement>().Where(p => p.binding != null);
        ParameterElement Find(Definition key) => Bound.FirstOrDefault(p => key is ExternalDefinition x ? (p as SharedParameterElement)?.GuidValue == x.GUID : p.definition == key || p.definition.Name == key.Name);

        public override bool Contains(Definition key) => Find(key) != null;
        public override Binding this[Definition key] => Find(key)?.binding;
        public override int Size => Bound.Count();
        public override DefinitionBindingMapIterator ForwardIterator() => new DefinitionBindingMapIterator(Bound.ToList());
        public override IEnumerator<Binding> GetEnumerator() => Bound.Select(p => (Binding)p.binding).GetEnumerator();

        public bool Insert(Definition key, Binding item) => Insert(key, item, BuiltInParameterGroup.PG_DATA);
        public bool Insert(Definition key, Binding item, BuiltInParameterGroup parameterGroup)
        {
            doc.CheckModifiable();
            if (Contains(key) || !(item is ElementBinding binding)) return false;
            ParameterElement pe = key is ExternalDefinition x ? new SharedParameterElement { GuidValue = x.GUID } : new ParameterElement();
            pe.name = key.Name;
            pe.definition = new InternalDefinition { Name = key.Name, ParameterType = key.ParameterType, ParameterGroup = parameterGroup };
            pe.binding = binding;
            doc.AddElement(pe);
            pe.definition.Id = pe.Id;
            foreach (var e in doc.elements.Values.ToList()) Apply(e, pe);
            return true;
        }
        public bool ReInsert(Definition key, Binding item) => ReInsert(key, item, Find(key)?.definition.ParameterGroup ?? BuiltInParameterGroup.PG_DATA);
        public bool ReInsert(Definition key, Binding item, BuiltInParameterGroup parameterGroup)
        {
            var pe = Find(key);
            if (pe == null) return Insert(key, item, parameterGroup);
            doc.CheckModifiable();
            pe.binding = (ElementBinding)item;
            pe.definition.ParameterGroup = parameterGroup;
            foreach (var e in doc.elements.Values.ToList()) Apply(e, pe);
            return true;
        }
        public bool Remove(Definition key)
        {
            var pe = Find(key);
            if (pe == null) return false;
            doc.CheckModifiable();
            foreach (var e in doc.elements.Values) e.parameters.RemoveAll(p => p.Definition == pe.definition);
            doc.Delete(pe.Id);
            return true;
        }
        public void Clear() { foreach (var pe in Bound.ToList()) Remove(pe.definition); }

        internal string NameOf(ElementId id) => (doc.GetElement(id) as ParameterElement)?.definition.Name;

        /// <summary>Gives the element the parameters bound to its category.</summary>
        internal void Apply(Element e) { foreach (var pe in Bound.ToList()) Apply(e, pe); }
        void Apply(Element e, ParameterElement pe)
        {
            if (e.Category == null || !pe.binding.Categories.Contains(e.Category)) return;
            if (pe.binding is InstanceBinding == e is ElementType) return;
            e.AddParameter(pe.definition, pe is SharedParameterElement, (pe as SharedParameterElement)?.GuidValue ?? Guid.Empty);
        }
    }
}
