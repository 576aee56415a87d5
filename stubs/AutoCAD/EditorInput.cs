// Stand-in for AutoCAD's Autodesk.AutoCAD.EditorInput: the command line. Prompts take their answers, in order,
// from the input the host program was given (an entity or selection as handles, e.g. "2A" or "2A 2B");
// with no answer left a prompt is cancelled. WriteMessage prints to the console.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        None = 5000,
        Modeless = 5027,
        Other = 5028,
        OK = 5100,
        Keyword = -5005,
        Cancel = -5002,
        Error = -5001
    }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
    }

    public class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }
        public bool AllowSpaces { get; set; }
        /// <summary>The answer to an empty reply.</summary>
        public string DefaultValue { get; set; } = "";
        public bool UseDefaultValue { get; set; }
    }

    public class KeywordCollection : List<string>
    {
        public new void Add(string globalName) => base.Add(globalName);
        /// <summary>The keyword an empty reply picks.</summary>
        public string Default { get; set; }
    }

    public class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public bool AppendKeywordsToMessage { get; set; } = true;
        public bool AllowNone { get; set; }
        public bool AllowArbitraryInput { get; set; }
    }

    public class PromptEntityOptions : PromptOptions
    {
        internal readonly List<(Type type, bool exact)> Allowed = new List<(Type, bool)>();
        internal string RejectMessage = "";

        public PromptEntityOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public void SetRejectMessage(string message) => RejectMessage = message;
        /// <summary>
        /// This stub never checks this flag, unlike AutoCAD, where leaving it false makes a prompt
        /// reject an entity that lies on a locked layer.
        /// </summary>
        public bool AllowObjectOnLockedLayer { get; set; }
        public void AddAllowedClass(Type type, bool exactMatch) => Allowed.Add((type, exactMatch));
    }

    public class PromptNestedEntityOptions : PromptOptions
    {
        public PromptNestedEntityOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        /// <summary>A pick point given by the program; the stand-in's host still answers the prompt from its input.</summary>
        public Point3d NonInteractivePickPoint { get; set; }
        public bool UseNonInteractivePickPoint { get; set; }
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
    }

    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value) : base(status, null) { Value = value; }
        public Point3d Value { get; }
    }

    /// <summary>A file prompt (open or save): the answer is the file name.</summary>
    public class PromptFileOptions : PromptOptions
    {
        protected PromptFileOptions(string message) : base(message) { }
        public string Filter { get; set; }
        public string InitialFileName { get; set; }
        public string InitialDirectory { get; set; }
    }

    public class PromptOpenFileOptions : PromptFileOptions
    {
        public PromptOpenFileOptions(string message) : base(message) { }
    }

    public class PromptSaveFileOptions : PromptFileOptions
    {
        public PromptSaveFileOptions(string message) : base(message) { }
    }

    public class PromptFileNameResult : PromptResult
    {
        internal PromptFileNameResult(PromptStatus status, string file) : base(status, file) { }
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; } = "Select objects";
        public string MessageForRemoval { get; set; } = "Remove objects";
        public bool SingleOnly { get; set; }
        public bool AllowSubSelections { get; set; }
        public bool AllowDuplicates { get; set; }
        public bool RejectObjectsFromNonCurrentSpace { get; set; }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string text) { Status = status; StringResult = text; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
    }

    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId id) : base(status, null) { ObjectId = id; }
        public ObjectId ObjectId { get; }
        /// <summary>Where the entity was picked: the middle of its extents (its origin when it has none).</summary>
        public Point3d PickedPoint
        {
            get
            {
                // This stub works the point out from the entity's extents, whereas AutoCAD reports
                // the point the user actually clicked, so code that relies on the exact click
                // location gets a different point here.
                var e = ObjectId.IsNull ? null : ObjectId.Database.Find(ObjectId.Value) as Entity;
                var ext = e?.Extents() ?? new Extents3d();
                return ext.IsEmpty ? Point3d.Origin : new Point3d((ext.MinPoint.X + ext.MaxPoint.X) / 2, (ext.MinPoint.Y + ext.MaxPoint.Y) / 2, (ext.MinPoint.Z + ext.MaxPoint.Z) / 2);
            }
        }
    }

    public class PromptNestedEntityResult : PromptEntityResult
    {
        internal PromptNestedEntityResult(PromptStatus status, ObjectId id) : base(status, id) { }
    }

    public class SelectionSet
    {
        readonly ObjectId[] ids;
        internal SelectionSet(ObjectId[] ids) { this.ids = ids; }
        public int Count => ids.Length;
        public ObjectId[] GetObjectIds() => (ObjectId[])ids.Clone();
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public class Editor
    {
        readonly Document document;
        /// <summary>Answers for the prompts, in order.</summary>
        internal readonly Queue<string> Input = new Queue<string>();
        /// <summary>The objects selected before the command started (pickfirst set).</summary>
        internal ObjectId[] PickFirst = new ObjectId[0];
        internal ViewTableRecord CurrentView;

        internal Editor(Document document) { this.document = document; }

        public Document Document => document;

        public void WriteMessage(string message) => Console.Write(message);
        public void WriteMessage(string message, params object[] parameter) => Console.Write(string.Format(message, parameter));

        /// <summary>Takes the next answer (echoed after the prompt), or null when none is left.</summary>
        string Next(string prompt)
        {
            Console.Write(prompt.TrimStart('\r', '\n') + ": ");
            if (Input.Count == 0) { Console.WriteLine("*Cancel*"); return null; }
            var answer = Input.Dequeue();
            Console.WriteLine(answer);
            return answer;
        }

        public PromptResult GetString(string message) => GetString(new PromptStringOptions(message) { AllowSpaces = true });

        public PromptResult GetString(PromptStringOptions options)
        {
            var s = Next(options.Message);
            if (s == null) return new PromptResult(PromptStatus.Cancel, "");
            // This stub uses DefaultValue for an empty reply even when UseDefaultValue is false,
            // whereas AutoCAD substitutes the default only when UseDefaultValue is set.
            if (s.Length == 0) s = options.DefaultValue ?? "";
            if (!options.AllowSpaces && s.Contains(' ')) s = s.Substring(0, s.IndexOf(' '));
            return new PromptResult(PromptStatus.OK, s);
        }

        /// <summary>An answer must name a keyword (or its start) unless arbitrary input is allowed; an empty one needs AllowNone.</summary>
        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            string prompt = options.Message + (options.AppendKeywordsToMessage && options.Keywords.Count > 0 ? " [" + string.Join("/", options.Keywords) + "]" : "");
            while (true)
            {
                var s = Next(prompt);
                if (s == null) return new PromptResult(PromptStatus.Cancel, "");
                if (s.Length == 0 && options.Keywords.Default != null) return new PromptResult(PromptStatus.OK, options.Keywords.Default);
                if (s.Length == 0)
                {
                    if (options.AllowNone) return new PromptResult(PromptStatus.None, "");
                    continue;
                }
                var keyword = options.Keywords.FirstOrDefault(k => k.StartsWith(s, StringComparison.OrdinalIgnoreCase));
                if (keyword != null) return new PromptResult(PromptStatus.OK, keyword);
                if (options.AllowArbitraryInput) return new PromptResult(PromptStatus.OK, s);
                WriteMessage("Invalid option keyword.\n");
            }
        }

        ObjectId Resolve(string handle)
        {
            var db = document.Database;
            try
            {
                var id = db.GetObjectId(false, new Handle(long.Parse(handle.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture)), 0);
                return id.IsErased ? ObjectId.Null : id;
            }
            catch (System.Exception) { return ObjectId.Null; }
        }

        /// <summary>The answer is "x,y" or "x,y,z"; anything else is asked again.</summary>
        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            while (true)
            {
                var s = Next(options.Message);
                if (s == null) return new PromptPointResult(PromptStatus.Cancel, Point3d.Origin);
                if (s.Length == 0 && options.AllowNone) return new PromptPointResult(PromptStatus.None, Point3d.Origin);
                var parts = s.Split(',');
                var values = new double[3];
                if (parts.Length >= 2 && parts.Length <= 3 && parts.Select((p, i) => double.TryParse(p.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i])).All(ok => ok))
                    return new PromptPointResult(PromptStatus.OK, new Point3d(values[0], values[1], values[2]));
                WriteMessage("Invalid point.\n");
            }
        }

        /// <summary>The answer is the entity's handle; an entity of a class not allowed is rejected and asked again.</summary>
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                var s = Next(options.Message);
                if (s == null) return new PromptEntityResult(PromptStatus.Cancel, ObjectId.Null);
                if (s.Length == 0 && options.AllowNone) return new PromptEntityResult(PromptStatus.None, ObjectId.Null);
                var id = Resolve(s);
                var obj = id.IsNull ? null : document.Database.Open(id, OpenMode.ForRead, false) as Entity;
                if (obj == null) { WriteMessage("\n1 was not an entity.\n"); continue; }
                var t = obj.GetType();
                if (options.Allowed.Count > 0 && !options.Allowed.Any(a => a.exact ? a.type == t : a.type.IsAssignableFrom(t)))
                {
                    WriteMessage(options.RejectMessage + "\n");
                    continue;
                }
                return new PromptEntityResult(PromptStatus.OK, id);
            }
        }

        public PromptEntityResult GetEntity(string message) => GetEntity(new PromptEntityOptions(message));

        /// <summary>The answer is the name of an existing file; another is asked again.</summary>
        public PromptFileNameResult GetFileNameForOpen(PromptOpenFileOptions options)
        {
            while (true)
            {
                var s = Next(options.Message);
                if (s == null) return new PromptFileNameResult(PromptStatus.Cancel, null);
                if (System.IO.File.Exists(s)) return new PromptFileNameResult(PromptStatus.OK, System.IO.Path.GetFullPath(s));
                WriteMessage("File not found.\n");
            }
        }

        public PromptFileNameResult GetFileNameForSave(PromptSaveFileOptions options)
        {
            var s = Next(options.Message);
            return s == null || s.Length == 0 ? new PromptFileNameResult(PromptStatus.Cancel, null) : new PromptFileNameResult(PromptStatus.OK, System.IO.Path.GetFullPath(s));
        }

        /// <summary>The answer is the handle of an entity, which may lie inside a block definition.</summary>
        public PromptNestedEntityResult GetNestedEntity(PromptNestedEntityOptions options)
        {
            while (true)
            {
                var s = Next(options.Message);
                if (s == null) return new PromptNestedEntityResult(PromptStatus.Cancel, ObjectId.Null);
                if (s.Length == 0 && options.AllowNone) return new PromptNestedEntityResult(PromptStatus.None, ObjectId.Null);
                var id = Resolve(s);
                if (!id.IsNull && document.Database.Find(id.Value) is Entity) return new PromptNestedEntityResult(PromptStatus.OK, id);
                WriteMessage("\n1 was not an entity.\n");
            }
        }

        public PromptSelectionResult GetSelection() => GetSelection(new PromptSelectionOptions());

        /// <summary>The answer lists handles separated by spaces or commas; unknown ones are skipped.</summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            var s = Next(options.MessageForAdding);
            if (s == null) return new PromptSelectionResult(PromptStatus.Cancel, null);
            var ids = s.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Resolve).Where(id => !id.IsNull);
            if (options.RejectObjectsFromNonCurrentSpace)
            {
                var space = document.Database.CurrentSpaceId;
                ids = ids.Where(id => document.Database.Find(id.Value).OwnerId == space);
            }
            if (!options.AllowDuplicates) ids = ids.Distinct();
            if (options.SingleOnly) ids = ids.Take(1);
            var list = ids.ToArray();
            WriteMessage($"{list.Length} found\n");
            return list.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(list));
        }

        /// <summary>The pickfirst set; Error when nothing was selected.</summary>
        public PromptSelectionResult SelectImplied()
        {
            var ids = PickFirst.Where(id => !id.IsErased).ToArray();
            return ids.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }

        /// <summary>Makes the objects the pickfirst set.</summary>
        public void SetImpliedSelection(ObjectId[] selectedObjects) => PickFirst = (ObjectId[])selectedObjects.Clone();

        /// <summary>The stand-in has no viewports.</summary>
        public ObjectId ActiveViewportId => ObjectId.Null;
        /// <summary>
        /// This stub always gives ObjectId.Null, whereas AutoCAD gives the object id of the current
        /// viewport.
        /// </summary>
        public ObjectId CurrentViewportObjectId => ObjectId.Null;

        /// <summary>
        /// Before any SetCurrentView call this gives a new, unset ViewTableRecord, and afterwards
        /// the record last set; AutoCAD instead reports the view actually shown in the active
        /// viewport.
        /// </summary>
        public ViewTableRecord GetCurrentView() => CurrentView ?? new ViewTableRecord();

        public void SetCurrentView(ViewTableRecord value)
        {
            CurrentView = value;
            // This stub prints the new view's center, width and height to the console, which
            // AutoCAD's SetCurrentView does not do.
            WriteMessage(string.Format(CultureInfo.InvariantCulture, "View: center {0}, width {1}, height {2}\n", value.CenterPoint, value.Width, value.Height));
        }

        /// <summary>
        /// Regen and UpdateScreen do nothing in this stub, unlike AutoCAD, which regenerates the
        /// drawing and refreshes the display.
        /// </summary>
        public void Regen() { }
        public void UpdateScreen() { }
    }
}
