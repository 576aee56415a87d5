// The Revit stand-in's own plain text form of a document, one element a line:
//   <id>\t<class>\t<field>=<value>\t...\t@<parameter>=<value>\t...\t%<schema guid>=<field>=<value>|...
// Fields: Name, Category (OST_...), Type, Level, Host, Family (of a symbol), Point/Rotation or Curve (x,y,z;x,y,z),
// Box (min;max), Connectors (x,y,z/dx,dy,dz/description;...), Elevation, Path (of a link), Thickness, Width, PartType, Dims,
// and for a bound parameter: Guid, ParamType, Group, Binding (Instance or Type), Categories. A parameter is named by
// its built-in name (@ALL_MODEL_MARK), by the name it is bound under, or given with its type (@Maker:Text=...).
// Doubles are in internal units (feet). Other lines: "units\tImperial", "schema\t<guid>\tName=..\tFields=name:container:type[:keytype]|...".
// Text values escape \ tab newline | = ; , : as \\ \t \n \p \e \s \c \o.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    internal static class DocumentFile
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly Dictionary<string, Type> classes = typeof(Element).Assembly.GetTypes()
            .Where(t => typeof(Element).IsAssignableFrom(t) && !t.IsAbstract).ToDictionary(t => t.Name);

        public static Document Read(Application app, string path)
        {
            if (!File.Exists(path)) throw new Exceptions.FileNotFoundException("The file " + path + " does not exist.");
            var doc = new Document(app) { PathName = Path.GetFullPath(path), Title = Path.GetFileNameWithoutExtension(path) };
            Load(doc, File.ReadAllLines(path, Encoding.UTF8));
            doc.IsModified = false;
            return doc;
        }

        public static void Write(Document doc, string path) => File.WriteAllLines(path, Lines(doc), Encoding.UTF8);

        public static List<string> Lines(Document doc)
        {
            var lines = new List<string>();
            if (doc.units.GetFormatOptions(UnitType.UT_Length).DisplayUnits == DisplayUnitType.DUT_DECIMAL_FEET) lines.Add("units\tImperial");
            foreach (var s in doc.elements.Values.SelectMany(e => e.entities.Values).Select(e => e.Schema).Distinct())
                lines.Add("schema\t" + s.GUID.ToString("D") + "\tName=" + Esc(s.SchemaName) + "\tFields=" +
                    string.Join("|", s.fields.Select(f => f.FieldName + ":" + f.ContainerType + ":" + f.ValueType.FullName + (f.KeyType != null ? ":" + f.KeyType.FullName : ""))));
            lines.AddRange(doc.elements.Values.Select(ElementLine));
            return lines;
        }

        /// <summary>Puts the document back as the lines describe it (a rolled-back transaction).</summary>
        public static void Restore(Document doc, List<string> lines)
        {
            foreach (var e in doc.elements.Values) e.Document = null;
            doc.elements.Clear();
            Load(doc, lines);
        }

        static void Load(Document doc, IEnumerable<string> all)
        {
            var pending = new List<(Element e, string[] f)>();
            foreach (var line in all)
            {
                if (line.Length == 0 || line[0] == '#') continue;
                var f = line.Split('\t');
                if (f[0] == "units") { doc.units = new Units(f[1] == "Imperial" ? UnitSystem.Imperial : UnitSystem.Metric); continue; }
                if (f[0] == "schema") { ReadSchema(f); continue; }
                pending.Add((ReadElement(doc, line, false, false), f));
            }
            // Bound parameters first, then every element's parameter values and entities.
            foreach (var p in pending.Where(x => x.e is ParameterElement)) doc.ParameterBindings.Apply(p.e);
            foreach (var p in pending) { doc.ParameterBindings.Apply(p.e); ReadValues(p.e, p.f); p.e.Compute(); }
            doc.EnsureProjectInfo();
        }

        static void ReadSchema(string[] f)
        {
            var guid = new Guid(f[1]);
            if (Schema.Lookup(guid) != null) return;
            var kv = Fields(f, 2);
            var b = new SchemaBuilder(guid).SetSchemaName(Unesc(kv["Name"]));
            foreach (var field in kv["Fields"].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var p = field.Split(':');
                var container = (ContainerType)Enum.Parse(typeof(ContainerType), p[1]);
                Type value = TypeOf(p[2]);
                if (container == ContainerType.Simple) b.AddSimpleField(p[0], value);
                else if (container == ContainerType.Array) b.AddArrayField(p[0], value);
                else b.AddMapField(p[0], TypeOf(p[3]), value);
            }
            b.Finish();
        }
        static Type TypeOf(string name) => Type.GetType(name) ?? typeof(Element).Assembly.GetType(name);

        static Dictionary<string, string> Fields(string[] f, int from)
        {
            var d = new Dictionary<string, string>();
            for (int i = from; i < f.Length; i++)
            {
                int eq = f[i].IndexOf('=');
                if (eq > 0 && f[i][0] != '@' && f[i][0] != '%') d[f[i].Substring(0, eq)] = f[i].Substring(eq + 1);
            }
            return d;
        }

        public static Element ReadElement(Document doc, string line, bool newId) => ReadElement(doc, line, newId, true);

        static Element ReadElement(Document doc, string line, bool newId, bool values)
        {
            var f = line.Split('\t');
            if (!classes.TryGetValue(f[1], out var type)) throw new InvalidDataException("Unknown element class " + f[1]);
            var e = (Element)Activator.CreateInstance(type, true);
            var kv = Fields(f, 2);
            string v;
            if (kv.TryGetValue("Name", out v)) e.name = Unesc(v);
            if (kv.TryGetValue("Category", out v)) e.Category = doc.Settings.Categories.get_Item((BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), v));
            if (kv.TryGetValue("Type", out v)) e.typeId = Id(v);
            if (kv.TryGetValue("Level", out v)) e.LevelId = Id(v);
            if (kv.TryGetValue("Host", out v)) e.hostId = Id(v);
            if (kv.TryGetValue("View", out v)) e.OwnerViewId = Id(v);
            if (kv.TryGetValue("Point", out v)) e.Location = new LocationPoint(XYZ.Parse(v)) { Rotation = kv.TryGetValue("Rotation", out var r) ? D(r) : 0 };
            if (kv.TryGetValue("Curve", out v)) { var p = v.Split(';'); e.Location = new LocationCurve(Line.CreateBound(XYZ.Parse(p[0]), XYZ.Parse(p[1]))); }
            if (kv.TryGetValue("Box", out v)) { var p = v.Split(';'); e.boxMin = XYZ.Parse(p[0]); e.boxMax = XYZ.Parse(p[1]); }
            var connectors = kv.TryGetValue("Connectors", out v) ? v.Split(';').Select(c => { var p = c.Split(new[] { '/' }, 3); return (XYZ.Parse(p[0]), p.Length > 1 ? XYZ.Parse(p[1]) : XYZ.BasisZ, p.Length > 2 ? Unesc(p[2]) : ""); }).ToList() : null;
            switch (e)
            {
                case FamilySymbol s: if (kv.TryGetValue("Family", out v)) s.familyId = Id(v); break;
                case FamilyInstance fi:
                    if (connectors != null) fi.connectorPoints.AddRange(connectors);
                    if (kv.TryGetValue("PartType", out v)) fi.partType = (PartType)Enum.Parse(typeof(PartType), v);
                    if (kv.TryGetValue("Super", out v)) fi.superId = Id(v);
                    break;
                case FabricationPart fp:
                    if (connectors != null) fp.connectorPoints.AddRange(connectors);
                    if (kv.TryGetValue("Dims", out v)) foreach (var d in v.Split(';')) { var p = d.Split(':'); fp.dimensions[Unesc(p[0])] = D(p[1]); }
                    if (kv.TryGetValue("ItemCustomId", out v)) fp.ItemCustomId = int.Parse(v, Inv);
                    if (kv.TryGetValue("ServiceId", out v)) fp.ServiceId = int.Parse(v, Inv);
                    if (kv.TryGetValue("ServiceName", out v)) fp.ServiceName = Unesc(v);
                    if (kv.TryGetValue("ProductCode", out v)) fp.ProductCode = Unesc(v);
                    if (kv.TryGetValue("ProductName", out v)) fp.ProductName = Unesc(v);
                    if (kv.TryGetValue("Alias", out v)) fp.Alias = Unesc(v);
                    if (kv.TryGetValue("Size", out v)) fp.Size = Unesc(v);
                    break;
                case Level l: if (kv.TryGetValue("Elevation", out v)) l.elevation = D(v); break;
                case RevitLinkInstance li: if (kv.TryGetValue("Path", out v)) li.path = Unesc(v); break;
                case InsulationLiningBase ins: if (kv.TryGetValue("Thickness", out v)) ins.Thickness = D(v); break;
                case WallType wt: if (kv.TryGetValue("Width", out v)) wt.Width = D(v); break;
                case Plumbing.PipeType pt: if (kv.TryGetValue("Thickness", out v)) pt.WallThickness = D(v); break;
                case View view: if (kv.TryGetValue("ViewType", out v)) view.ViewType = (ViewType)Enum.Parse(typeof(ViewType), v); break;
                case AssemblyInstance a: if (kv.TryGetValue("Members", out v)) a.members.AddRange(v.Split(',').Select(Id)); break;
                case ParameterElement pe:
                    pe.definition = new InternalDefinition
                    {
                        Name = e.name, ParameterType = (ParameterType)Enum.Parse(typeof(ParameterType), kv["ParamType"]),
                        ParameterGroup = kv.TryGetValue("Group", out v) ? (BuiltInParameterGroup)Enum.Parse(typeof(BuiltInParameterGroup), v) : BuiltInParameterGroup.PG_DATA
                    };
                    if (pe is SharedParameterElement sp) sp.GuidValue = new Guid(kv["Guid"]);
                    if (kv.TryGetValue("Binding", out v))
                    {
                        var cats = new CategorySet();
                        foreach (var c in kv["Categories"].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                            cats.Insert(doc.Settings.Categories.get_Item((BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), c)));
                        pe.binding = v == "Type" ? (ElementBinding)new TypeBinding(cats) : new InstanceBinding(cats);
                    }
                    break;
            }
            doc.AddElement(e, newId ? 0 : int.Parse(f[0], Inv));
            if (e is ParameterElement pel) pel.definition.Id = e.Id;
            if (values) { ReadValues(e, f); e.Compute(); }
            return e;
        }

        static void ReadValues(Element e, string[] f)
        {
            foreach (var item in f.Skip(2))
            {
                int eq = item.IndexOf('=');
                if (eq < 0) continue;
                if (item[0] == '@')
                {
                    string name = item.Substring(1, eq - 1), text = item.Substring(eq + 1);
                    Parameter p;
                    int colon = name.LastIndexOf(':');
                    if (colon > 0)
                    {
                        var def = new InternalDefinition { Name = Unesc(name.Substring(0, colon)), ParameterType = (ParameterType)Enum.Parse(typeof(ParameterType), name.Substring(colon + 1)) };
                        p = e.AddParameter(def, false, Guid.Empty);
                    }
                    else if (Enum.TryParse(name, out BuiltInParameter bip)) p = e.get_Parameter(bip) ?? e.AddBuiltIn(bip, null);
                    else p = e.LookupParameter(Unesc(name));
                    if (p == null) continue;
                    p.value = Value(p.StorageType, text);
                    p.HasValue = true;
                }
                else if (item[0] == '%')
                {
                    var schema = Schema.Lookup(new Guid(item.Substring(1, eq - 1)));
                    if (schema == null) continue;
                    var entity = new Entity(schema);
                    foreach (var fv in item.Substring(eq + 1).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        int q = fv.IndexOf('=');
                        var field = schema.GetField(fv.Substring(0, q));
                        entity.values[field.FieldName] = ReadField(field, fv.Substring(q + 1));
                    }
                    e.entities[schema.GUID] = entity;
                }
            }
        }

        public static string ElementLine(Element e)
        {
            var sb = new StringBuilder();
            sb.Append(e.Id.IntegerValue.ToString(Inv)).Append('\t').Append(e.GetType().Name);
            void Add(string key, string value) { if (!string.IsNullOrEmpty(value)) sb.Append('\t').Append(key).Append('=').Append(value); }
            Add("Name", Esc(e.name));
            if (e.Category != null) Add("Category", e.Category.BuiltIn.ToString());
            if (e.typeId != ElementId.InvalidElementId) Add("Type", e.typeId.ToString());
            if (e.LevelId != ElementId.InvalidElementId) Add("Level", e.LevelId.ToString());
            if (e.hostId != ElementId.InvalidElementId) Add("Host", e.hostId.ToString());
            if (e.OwnerViewId != ElementId.InvalidElementId) Add("View", e.OwnerViewId.ToString());
            if (e.Location is LocationPoint lp) { Add("Point", lp.Point.Text); if (lp.Rotation != 0) Add("Rotation", S(lp.Rotation)); }
            if (e.Location is LocationCurve lc) Add("Curve", lc.Curve.GetEndPoint(0).Text + ";" + lc.Curve.GetEndPoint(1).Text);
            if (e.boxMin != null) Add("Box", e.boxMin.Text + ";" + e.boxMax.Text);
            string Conn(List<(XYZ, XYZ, string)> c) => string.Join(";", c.Select(x => x.Item1.Text + "/" + x.Item2.Text + (x.Item3 == "" ? "" : "/" + Esc(x.Item3))));
            switch (e)
            {
                case FamilySymbol s: if (s.familyId != ElementId.InvalidElementId) Add("Family", s.familyId.ToString()); break;
                case FamilyInstance fi:
                    Add("Connectors", Conn(fi.connectorPoints));
                    if (fi.partType != PartType.Undefined) Add("PartType", fi.partType.ToString());
                    if (fi.superId != ElementId.InvalidElementId) Add("Super", fi.superId.ToString());
                    break;
                case FabricationPart fp:
                    Add("Connectors", Conn(fp.connectorPoints));
                    Add("Dims", string.Join(";", fp.dimensions.Select(d => Esc(d.Key) + ":" + S(d.Value))));
                    Add("ItemCustomId", fp.ItemCustomId.ToString(Inv)); Add("ServiceId", fp.ServiceId.ToString(Inv));
                    Add("ServiceName", Esc(fp.ServiceName)); Add("ProductCode", Esc(fp.ProductCode)); Add("ProductName", Esc(fp.ProductName));
                    Add("Alias", Esc(fp.Alias)); Add("Size", Esc(fp.Size));
                    break;
                case Level l: Add("Elevation", S(l.elevation)); break;
                case RevitLinkInstance li: Add("Path", Esc(li.path)); break;
                case InsulationLiningBase ins: Add("Thickness", S(ins.Thickness)); break;
                case WallType wt: Add("Width", S(wt.Width)); break;
                case Plumbing.PipeType pt: if (pt.WallThickness != 0) Add("Thickness", S(pt.WallThickness)); break;
                case View view: Add("ViewType", view.ViewType.ToString()); break;
                case AssemblyInstance a: Add("Members", string.Join(",", a.members)); break;
                case ParameterElement pe:
                    Add("ParamType", pe.definition.ParameterType.ToString());
                    Add("Group", pe.definition.ParameterGroup.ToString());
                    if (pe is SharedParameterElement sp) Add("Guid", sp.GuidValue.ToString("D"));
                    if (pe.binding != null)
                    {
                        Add("Binding", pe.binding is TypeBinding ? "Type" : "Instance");
                        sb.Append("\tCategories=").Append(string.Join(",", pe.binding.Categories.Select(c => c.BuiltIn.ToString())));
                    }
                    break;
            }
            foreach (var p in e.parameters.Where(x => x.HasValue))
            {
                var def = p.Definition as InternalDefinition;
                bool bound = def != null && def.BuiltInParameter == BuiltInParameter.INVALID && def.Id != null && def.Id != ElementId.InvalidElementId;
                string name = def != null && def.BuiltInParameter != BuiltInParameter.INVALID ? def.BuiltInParameter.ToString()
                    : bound ? Esc(def.Name) : Esc(p.Definition.Name) + ":" + p.Definition.ParameterType;
                sb.Append("\t@").Append(name).Append('=').Append(Text(p.StorageType, p.value));
            }
            foreach (var en in e.entities.Values)
                sb.Append("\t%").Append(en.Schema.GUID.ToString("D")).Append('=').Append(string.Join("|", en.values.Select(v => v.Key + "=" + WriteField(en.Schema.GetField(v.Key), v.Value))));
            return sb.ToString();
        }

        static string Text(StorageType type, object value)
        {
            switch (type)
            {
                case StorageType.Double: return S((double)value);
                case StorageType.Integer: return ((int)value).ToString(Inv);
                case StorageType.ElementId: return ((ElementId)value).ToString();
                default: return Esc(value as string ?? "");
            }
        }
        static object Value(StorageType type, string text)
        {
            switch (type)
            {
                case StorageType.Double: return D(text);
                case StorageType.Integer: return int.Parse(text, Inv);
                case StorageType.ElementId: return Id(text);
                default: return Unesc(text);
            }
        }

        static string WriteField(Field f, object v)
        {
            switch (f.ContainerType)
            {
                case ContainerType.Array: return string.Join(",", ((System.Collections.IEnumerable)v).Cast<object>().Select(Scalar));
                case ContainerType.Map:
                    var pairs = new List<string>();
                    foreach (System.Collections.DictionaryEntry d in (System.Collections.IDictionary)v) pairs.Add(Scalar(d.Key) + ":" + Scalar(d.Value));
                    return string.Join(",", pairs);
                default: return Scalar(v);
            }
        }
        static object ReadField(Field f, string text)
        {
            var parts = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            switch (f.ContainerType)
            {
                case ContainerType.Array:
                    var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(f.ValueType));
                    foreach (var p in parts) list.Add(Scalar(f.ValueType, p));
                    return list;
                case ContainerType.Map:
                    var map = (System.Collections.IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(f.KeyType, f.ValueType));
                    foreach (var p in parts) { var kv = p.Split(':'); map[Scalar(f.KeyType, kv[0])] = Scalar(f.ValueType, kv[1]); }
                    return map;
                default: return Scalar(f.ValueType, text);
            }
        }
        static string Scalar(object v)
        {
            switch (v)
            {
                case double d: return S(d);
                case float fl: return fl.ToString("R", Inv);
                case ElementId id: return id.ToString();
                case XYZ p: return Esc(p.Text);
                case Guid g: return g.ToString("D");
                case bool b: return b ? "1" : "0";
                case IFormattable fm: return fm.ToString(null, Inv);
                default: return Esc(v as string ?? "");
            }
        }
        static object Scalar(Type t, string s)
        {
            if (t == typeof(string)) return Unesc(s);
            if (t == typeof(ElementId)) return Id(s);
            if (t == typeof(XYZ)) return XYZ.Parse(Unesc(s));
            if (t == typeof(Guid)) return new Guid(s);
            if (t == typeof(bool)) return s == "1";
            return Convert.ChangeType(s, t, Inv);
        }

        static ElementId Id(string s) => new ElementId(int.Parse(s, Inv));
        static double D(string s) => double.Parse(s, Inv);
        static string S(double d) => d.ToString("R", Inv);

        internal static string Esc(string s) => s == null ? "" : s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r")
            .Replace("|", "\\p").Replace("=", "\\e").Replace(";", "\\s").Replace(",", "\\c").Replace(":", "\\o");
        internal static string Unesc(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c == 'p' ? '|' : c == 'e' ? '=' : c == 's' ? ';' : c == 'c' ? ',' : c == 'o' ? ':' : c);
            }
            return sb.ToString();
        }
    }
}
