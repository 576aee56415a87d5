// Host program standing in for AutoCAD itself: does the host's part for a plug-in and no more.
//   AcadHost <plugin.dll> [--open <drawing>] [--select <handles>] [--input <answer>]... [--save [<file>]] COMMAND...
// Loads the plug-in, calls Initialize on its IExtensionApplication, raises Idle, opens the drawing (the stand-in's
// text form; a new drawing otherwise), runs the commands by their global names ([CommandMethod]) with the prompts
// answered from --input in order (file prompts too) and --select as the pickfirst set, prints the command line, saves
// if asked and calls Terminate. An exception thrown by a plug-in's Idle handler is printed and the host goes on.
// It keeps the user folders AutoCAD MEP has (its local data folder and acad.ini). Exit code 1 when a command is
// unknown or fails.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AcadHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: AcadHost <plugin.dll> [--open <drawing>] [--select <handles>] [--input <answer>]... [--save [<file>]] COMMAND...");
                return 2;
            }
            string open = null, select = null, save = null;
            bool doSave = false;
            var inputs = new List<string>();
            var commands = new List<string>();
            for (int i = 1; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--open": open = args[++i]; break;
                    case "--select": select = args[++i]; break;
                    case "--input": inputs.Add(args[++i]); break;
                    case "--save":
                        doSave = true;
                        if (i + 1 < args.Length && !args[i + 1].StartsWith("--") && (args[i + 1].Contains(".") || args[i + 1].Contains("/"))) save = args[++i];
                        break;
                    default: commands.Add(args[i]); break;
                }
            }

            var plugin = Assembly.LoadFrom(args[0]);
            var docs = CoreApp.DocumentManager;
            Document doc = open != null ? docs.Open(open, false) : docs.Add(null);
            Console.WriteLine("Drawing: " + doc.Name);
            foreach (var s in inputs) doc.Editor.Input.Enqueue(s);
            if (select != null)
                doc.Editor.PickFirst = select.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(h => doc.Database.GetObjectId(false, new Handle(Convert.ToInt64(h, 16)), 0)).ToArray();

            UserFolders();
            var apps = plugin.GetTypes().Where(t => typeof(IExtensionApplication).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract)
                .Select(t => (IExtensionApplication)Activator.CreateInstance(t)).ToList();
            foreach (var app in apps) app.Initialize();
            Idle();

            var table = CommandTable(plugin);
            int rc = 0;
            var queue = new Queue<string>(commands);
            var instances = new Dictionary<Type, object>();
            while (true)
            {
                if (queue.Count == 0)
                {
                    // Text a command sent to the command line runs next.
                    if (doc.Pending.Count == 0) break;
                    var tokens = doc.Pending.Dequeue().Split(new[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    if (tokens.Length == 0) continue;
                    queue.Enqueue(tokens[0]);
                    foreach (var t in tokens.Skip(1)) doc.Editor.Input.Enqueue(t);
                }
                string name = queue.Dequeue().TrimStart('_', '.');
                Console.WriteLine("Command: " + name);
                if (!table.TryGetValue(name, out var method))
                {
                    Console.WriteLine("Unknown command \"" + name.ToUpperInvariant() + "\".");
                    rc = 1;
                    continue;
                }
                try
                {
                    object target = null;
                    if (!method.IsStatic && !instances.TryGetValue(method.DeclaringType, out target))
                        instances[method.DeclaringType] = target = Activator.CreateInstance(method.DeclaringType);
                    method.Invoke(target, null);
                }
                catch (TargetInvocationException ex)
                {
                    Console.WriteLine("Command failed: " + ex.InnerException);
                    rc = 1;
                }
                Idle();
            }

            if (doSave)
            {
                string file = save ?? doc.Database.Filename;
                if (string.IsNullOrEmpty(file)) file = System.IO.Path.GetFullPath(doc.Name);
                doc.Database.SaveAs(file, DwgVersion.Current);
                Console.WriteLine("Saved: " + file);
            }
            foreach (var app in apps) app.Terminate();
            return rc;
        }

        static void Idle()
        {
            try { CoreApp.RaiseIdle(); }
            catch (System.Exception ex) { Console.WriteLine("Idle handler failed: " + ex.GetType().FullName + ": " + ex.Message); }
        }

        /// <summary>The user's AutoCAD MEP data folder and its acad.ini, as the product's installation leaves them.</summary>
        static void UserFolders()
        {
            const string product = "AutoCAD MEP 2024";
            string appData = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "AppData");
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(appData, "LocalLow", "Autodesk", product));
            string support = System.IO.Path.Combine(appData, "Roaming", "AppCore", "Autodesk", product, "R24.3", "enu", "Support");
            System.IO.Directory.CreateDirectory(support);
            string ini = System.IO.Path.Combine(support, "acad.ini");
            if (!System.IO.File.Exists(ini)) System.IO.File.WriteAllText(ini, "[General]\n");
        }

        /// <summary>The plug-in's commands by global name (case-insensitive).</summary>
        static Dictionary<string, MethodInfo> CommandTable(Assembly plugin)
        {
            var table = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (var type in plugin.GetTypes())
                foreach (var m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
                    foreach (CommandMethodAttribute a in m.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                        table[a.GlobalName] = m;
            return table;
        }
    }
}
