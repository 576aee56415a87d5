// Stand-in for AutoCAD's dictionaries (DBDictionary, named-objects dictionary), layouts and page setups,
// annotation scales and the MText editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
    }

    /// <summary>Named entries kept sorted by key; keys compare case-insensitively.</summary>
    public class DBDictionary : DBObject, IEnumerable
    {
        internal List<string> keys = new List<string>();
        internal List<ObjectId> values = new List<ObjectId>();

        int IndexOf(string key) => keys.FindIndex(k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase));

        public int Count => keys.Count;
        public bool Contains(string key) => IndexOf(key) >= 0;
        public bool Contains(ObjectId id) => values.Contains(id);

        public ObjectId GetAt(string key)
        {
            int i = IndexOf(key);
            if (i < 0) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "no entry " + key);
            return values[i];
        }

        /// <summary>Stores value under key (replacing an entry of that key); a new object joins the database.</summary>
        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            if (db == null) throw new Runtime.Exception(ErrorStatus.NotApplicable, "dictionary is not in a database");
            var id = newValue.db == null ? db.AddObject(newValue, ObjectId) : newValue.ObjectId;
            newValue.ownerId = ObjectId;
            int i = IndexOf(searchKey);
            if (i >= 0) { values[i] = id; return id; }
            int at = keys.FindIndex(k => string.Compare(k, searchKey, StringComparison.OrdinalIgnoreCase) > 0);
            if (at < 0) at = keys.Count;
            keys.Insert(at, searchKey);
            values.Insert(at, id);
            return id;
        }

        /// <summary>Takes the entry out of the dictionary; the object itself stays in the database.</summary>
        public ObjectId Remove(string key)
        {
            int i = IndexOf(key);
            if (i < 0) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "no entry " + key);
            var id = values[i];
            keys.RemoveAt(i);
            values.RemoveAt(i);
            return id;
        }

        public DbDictionaryEnumerator GetEnumerator() =>
            new DbDictionaryEnumerator(keys.Select((k, i) => new DBDictionaryEntry(k, values[i])).ToList());
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DbDictionaryEnumerator : IEnumerator<DBDictionaryEntry>
    {
        readonly List<DBDictionaryEntry> entries;
        int index = -1;
        internal DbDictionaryEnumerator(List<DBDictionaryEntry> entries) { this.entries = entries; }
        public DBDictionaryEntry Current => entries[index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < entries.Count;
        public void Reset() => index = -1;
        public void Dispose() { }
    }

    /// <summary>A named page setup, kept in the drawing's plot-settings dictionary.</summary>
    public class PlotSettings : DBObject
    {
        internal string plotSettingsName = "";
        internal bool modelType;

        public PlotSettings(bool modelType) { this.modelType = modelType; }

        public string PlotSettingsName { get => plotSettingsName; set => plotSettingsName = value; }
        public bool ModelType { get => modelType; set => modelType = value; }

        public void AddToPlotSettingsDictionary(Database database) =>
            ((DBDictionary)database.Find(database.PlotSettingsDictionaryId.Value)).SetAt(plotSettingsName, this);

        /// <summary>
        /// Only the name and model flag exist here, so CopyFrom carries no paper size, plot device
        /// or plot scale, unlike AutoCAD, whose page setups hold and copy those settings.
        /// </summary>
        public virtual void CopyFrom(PlotSettings source)
        {
            plotSettingsName = source.plotSettingsName;
            modelType = source.modelType;
        }
    }

    public class Layout : PlotSettings
    {
        internal string layoutName = "";
        internal ObjectId blockTableRecordId;
        internal int tabOrder;

        public Layout() : base(false) { }

        public string LayoutName
        {
            get => layoutName;
            set
            {
                // A layout in the dictionary moves to its new key.
                if (db != null && db.Find(ownerId.Value) is DBDictionary layouts && layouts.Contains(layoutName))
                {
                    layouts.Remove(layoutName);
                    layouts.SetAt(value, this);
                }
                layoutName = value;
            }
        }

        public ObjectId BlockTableRecordId => blockTableRecordId;
        public int TabOrder { get => tabOrder; set => tabOrder = value; }
        public bool TabSelected => db != null && string.Equals(db.currentLayout, layoutName, StringComparison.OrdinalIgnoreCase);

        /// <summary>Joins the layout dictionary under its name, drawn in the given block record.</summary>
        public void AddToLayoutDictionary(Database database, ObjectId blockTableRecordId)
        {
            this.blockTableRecordId = blockTableRecordId;
            ((DBDictionary)database.Find(database.LayoutDictionaryId.Value)).SetAt(layoutName, this);
        }

        public override void CopyFrom(PlotSettings source)
        {
            base.CopyFrom(source);
            if (source is Layout other) tabOrder = other.tabOrder;
        }
    }

    /// <summary>Layouts of the working database.</summary>
    public class LayoutManager
    {
        public static LayoutManager Current { get; } = new LayoutManager();

        static Database Db => HostApplicationServices.WorkingDatabase;

        public string CurrentLayout
        {
            get => Db.currentLayout;
            set
            {
                var layouts = (DBDictionary)Db.Find(Db.LayoutDictionaryId.Value);
                if (!layouts.Contains(value)) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "no layout " + value);
                Db.currentLayout = ((Layout)Db.Find(layouts.GetAt(value).Value)).LayoutName;
            }
        }

        public ObjectId GetLayoutId(string name)
        {
            var layouts = (DBDictionary)Db.Find(Db.LayoutDictionaryId.Value);
            return layouts.Contains(name) ? layouts.GetAt(name) : ObjectId.Null;
        }

        /// <summary>A new paper-space layout with its own block record, placed after the others.</summary>
        public ObjectId CreateLayout(string newName)
        {
            var db = Db;
            var layouts = (DBDictionary)db.Find(db.LayoutDictionaryId.Value);
            if (layouts.Contains(newName)) throw new Runtime.Exception(ErrorStatus.DuplicateKey, "layout exists: " + newName);
            var blocks = (BlockTable)db.Find(db.BlockTableId.Value);
            int n = 0;
            while (blocks.Has(BlockTableRecord.PaperSpace + n)) n++;
            var btr = new BlockTableRecord { Name = BlockTableRecord.PaperSpace + n };
            var btrId = blocks.Add(btr);
            var layout = new Layout { LayoutName = newName, TabOrder = layouts.Count };
            layout.AddToLayoutDictionary(db, btrId);
            db.TransactionManager.TopTransaction?.AddNewlyCreatedDBObject(btr, true);
            db.TransactionManager.TopTransaction?.AddNewlyCreatedDBObject(layout, true);
            return layout.ObjectId;
        }
    }

    public class ObjectContext
    {
        internal ObjectContext(string name) { Name = name; }
        public string Name { get; }
    }

    public class ObjectContextCollection
    {
        readonly List<ObjectContext> contexts;
        internal ObjectContextCollection(string name, IEnumerable<string> names)
        {
            Name = name;
            contexts = names.Select(n => new ObjectContext(n)).ToList();
        }
        public string Name { get; }
        /// <summary>The context of that name, or null.</summary>
        public ObjectContext GetContext(string name) => contexts.FirstOrDefault(c => c.Name == name);
    }

    /// <summary>The drawing's context collections; the stand-in has the standard annotation scales.</summary>
    public class ObjectContextManager
    {
        /// <summary>
        /// These scales are fixed here whatever the drawing holds, and any other collection name
        /// gives null; in AutoCAD the annotation scales come from the drawing's own scale list, so
        /// scales added to or deleted from a drawing show there.
        /// </summary>
        static readonly string[] Scales = { "1:1", "1:2", "1:4", "1:5", "1:8", "1:10", "1:16", "1:20", "1:30", "1:40", "1:50", "1:100", "2:1", "4:1", "8:1", "10:1", "100:1" };

        public ObjectContextCollection GetContextCollection(string collectionName) =>
            collectionName == "ACDB_ANNOTATIONSCALES" ? new ObjectContextCollection(collectionName, Scales) : null;
    }

    /// <summary>The in-place editor of an MText's contents.</summary>
    public class TextEditor
    {
        public enum ExitStatus
        {
            ExitOK = 0,
            ExitCancel = 1
        }

        readonly MText mtext;
        string contents;

        TextEditor(MText mtext) { this.mtext = mtext; contents = mtext.Contents; }

        public static TextEditor CreateTextEditor(MText mtext) => mtext == null ? null : new TextEditor(mtext);

        public TextEditorSelection Selection { get; private set; }

        public void SelectAll() => Selection = new TextEditorSelection(this);

        /// <summary>ExitOK writes the edited contents back into the MText.</summary>
        public void Close(ExitStatus status)
        {
            if (status == ExitStatus.ExitOK) mtext.Contents = contents;
        }

        public class TextEditorSelection
        {
            readonly TextEditor editor;
            internal TextEditorSelection(TextEditor editor) { this.editor = editor; }

            /// <summary>Drops font, height, colour and similar codes and grouping braces; paragraph breaks stay.</summary>
            public void RemoveAllFormatting()
            {
                string s = Regex.Replace(editor.contents, @"\\[ACcFfHhQqTtWp][^;]*;", "");
                s = Regex.Replace(s, @"\\[LlOoKk]", "");
                editor.contents = Regex.Replace(s, @"(?<!\\)[{}]", "");
            }
        }
    }
}
