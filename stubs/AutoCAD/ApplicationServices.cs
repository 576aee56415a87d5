// Stand-in for AutoCAD's Autodesk.AutoCAD.ApplicationServices (documents, application, system variables).
// The host program (stubs/AutoCAD.Host) opens the drawings and runs the commands queued here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>The document's transaction manager; the same object as its database's.</summary>
    public class TransactionManager : DatabaseServices.TransactionManager
    {
        internal TransactionManager(Database db) : base(db) { }
    }

    public class Document
    {
        internal readonly Queue<string> Pending = new Queue<string>();

        internal Document(string name, Database database)
        {
            Name = name;
            Database = database;
            Editor = new Editor(this);
        }

        public string Name { get; }
        public Database Database { get; }
        public Editor Editor { get; }
        public TransactionManager TransactionManager => (TransactionManager)Database.TransactionManager;

        /// <summary>Queues text for the command line; the host runs it after the current command.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            // The activate and wrapUpInactiveDoc arguments are ignored in this stub, whereas
            // AutoCAD uses activate to bring the document forward first.
            if (echoCommand) Editor.WriteMessage(command.TrimEnd('\n') + "\n");
            Pending.Enqueue(command);
        }
    }

    public class DocumentCollection : IEnumerable
    {
        readonly List<Document> documents = new List<Document>();
        Document active;

        public int Count => documents.Count;

        public Document MdiActiveDocument
        {
            get => active;
            set
            {
                if (value != null && !documents.Contains(value)) throw new ArgumentException("document is not open");
                active = value;
                HostApplicationServices.WorkingDatabase = value?.Database;
            }
        }

        public IEnumerator GetEnumerator() => documents.ToList().GetEnumerator();

        /// <summary>Opens a drawing (the stand-in's text form) and makes it the active document.</summary>
        public Document Open(string fileName, bool forReadOnly)
        {
            var db = new Database(false, false);
            // forReadOnly is ignored here and the drawing always opens the same way, whereas
            // AutoCAD opens it read-only when asked.
            db.ReadDwgFile(fileName, FileOpenMode.OpenForReadAndAllShare, true, "");
            return Activate(new Document(db.Filename, db));
        }

        public Document Open(string fileName) => Open(fileName, false);

        /// <summary>A new drawing from the default contents.</summary>
        public Document Add(string templateFileName)
        {
            if (!string.IsNullOrEmpty(templateFileName)) return Open(templateFileName, false);
            return Activate(new Document("Drawing" + (documents.Count + 1) + ".dwg", new Database(true, false)));
        }

        Document Activate(Document doc)
        {
            documents.Add(doc);
            MdiActiveDocument = doc;
            return doc;
        }

        internal void Close(Document doc)
        {
            documents.Remove(doc);
            if (active == doc) MdiActiveDocument = documents.LastOrDefault();
        }
    }

    /// <summary>AutoCAD's application object (acmgd): documents, system variables, context menus.</summary>
    public static class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;

        public static event EventHandler Idle
        {
            add => Core.Application.Idle += value;
            remove => Core.Application.Idle -= value;
        }

        public static object GetSystemVariable(string name) => Core.Application.GetSystemVariable(name);
        public static void SetSystemVariable(string name, object value) => Core.Application.SetSystemVariable(name, value);

        internal static readonly List<ContextMenuExtension> DefaultContextMenus = new List<ContextMenuExtension>();

        public static void AddDefaultContextMenuExtension(ContextMenuExtension menuExtension) => DefaultContextMenus.Add(menuExtension);
        public static void RemoveDefaultContextMenuExtension(ContextMenuExtension menuExtension) => DefaultContextMenus.Remove(menuExtension);
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    /// <summary>AutoCAD's core application object (accoremgd).</summary>
    public static class Application
    {
        static readonly Dictionary<string, object> variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["LWDISPLAY"] = 0,
            ["CMDECHO"] = 1,
            ["FILEDIA"] = 1
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static event EventHandler Idle;

        internal static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);

        /// <summary>
        /// Only the listed variables and those set later exist in this stub, so any other name
        /// throws ArgumentException, even one AutoCAD knows.
        /// </summary>
        public static object GetSystemVariable(string name) =>
            variables.TryGetValue(name, out var v) ? v : throw new ArgumentException("unknown system variable " + name);

        /// <summary>
        /// Any name and value are accepted here, unlike AutoCAD, which rejects unknown or read-only
        /// variables and invalid values.
        /// </summary>
        public static void SetSystemVariable(string name, object value) => variables[name] = value;
    }
}
