// The stand-in's own plain text form of a drawing (what ReadDwgFile/SaveAs read and write), one line per object:
//   AutoCAD stand-in drawing 1
//   DATABASE<TAB>field=value...
//   <handle hex><TAB><type><TAB>field=value...
// Values: numbers invariant, ids as hex handles, points "x,y,z", lists comma-separated; \\ \t \n \r \c escape
// backslash, tab, newlines and commas. Also copies and restores objects for transactions and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace Autodesk.AutoCAD.DatabaseServices
{
    internal static class DrawingFile
    {
        const string Header = "AutoCAD stand-in drawing 1";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Stored fields of a type and its bases, without [NonSerialized] ones.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var f)) return f;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => !x.IsNotSerialized && !x.IsInitOnly && !x.Name.Contains("<")));
                return fieldCache[type] = list.ToArray();
            }
        }

        public static void Write(Database db, string path)
        {
            var sb = new StringBuilder();
            sb.Append(Header).Append('\n');
            sb.Append(Line("DATABASE", null, db, db)).Append('\n');
            foreach (var obj in db.Objects.Where(o => !o.erased).OrderBy(o => o.handle))
                sb.Append(Line(obj.handle.ToString("X", Inv), obj.GetType().FullName, obj, db)).Append('\n');
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
        }

        static string Line(string first, string type, object obj, Database db)
        {
            var parts = new List<string> { first };
            if (type != null) parts.Add(type);
            foreach (var f in Fields(obj.GetType()))
            {
                var v = f.GetValue(obj);
                // Nulls, zeros and empty lists are left out: an object is read back from an uninitialised one.
                if (v == null || v is ICollection c && c.Count == 0 || v.GetType().IsValueType && v.Equals(Activator.CreateInstance(v.GetType()))) continue;
                parts.Add(f.Name + "=" + Encode(v, db));
            }
            return string.Join("\t", parts);
        }

        public static void Read(Database db, string path)
        {
            var lines = File.ReadAllLines(path, Encoding.UTF8);
            // A real DWG file fails this check and throws BadDwgFile, unlike AutoCAD's
            // ReadDwgFile, which reads DWG files.
            if (lines.Length < 2 || lines[0] != Header || !lines[1].StartsWith("DATABASE\t", StringComparison.Ordinal) && lines[1] != "DATABASE")
                throw new Runtime.Exception(Runtime.ErrorStatus.BadDwgFile, "not a stand-in drawing: " + path);
            SetFields(db, lines[1].Split('\t').Skip(1), db);
            var asm = typeof(Database).Assembly;
            foreach (var line in lines.Skip(2).Where(l => l.Length > 0))
            {
                var cols = line.Split('\t');
                var type = asm.GetType(cols[1]) ?? throw new Runtime.Exception(Runtime.ErrorStatus.BadDwgFile, "unknown object type " + cols[1]);
                var obj = (DBObject)FormatterServices.GetUninitializedObject(type);
                foreach (var f in Fields(type)) if (IsList(f.FieldType)) f.SetValue(obj, Activator.CreateInstance(f.FieldType));
                db.Insert(obj, long.Parse(cols[0], NumberStyles.HexNumber, Inv));
                SetFields(obj, cols.Skip(2), db);
            }
        }

        static void SetFields(object obj, IEnumerable<string> pairs, Database db)
        {
            var fields = Fields(obj.GetType());
            foreach (var pair in pairs)
            {
                int eq = pair.IndexOf('=');
                var f = fields.FirstOrDefault(x => x.Name == pair.Substring(0, eq));
                if (f != null) f.SetValue(obj, Decode(pair.Substring(eq + 1), f.FieldType, db));
            }
        }

        static Type ItemType(Type listType) => listType.IsGenericType ? listType.GetGenericArguments()[0] : typeof(object);
        static bool IsStruct(Type t) => t.IsValueType && !t.IsPrimitive && !t.IsEnum && t != typeof(ObjectId) && t != typeof(Handle) && t != typeof(TypedValue);

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static string Esc(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r").Replace(",", "\\c");

        static string Unesc(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c == 'c' ? ',' : c);
            }
            return sb.ToString();
        }

        static string Encode(object v, Database db)
        {
            switch (v)
            {
                case string s: return Esc(s);
                case ObjectId id: return id.IsNull || id.Database != db ? "0" : id.Value.ToString("X", Inv);
                case Handle h: return h.ToString();
                case bool b: return b ? "1" : "0";
                case double d: return d.ToString("R", Inv);
                case Enum e: return e.ToString();
                case IFormattable n when v.GetType().IsPrimitive: return n.ToString(null, Inv);
                case List<TypedValue> tvs: return string.Join(",", tvs.Select(tv => tv.TypeCode.ToString(Inv) + "," + Kind(tv.Value) + "," + Encode(tv.Value ?? "", db)));
                // a list of points or other structs: items separated by ';', their fields by ','
                case IList list when IsStruct(ItemType(list.GetType())): return string.Join(";", list.Cast<object>().Select(x => Encode(x, db)));
                case IList list: return string.Join(",", list.Cast<object>().Where(x => !(x is ObjectId i) || !i.IsErased).Select(x => Encode(x, db)));
            }
            if (v.GetType().IsValueType)
                return string.Join(",", Fields(v.GetType()).Select(f => Encode(f.GetValue(v), db)));
            throw new NotSupportedException("cannot store " + v.GetType());
        }

        static string Kind(object v) => v is int ? "i" : v is short ? "h" : v is double ? "d" : v is long ? "l" : v is Handle ? "H" : "s";

        static object Decode(string s, Type t, Database db)
        {
            if (t == typeof(string)) return Unesc(s);
            if (t == typeof(ObjectId)) return s == "0" ? ObjectId.Null : new ObjectId(db, long.Parse(s, NumberStyles.HexNumber, Inv));
            if (t == typeof(Handle)) return new Handle(long.Parse(s, NumberStyles.HexNumber, Inv));
            if (t == typeof(bool)) return s == "1";
            if (t.IsEnum) return Enum.Parse(t, s);
            if (t.IsPrimitive) return Convert.ChangeType(s, t, Inv);
            var parts = s.Length == 0 ? new string[0] : s.Split(',');
            if (t == typeof(List<TypedValue>))
            {
                var tvs = new List<TypedValue>();
                for (int i = 0; i + 2 < parts.Length; i += 3)
                {
                    var kind = parts[i + 1];
                    var vt = kind == "i" ? typeof(int) : kind == "h" ? typeof(short) : kind == "d" ? typeof(double) : kind == "l" ? typeof(long) : kind == "H" ? typeof(Handle) : typeof(string);
                    tvs.Add(new TypedValue(int.Parse(parts[i], Inv), Decode(parts[i + 2], vt, db)));
                }
                return tvs;
            }
            if (IsList(t) && IsStruct(ItemType(t)))
            {
                var items = (IList)Activator.CreateInstance(t);
                if (s.Length > 0) foreach (var p in s.Split(';')) items.Add(Decode(p, ItemType(t), db));
                return items;
            }
            if (IsList(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var p in parts) list.Add(Decode(p, t.GetGenericArguments()[0], db));
                return list;
            }
            var boxed = Activator.CreateInstance(t);
            var fs = Fields(t);
            for (int i = 0; i < fs.Length && i < parts.Length; i++) fs[i].SetValue(boxed, Decode(parts[i], fs[i].FieldType, db));
            return boxed;
        }

        /// <summary>Gives each list field of obj its own copy (after MemberwiseClone).</summary>
        internal static void CopyLists(object obj)
        {
            foreach (var f in Fields(obj.GetType()))
                if (IsList(f.FieldType) && f.GetValue(obj) is IEnumerable list) f.SetValue(obj, Activator.CreateInstance(f.FieldType, list));
        }

        /// <summary>A copy of the stored state, for a transaction to restore.</summary>
        internal static DBObject Copy(DBObject obj)
        {
            var copy = (DBObject)FormatterServices.GetUninitializedObject(obj.GetType());
            foreach (var f in Fields(obj.GetType())) f.SetValue(copy, f.GetValue(obj));
            copy.erased = obj.erased;
            CopyLists(copy);
            return copy;
        }

        internal static void Restore(DBObject obj, DBObject saved)
        {
            foreach (var f in Fields(obj.GetType())) f.SetValue(obj, f.GetValue(saved));
            obj.erased = saved.erased;
        }
    }
}
