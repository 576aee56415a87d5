// Host program standing in for Revit itself: does the host's part for an add-in and no more.
//   RevitHost <manifest.addin | addin.dll> [--app <class>] [--open <document>] [--language <LanguageType>]
//             [--sharedparams <file>] [--select <ids>] [--pick <answer>]... [--dialog <answer>]... [--save [<file>]] COMMAND...
// Reads the .addin manifest (or takes the assembly and its IExternalApplication classes, or the one --app names),
// calls OnStartup with the stand-in's application, prints the ribbon, opens the document (the stand-in's text form;
// a new one otherwise) and raises its events, runs the external commands by their full class names as a ribbon button
// does (the button's availability class first), answers picks from --pick and dialogs from --dialog in order, takes
// --select as the elements selected beforehand, runs raised external events after each command, saves if asked,
// closes the document and calls OnShutdown. An exception from the add-in is printed and the host goes on.
// Exit code 1 when a command is unknown, unavailable, fails or throws.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Session = Autodesk.Revit.UI.Session;

namespace RevitHost
{
    public static class Program
    {
        class Command { public string Assembly, Class, Availability; }

        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: RevitHost <manifest.addin | addin.dll> [--app <class>] [--open <document>] [--language <LanguageType>] [--sharedparams <file>] [--select <ids>] [--pick <answer>]... [--dialog <answer>]... [--save [<file>]] COMMAND...");
                return 2;
            }
            string open = null, save = null, select = null, appClass = null, language = null, sharedParams = null;
            bool doSave = false;
            var commands = new List<string>();
            for (int i = 1; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--app": appClass = args[++i]; break;
                    case "--open": open = args[++i]; break;
                    case "--language": language = args[++i]; break;
                    case "--sharedparams": sharedParams = args[++i]; break;
                    case "--select": select = args[++i]; break;
                    case "--pick": Autodesk.Revit.UI.Selection.Selection.Picks.Enqueue(args[++i]); break;
                    case "--dialog": TaskDialog.Answers.Enqueue(args[++i]); break;
                    case "--save":
                        doSave = true;
                        if (i + 1 < args.Length && !args[i + 1].StartsWith("--") && (args[i + 1].Contains(".") || args[i + 1].Contains("/"))) save = args[++i];
                        break;
                    default: commands.Add(args[i]); break;
                }
            }

            var app = new Application();
            if (language != null) app.Language = (LanguageType)Enum.Parse(typeof(LanguageType), language);
            if (sharedParams != null) app.SharedParametersFilename = Path.GetFullPath(sharedParams);

            // The add-in's applications and the commands a manifest names.
            var apps = new List<(string assembly, string cls, Guid id)>();
            var manifestCommands = new List<Command>();
            if (args[0].EndsWith(".addin", StringComparison.OrdinalIgnoreCase))
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(args[0]));
                foreach (var a in XDocument.Load(args[0]).Root.Elements("AddIn"))
                {
                    string asm = Path.Combine(dir, (string)a.Element("Assembly"));
                    string cls = (string)a.Element("FullClassName");
                    var id = Guid.TryParse((string)a.Element("AddInId") ?? (string)a.Element("ClientId"), out var g) ? g : Guid.Empty;
                    if ((string)a.Attribute("Type") == "Application") apps.Add((asm, cls, id));
                    else manifestCommands.Add(new Command { Assembly = asm, Class = cls, Availability = (string)a.Element("AvailabilityClassName") });
                }
            }
            else
            {
                string asm = Path.GetFullPath(args[0]);
                var types = Assembly.LoadFrom(asm).GetTypes().Where(t => typeof(IExternalApplication).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract);
                foreach (var t in types.Where(t => appClass == null || t.FullName == appClass)) apps.Add((asm, t.FullName, Guid.Empty));
            }

            var started = new List<(IExternalApplication app, UIControlledApplication ui)>();
            foreach (var a in apps)
            {
                Console.WriteLine("Starting " + a.cls);
                var ui = new UIControlledApplication(app, new AddInId(a.id));
                var instance = Call(() => (IExternalApplication)Activator.CreateInstance(Assembly.LoadFrom(a.assembly).GetType(a.cls, true)));
                if (instance == null) continue;
                Console.WriteLine("OnStartup: " + Call(() => instance.OnStartup(ui)));
                started.Add((instance, ui));
            }
            Call(() => { ControlledApplication.Of(app).RaiseApplicationInitialized(); return 0; });
            PrintRibbon();

            Document doc = Call(() => open != null ? app.OpenDocumentFile(open) : app.NewProjectDocument(UnitSystem.Metric));
            if (doc == null) return 1;
            app.ActiveDocument = doc;
            Console.WriteLine("Document: " + doc.Title + " (" + new FilteredElementCollector(doc).GetElementCount() + " elements)");
            var uiapp = new UIApplication(app);
            var view = new FilteredElementCollector(doc).OfClass(typeof(View)).Cast<View>().FirstOrDefault(v => !v.IsTemplate);
            if (view != null) Call(() => { uiapp.ActiveUIDocument.ActiveView = view; return 0; });
            if (select != null)
                uiapp.ActiveUIDocument.Selection.SetElementIds(select.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => new ElementId(int.Parse(s))).ToList());
            Idle(uiapp);

            int rc = 0;
            foreach (var name in commands)
            {
                Console.WriteLine("Command: " + name);
                var cmd = Call(() => Find(name, manifestCommands, apps.Select(a => a.assembly)));
                if (cmd == null) { Console.WriteLine("Unknown command " + name + "."); rc = 1; continue; }
                var data = new ExternalCommandData(uiapp);
                if (cmd.Availability != null)
                {
                    var cats = new CategorySet();
                    foreach (var id in uiapp.ActiveUIDocument?.Selection.GetElementIds() ?? new List<ElementId>()) cats.Insert(doc.GetElement(id)?.Category);
                    bool? available = Call(() => (bool?)((IExternalCommandAvailability)Create(cmd.Assembly, cmd.Availability)).IsCommandAvailable(uiapp, cats));
                    if (available != true) { Console.WriteLine("Command " + name + " is not available."); rc = 1; continue; }
                }
                string message = "";
                var result = Call(() => (Result?)((IExternalCommand)Create(cmd.Assembly, cmd.Class)).Execute(data, ref message, new ElementSet()));
                Console.WriteLine("Result: " + (result?.ToString() ?? "exception") + (string.IsNullOrEmpty(message) ? "" : " (" + message + ")"));
                if (result != Result.Succeeded) rc = 1;
                Idle(uiapp);
            }

            if (doSave)
            {
                Call(() =>
                {
                    if (save != null) doc.SaveAs(save); else if (!string.IsNullOrEmpty(doc.PathName)) doc.Save(); else doc.SaveAs(doc.Title + ".rvt.txt");
                    Console.WriteLine("Saved: " + doc.PathName);
                    return 0;
                });
            }
            Call(() => doc.Close(false));
            foreach (var s in started) Console.WriteLine("OnShutdown: " + Call(() => s.app.OnShutdown(s.ui)));
            return rc;
        }

        /// <summary>Runs an add-in's call; prints what it throws and hands back the default.</summary>
        static T Call<T>(Func<T> call)
        {
            try { return call(); }
            catch (Exception ex)
            {
                while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                Console.WriteLine("Exception: " + ex);
                return default;
            }
        }

        static object Create(string assembly, string cls) =>
            Activator.CreateInstance((assembly != null ? Assembly.LoadFrom(assembly) : null)?.GetType(cls) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(cls)).First(t => t != null));

        /// <summary>The command a ribbon button, the manifest or the add-in's assemblies hold under the class name.</summary>
        static Command Find(string name, List<Command> manifest, IEnumerable<string> assemblies)
        {
            foreach (var b in AllButtons())
                if (b.ClassName == name) return new Command { Assembly = b.AssemblyName, Class = b.ClassName, Availability = b.AvailabilityClassName };
            var m = manifest.FirstOrDefault(c => c.Class == name);
            if (m != null) return m;
            foreach (var asm in assemblies.Distinct())
                if (Assembly.LoadFrom(asm).GetType(name) is Type t && typeof(IExternalCommand).IsAssignableFrom(t)) return new Command { Assembly = asm, Class = name };
            return null;
        }

        static IEnumerable<PushButton> AllButtons() =>
            Session.Panels.SelectMany(p => p.GetItems()).SelectMany(i => i is PulldownButton pd ? pd.GetItems().Cast<RibbonItem>() : new[] { i }).OfType<PushButton>();

        static void PrintRibbon()
        {
            foreach (var tab in Session.Panels.GroupBy(p => Session.TabOf(p)))
            {
                Console.WriteLine("Ribbon tab: " + tab.Key);
                foreach (var panel in tab)
                {
                    Console.WriteLine("  Panel: " + panel.Name + (panel.Visible ? "" : " (hidden)"));
                    foreach (var item in panel.GetItems()) PrintItem(item, "    ");
                }
            }
        }

        static void PrintItem(RibbonItem item, string indent)
        {
            string text = (item.ItemText ?? item.Name).Replace("\r", "").Replace("\n", " ");
            if (item is PushButton b) Console.WriteLine(indent + "Button: " + text + " -> " + b.ClassName + (b.AvailabilityClassName != null ? " [" + b.AvailabilityClassName + "]" : "") + (b.Visible ? "" : " (hidden)"));
            else if (item is PulldownButton pd)
            {
                Console.WriteLine(indent + "Pulldown: " + text + (pd.Visible ? "" : " (hidden)"));
                foreach (var sub in pd.GetItems()) PrintItem(sub, indent + "  ");
            }
            else Console.WriteLine(indent + "--");
        }

        /// <summary>Revit is idle: external events raised meanwhile run, posted commands are reported, Idling is raised.</summary>
        static void Idle(UIApplication uiapp)
        {
            while (Session.Raised.Count > 0)
            {
                var e = Session.Raised.Dequeue();
                Console.WriteLine("External event: " + Call(() => e.Handler.GetName()));
                Call(() => { e.Handler.Execute(uiapp); return 0; });
            }
            while (Session.Posted.Count > 0) Console.WriteLine("Posted command: " + Session.Posted.Dequeue().Name);
            Session.RaiseIdling(uiapp);
        }
    }
}
