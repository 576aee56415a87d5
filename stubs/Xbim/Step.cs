// Stand-in for Xbim's model and STEP reader (Xbim.Common, Xbim.Ifc): IfcStore.Open reads the DATA section of an
// IFC (STEP, ISO 10303-21) file into entities by their #label; attribute values resolve when they are read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xbim.Ifc4;

namespace Xbim.Common
{
    public interface IPersistEntity
    {
        int EntityLabel { get; }
        IModel Model { get; }
    }

    public interface IModelFactors
    {
        /// <summary>
        /// One millimetre in the model's length unit
        /// </summary>
        double OneMilliMeter { get; }
    }

    public interface IReadEntityCollection : IEnumerable<IPersistEntity>
    {
        IEnumerable<T> OfType<T>();
    }

    public interface IModel : IDisposable
    {
        IReadEntityCollection Instances { get; }
        IModelFactors ModelFactors { get; }
    }
}

namespace Xbim.Ifc
{
    using Xbim.Common;

    public class IfcStore : IModel, IModelFactors, IReadEntityCollection
    {
        private readonly SortedDictionary<int, PersistEntity> entities = new SortedDictionary<int, PersistEntity>();

        public IReadEntityCollection Instances => this;
        public IModelFactors ModelFactors => this;
        public double OneMilliMeter { get; private set; } = 1;

        public static IfcStore Open(string path)
        {
            var store = new IfcStore();
            var text = File.ReadAllText(path);
            int start = text.IndexOf("DATA;", StringComparison.Ordinal);
            if (start < 0)
                throw new FormatException(path + " is no IFC (STEP) file: DATA section missing");
            var reader = new StepReader(text, start + 5);
            while (reader.NextInstance(out int label, out string type, out List<object> args))
            {
                var entity = EntityTypes.Create(type);
                entity.EntityLabel = label;
                entity.Store = store;
                entity.Args = args;
                store.entities[label] = entity;
            }
            store.OneMilliMeter = store.ReadOneMilliMeter();
            return store;
        }

        internal object Resolve(object value) => value is StepRef r && entities.TryGetValue(r.Label, out var e) ? e : value;

        public IEnumerable<T> OfType<T>() => entities.Values.OfType<T>();
        public IEnumerator<IPersistEntity> GetEnumerator() => entities.Values.Cast<IPersistEntity>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() => entities.Clear();

        /// <summary>
        /// From the project's length unit (IfcSIUnit LENGTHUNIT with its prefix); millimetres where none is given
        /// </summary>
        private double ReadOneMilliMeter()
        {
            var project = entities.Values.FirstOrDefault(e => e.TypeName == "IFCPROJECT");
            var units = (project?.Get<PersistEntity>(8))?.Many<PersistEntity>(0) ?? Enumerable.Empty<PersistEntity>();
            var length = units.FirstOrDefault(u => u.TypeName == "IFCSIUNIT" && u.Text(1) == "LENGTHUNIT");
            if (length == null)
                return 1;
            var prefixes = new Dictionary<string, double> { { "KILO", 1e3 }, { "DECI", 1e-1 }, { "CENTI", 1e-2 }, { "MILLI", 1e-3 } };
            var prefix = length.Text(2);
            // Only an SI length unit with one of these four prefixes is read, so any other prefix
            // counts as metres, and a project with no SI length unit (a foot-based conversion
            // unit, say) counts as millimetres; Xbim also derives the factor from conversion-based
            // units.
            return 1e-3 / (prefix != null && prefixes.TryGetValue(prefix, out var f) ? f : 1);
        }
    }

    internal class StepRef
    {
        public int Label;
    }

    /// <summary>
    /// Reads the instances of a DATA section: <c>#12=IFCTYPE(attr,...);</c> with strings, numbers, enumerations
    /// (kept as their text), references, lists, typed values (IFCLABEL('x')) and $ or * (null)
    /// </summary>
    internal class StepReader
    {
        private readonly string s;
        private int i;

        public StepReader(string text, int position)
        {
            s = text;
            i = position;
        }

        public bool NextInstance(out int label, out string type, out List<object> args)
        {
            label = 0;
            type = null;
            args = null;
            while (true)
            {
                Skip();
                if (i >= s.Length || string.CompareOrdinal(s, i, "ENDSEC", 0, 6) == 0)
                    return false;
                Expect('#');
                label = int.Parse(Word(), CultureInfo.InvariantCulture);
                Skip();
                Expect('=');
                Skip();
                if (s[i] == '(')
                {
                    // complex (multi-type) instances are passed over
                    SkipTo(';');
                    continue;
                }
                type = Word().ToUpperInvariant();
                args = (List<object>)Value();
                Skip();
                Expect(';');
                return true;
            }
        }

        private object Value()
        {
            Skip();
            char c = s[i];
            switch (c)
            {
                case '$':
                case '*':
                    i++;
                    return null;
                case '#':
                    i++;
                    return new StepRef { Label = int.Parse(Word(), CultureInfo.InvariantCulture) };
                case '\'':
                    return Text();
                case '.':
                    i++;
                    var e = Word();
                    Expect('.');
                    return e;
                case '(':
                    i++;
                    var list = new List<object>();
                    Skip();
                    while (s[i] != ')')
                    {
                        list.Add(Value());
                        Skip();
                        if (s[i] == ',')
                            i++;
                        Skip();
                    }
                    i++;
                    return list;
            }
            if (char.IsLetter(c))
            {
                var type = Word().ToUpperInvariant();
                Skip();
                Expect('(');
                var value = EntityTypes.CreateValue(type, Value());
                Skip();
                Expect(')');
                return value;
            }
            int start = i;
            while (i < s.Length && "+-.0123456789Ee".IndexOf(s[i]) >= 0)
                i++;
            var number = s.Substring(start, i - start);
            return number.IndexOfAny(new[] { '.', 'E', 'e' }) < 0 ? (object)long.Parse(number, CultureInfo.InvariantCulture) : double.Parse(number, CultureInfo.InvariantCulture);
        }

        private string Text()
        {
            var sb = new StringBuilder();
            i++;
            while (true)
            {
                if (s[i] == '\'')
                {
                    if (i + 1 < s.Length && s[i + 1] == '\'')
                    {
                        sb.Append('\'');
                        i += 2;
                        continue;
                    }
                    i++;
                    break;
                }
                sb.Append(s[i++]);
            }
            // \X2\00FC\X0\ (UTF-16 code units) and \X\FC (one byte of ISO 8859-1)
            var text = Regex.Replace(sb.ToString(), @"\\X2\\((?:[0-9A-Fa-f]{4})+)\\X0\\", m =>
                string.Concat(Enumerable.Range(0, m.Groups[1].Length / 4).Select(k => (char)Convert.ToInt32(m.Groups[1].Value.Substring(k * 4, 4), 16))));
            // This stub decodes only the \X2\ and \X\ escapes and leaves \S\, \P\ and \X4\
            // sequences as raw text, whereas Xbim's reader decodes those ISO 10303-21 encodings as
            // well.
            return Regex.Replace(text, @"\\X\\([0-9A-Fa-f]{2})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
        }

        private string Word()
        {
            int start = i;
            while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_'))
                i++;
            return s.Substring(start, i - start);
        }

        private void Skip()
        {
            while (i < s.Length)
            {
                if (char.IsWhiteSpace(s[i]))
                    i++;
                else if (string.CompareOrdinal(s, i, "/*", 0, 2) == 0)
                {
                    int end = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? s.Length : end + 2;
                }
                else
                    break;
            }
        }

        private void SkipTo(char c)
        {
            while (i < s.Length && s[i] != c)
                i = s[i] == '\'' ? SkipText() : i + 1;
            i++;
        }

        private int SkipText()
        {
            Text();
            return i;
        }

        private void Expect(char c)
        {
            if (i >= s.Length || s[i] != c)
                throw new FormatException($"IFC (STEP): '{c}' expected at character {i}");
            i++;
        }
    }
}
