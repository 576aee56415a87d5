// Stand-in for Revit's UI application objects: the add-in's view of Revit at start-up (UIControlledApplication:
// ribbon tabs and panels, dockable panes, events) and while a command runs (UIApplication, UIDocument, the external
// command data), and external events that run once Revit is idle (the host program runs them after each command).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    public class ExternalCommandData
    {
        internal ExternalCommandData(UIApplication app) { Application = app; }
        public UIApplication Application { get; set; }
        public IDictionary<string, string> JournalData { get; set; } = new Dictionary<string, string>();
        public View View => Application.ActiveUIDocument?.ActiveView;
    }

    /// <summary>What the UI holds for the whole session: the ribbon, the panes and the handlers of the events.</summary>
    internal static class Session
    {
        internal static string TabOf(RibbonPanel p) => p.Tab;
        internal static void RaiseIdling(UIApplication app) => Idling?.Invoke(app, new IdlingEventArgs());
        internal static readonly List<string> Tabs = new List<string>();
        internal static readonly List<RibbonPanel> Panels = new List<RibbonPanel>();
        internal static readonly Dictionary<Guid, DockablePane> Panes = new Dictionary<Guid, DockablePane>();
        internal static readonly Queue<ExternalEvent> Raised = new Queue<ExternalEvent>();
        internal static readonly Queue<RevitCommandId> Posted = new Queue<RevitCommandId>();
        internal static EventHandler<ViewActivatedEventArgs> ViewActivated;
        internal static EventHandler<IdlingEventArgs> Idling;
        internal static Application Application;
        internal static AddInId AddInId;
    }

    public class UIControlledApplication
    {
        internal UIControlledApplication(Application app, AddInId addInId)
        {
            Session.Application = app;
            Session.AddInId = addInId;
            ControlledApplication = ControlledApplication.Of(app);
        }
        public ControlledApplication ControlledApplication { get; }
        public AddInId ActiveAddInId => Session.AddInId;
        /// <summary>
        /// This is fixed at false here, while Revit gives true for an add-in loaded after start-up.
        /// </summary>
        public bool IsLateAddinLoading => false;

        public void CreateRibbonTab(string tabName)
        {
            if (Session.Tabs.Contains(tabName)) throw new Exceptions.ArgumentException("A tab named " + tabName + " exists already.");
            Session.Tabs.Add(tabName);
        }
        public RibbonPanel CreateRibbonPanel(string panelName) => CreateRibbonPanel("Add-Ins", panelName);
        public RibbonPanel CreateRibbonPanel(Tab tab, string panelName) => CreateRibbonPanel(tab.ToString(), panelName);
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (tabName != "Add-Ins" && !Session.Tabs.Contains(tabName)) throw new Exceptions.ArgumentException("There is no tab named " + tabName + ".");
            if (Session.Panels.Any(p => p.Tab == tabName && p.Name == panelName)) throw new Exceptions.ArgumentException("A panel named " + panelName + " exists already.");
            var panel = new RibbonPanel(tabName, panelName);
            Session.Panels.Add(panel);
            return panel;
        }
        public List<RibbonPanel> GetRibbonPanels() => GetRibbonPanels("Add-Ins");
        public List<RibbonPanel> GetRibbonPanels(Tab tab) => GetRibbonPanels(tab.ToString());
        public List<RibbonPanel> GetRibbonPanels(string tabName) => Session.Panels.Where(p => p.Tab == tabName).ToList();

        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            if (Session.Panes.ContainsKey(id.Guid)) throw new Exceptions.ArgumentException("The pane is registered already.");
            var data = new DockablePaneProviderData();
            provider.SetupDockablePane(data);
            Session.Panes[id.Guid] = new DockablePane(id, title) { shown = data.VisibleByDefault };
        }
        public DockablePane GetDockablePane(DockablePaneId id) => UIApplication.Pane(id);

        public event EventHandler<ViewActivatedEventArgs> ViewActivated { add => Session.ViewActivated += value; remove => Session.ViewActivated -= value; }
        public event EventHandler<IdlingEventArgs> Idling { add => Session.Idling += value; remove => Session.Idling -= value; }
    }

    public enum Tab { AddIns, Analyze }

    public class UIApplication
    {
        public UIApplication(Application application) { Application = application; }
        public Application Application { get; }
        public UIDocument ActiveUIDocument => Application.ActiveDocument == null ? null : new UIDocument(Application.ActiveDocument);
        public AddInId ActiveAddInId => Session.AddInId;
        /// <summary>
        /// This is always a null handle here, while Revit gives the handle of its main window.
        /// </summary>
        public IntPtr MainWindowHandle => IntPtr.Zero;
        public bool IsValidObject => true;
        public UIDocument OpenAndActivateDocument(string fileName)
        {
            var doc = Application.OpenDocumentFile(fileName);
            Application.ActiveDocument = doc;
            return new UIDocument(doc);
        }
        public void PostCommand(RevitCommandId commandId) => Session.Posted.Enqueue(commandId);
        /// <summary>
        /// Any non-null id counts as postable here, while Revit checks whether the command can be
        /// posted now.
        /// </summary>
        public bool CanPostCommand(RevitCommandId commandId) => commandId != null;
        public DockablePane GetDockablePane(DockablePaneId id) => Pane(id);
        internal static DockablePane Pane(DockablePaneId id) =>
            Session.Panes.TryGetValue(id.Guid, out var p) ? p : throw new Exceptions.InvalidOperationException("The pane is not registered.");
        public List<RibbonPanel> GetRibbonPanels(string tabName) => Session.Panels.Where(p => p.Tab == tabName).ToList();
        public event EventHandler<ViewActivatedEventArgs> ViewActivated { add => Session.ViewActivated += value; remove => Session.ViewActivated -= value; }
        public event EventHandler<IdlingEventArgs> Idling { add => Session.Idling += value; remove => Session.Idling -= value; }
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; }
        public Document Document { get; }
        public UIApplication Application => new UIApplication(Document.Application);
        public Selection.Selection Selection => Selection_.For(Document);
        public View ActiveView
        {
            get => Document.ActiveView;
            set
            {
                var previous = Document.ActiveView;
                Document.ActiveView = value;
                Session.ViewActivated?.Invoke(Application, new ViewActivatedEventArgs(Document, value, previous));
            }
        }
        public View ActiveGraphicalView => ActiveView;
        public bool IsValidObject => Document.IsValidObject;
        /// <summary>
        /// The ids are written to the console, instead of showing the elements in a view as Revit
        /// does.
        /// </summary>
        public void ShowElements(ICollection<ElementId> elementIds) => Console.WriteLine("Shown: " + string.Join(", ", elementIds));
        public void ShowElements(ElementId elementId) => ShowElements(new[] { elementId });
        public void ShowElements(Element element) => ShowElements(new[] { element.Id });
        /// <summary>
        /// This does nothing here, whereas Revit redraws the active view.
        /// </summary>
        public void RefreshActiveView() { }
        /// <summary>
        /// This is always empty here, while Revit lists the open views.
        /// </summary>
        public IList<UIView> GetOpenUIViews() => new List<UIView>();
    }

    public class UIView { internal UIView() { } }

    static class Selection_
    {
        static readonly Dictionary<Document, Selection.Selection> selections = new Dictionary<Document, Selection.Selection>();
        internal static Selection.Selection For(Document doc) => selections.TryGetValue(doc, out var s) ? s : selections[doc] = new Selection.Selection(doc);
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public enum ExternalEventRequest { Accepted, Pending, Denied, TimedOut }

    public class ExternalEvent : IDisposable
    {
        internal readonly IExternalEventHandler Handler;
        ExternalEvent(IExternalEventHandler handler) { Handler = handler; }
        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);
        public bool IsPending => Session.Raised.Contains(this);
        public ExternalEventRequest Raise()
        {
            if (IsPending) return ExternalEventRequest.Pending;
            Session.Raised.Enqueue(this);
            return ExternalEventRequest.Accepted;
        }
        public void Dispose() { }
    }

    public enum PostableCommand { Default, CloseInactiveViews, TypeProperties, Properties, SynchronizeNow, Save, Undo, Redo }

    public class RevitCommandId
    {
        RevitCommandId(string name) { Name = name; }
        public string Name { get; }
        public int Id => Name.GetHashCode();
        public bool HasBinding => false;
        public bool CanHaveBinding => true;
        /// <summary>
        /// Any non-empty name gives an id here, whereas Revit gives null for a name that names no
        /// command.
        /// </summary>
        public static RevitCommandId LookupCommandId(string name) => string.IsNullOrEmpty(name) ? null : new RevitCommandId(name);
        public static RevitCommandId LookupPostableCommandId(PostableCommand command) => new RevitCommandId("ID_" + command.ToString().ToUpperInvariant());
        public override string ToString() => Name;
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class ViewActivatedEventArgs : Autodesk.Revit.DB.Events.RevitAPIEventArgs
    {
        internal ViewActivatedEventArgs(Document document, View current, View previous) { Document = document; CurrentActiveView = current; PreviousActiveView = previous; }
        public Document Document { get; }
        public View CurrentActiveView { get; }
        public View PreviousActiveView { get; }
        public Autodesk.Revit.DB.Events.RevitAPIEventStatus Status => Autodesk.Revit.DB.Events.RevitAPIEventStatus.Succeeded;
    }

    public class IdlingEventArgs : Autodesk.Revit.DB.Events.RevitAPIEventArgs
    {
        internal IdlingEventArgs() { }
        /// <summary>
        /// This does nothing here, whereas in Revit it asks for the next Idling event without
        /// waiting for user input.
        /// </summary>
        public void SetRaiseWithoutDelay() { }
    }
}
