// Stand-in for Revit's application: the open documents, the shared-parameter file setting, the language, and the
// application-level events the host program raises (documents opened, created, closing, changed, saving).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        internal static Application Current;
        internal readonly List<Document> documents = new List<Document>();
        public Application() { Current = this; Create = new Creation.Application(); }

        public Creation.Application Create { get; }
        /// <summary>
        /// The version strings are fixed to one release here, whatever program runs the add-in,
        /// where Revit reports its own running version.
        /// </summary>
        public string VersionNumber => "2021";
        public string VersionName => "Autodesk Revit 2021";
        public string VersionBuild => "21.0.0.0";
        public string SubVersionNumber => "2021.0";
        public string Username { get; set; } = Environment.UserName;
        public LanguageType Language { get; set; } = LanguageType.English_USA;
        public ProductType Product => ProductType.Revit;
        public string SharedParametersFilename { get; set; } = "";
        /// <summary>
        /// The user data folder is the system temp folder in this stub, unlike Revit, which gives
        /// the user's own Revit data folder.
        /// </summary>
        public string CurrentUsersDataFolderPath => System.IO.Path.GetTempPath();
        public DocumentSet Documents => new DocumentSet(documents);
        public bool IsValidObject => true;

        /// <summary>The document the host program made active.</summary>
        internal Document ActiveDocument { get; set; }

        public DefinitionFile OpenSharedParameterFile()
        {
            if (string.IsNullOrEmpty(SharedParametersFilename) || !System.IO.File.Exists(SharedParametersFilename)) return null;
            return new DefinitionFile(SharedParametersFilename);
        }

        public Document OpenDocumentFile(string fileName)
        {
            var existing = documents.FirstOrDefault(d => string.Equals(d.PathName, System.IO.Path.GetFullPath(fileName), StringComparison.OrdinalIgnoreCase));
            if (existing != null) return existing;
            var doc = DocumentFile.Read(this, fileName);
            documents.Add(doc);
            ActiveDocument = doc;
            DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs(doc));
            return doc;
        }
        public Document NewProjectDocument(UnitSystem unitSystem)
        {
            var doc = new Document(this) { units = new Units(unitSystem) };
            doc.EnsureProjectInfo();
            documents.Add(doc);
            ActiveDocument = doc;
            DocumentCreated?.Invoke(this, new DocumentCreatedEventArgs(doc));
            return doc;
        }
        /// <summary>
        /// A template file that does not exist gives a blank metric project here, where Revit
        /// throws for a missing template.
        /// </summary>
        public Document NewProjectDocument(string templateFileName) =>
            templateFileName != null && System.IO.File.Exists(templateFileName) ? NewFromTemplate(templateFileName) : NewProjectDocument(UnitSystem.Metric);
        Document NewFromTemplate(string file)
        {
            var doc = DocumentFile.Read(this, file);
            doc.PathName = ""; doc.Title = "Project" + (documents.Count + 1);
            documents.Add(doc);
            DocumentCreated?.Invoke(this, new DocumentCreatedEventArgs(doc));
            return doc;
        }

        internal void Close(Document doc)
        {
            DocumentClosing?.Invoke(this, new DocumentClosingEventArgs(doc));
            documents.Remove(doc);
            if (ActiveDocument == doc) ActiveDocument = documents.FirstOrDefault();
            DocumentClosed?.Invoke(this, new DocumentClosedEventArgs(doc));
        }
        internal void RaiseDocumentChanged(DocumentChangedEventArgs args) => DocumentChanged?.Invoke(this, args);
        internal void RaiseSaving(Document doc) => DocumentSaving?.Invoke(this, new DocumentSavingEventArgs(doc));

        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;
        public event EventHandler<DocumentClosedEventArgs> DocumentClosed;
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;
        public event EventHandler<DocumentSavingEventArgs> DocumentSaving;
        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized;
        public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing;
        internal void RaiseInitialized() => ApplicationInitialized?.Invoke(this, new ApplicationInitializedEventArgs());
    }

    /// <summary>The application as an add-in sees it while Revit starts up: the same events and settings.</summary>
    public class ControlledApplication
    {
        internal ControlledApplication(Application app) { Application = app; }
        internal Application Application { get; }
        public string VersionNumber => Application.VersionNumber;
        public string VersionName => Application.VersionName;
        public string VersionBuild => Application.VersionBuild;
        public LanguageType Language => Application.Language;
        public string SharedParametersFilename { get => Application.SharedParametersFilename; set => Application.SharedParametersFilename = value; }
        public Creation.Application Create => Application.Create;
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened { add => Application.DocumentOpened += value; remove => Application.DocumentOpened -= value; }
        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated { add => Application.DocumentCreated += value; remove => Application.DocumentCreated -= value; }
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing { add => Application.DocumentClosing += value; remove => Application.DocumentClosing -= value; }
        public event EventHandler<DocumentClosedEventArgs> DocumentClosed { add => Application.DocumentClosed += value; remove => Application.DocumentClosed -= value; }
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged { add => Application.DocumentChanged += value; remove => Application.DocumentChanged -= value; }
        public event EventHandler<DocumentSavingEventArgs> DocumentSaving { add => Application.DocumentSaving += value; remove => Application.DocumentSaving -= value; }
        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized { add => Application.ApplicationInitialized += value; remove => Application.ApplicationInitialized -= value; }
        public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing { add => Application.FailuresProcessing += value; remove => Application.FailuresProcessing -= value; }
        internal static ControlledApplication Of(Application app) => new ControlledApplication(app);
        internal void RaiseApplicationInitialized() => Application.RaiseInitialized();
    }

    public enum ProductType { Unknown, Revit, MEP, Structure, Architecture, LT }

    public class DocumentSet : IEnumerable<Document>
    {
        readonly List<Document> items;
        internal DocumentSet(List<Document> items) { this.items = items.ToList(); }
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public bool Contains(Document d) => items.Contains(d);
        public IEnumerator<Document> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Autodesk.Revit.DB.Events
{
    /// <summary>
    /// Cancellable is false for every event here, including the closing and saving events that
    /// Revit lets handlers cancel.
    /// </summary>
    public class RevitAPIEventArgs : EventArgs { public bool Cancellable => false; }
    public class RevitAPIPreDocEventArgs : RevitAPIEventArgs
    {
        internal RevitAPIPreDocEventArgs(Document doc) { Document = doc; }
        public Document Document { get; }
        /// <summary>
        /// Cancel only returns false here and stops nothing, so the close or save still goes ahead,
        /// unlike Revit, which cancels a cancellable event.
        /// </summary>
        public bool Cancel() => false;
    }
    public class RevitAPIPostDocEventArgs : RevitAPIEventArgs
    {
        internal RevitAPIPostDocEventArgs(Document doc) { Document = doc; }
        public Document Document { get; }
        /// <summary>
        /// Status always reads Succeeded here, even where Revit would report a failed or cancelled
        /// operation.
        /// </summary>
        public RevitAPIEventStatus Status => RevitAPIEventStatus.Succeeded;
    }
    public enum RevitAPIEventStatus { Failed = -1, Succeeded, Cancelled }
    public class DocumentOpenedEventArgs : RevitAPIPostDocEventArgs { internal DocumentOpenedEventArgs(Document d) : base(d) { } }
    public class DocumentCreatedEventArgs : RevitAPIPostDocEventArgs { internal DocumentCreatedEventArgs(Document d) : base(d) { } }
    public class DocumentClosingEventArgs : RevitAPIPreDocEventArgs { internal DocumentClosingEventArgs(Document d) : base(d) { } }
    public class DocumentClosedEventArgs : RevitAPIEventArgs
    {
        internal DocumentClosedEventArgs(Document d) { DocumentId = d.GetHashCode(); }
        public int DocumentId { get; }
    }
    public class DocumentSavingEventArgs : RevitAPIPreDocEventArgs { internal DocumentSavingEventArgs(Document d) : base(d) { } }
    public class ApplicationInitializedEventArgs : RevitAPIEventArgs { internal ApplicationInitializedEventArgs() { } }
    public class FailuresProcessingEventArgs : RevitAPIEventArgs
    {
        internal FailuresProcessingEventArgs() { }
        public FailuresAccessor GetFailuresAccessor() => new FailuresAccessor();
        /// <summary>
        /// The result a handler sets is ignored here, unlike Revit, which acts on it when it
        /// resolves failures.
        /// </summary>
        public void SetProcessingResult(FailureProcessingResult result) { }
    }
    public class DocumentChangedEventArgs : RevitAPIEventArgs
    {
        readonly Document doc; readonly List<ElementId> added, modified, deleted; readonly string name;
        internal DocumentChangedEventArgs(Document doc, List<ElementId> added, List<ElementId> modified, List<ElementId> deleted, string name)
        {
            this.doc = doc; this.added = added; this.modified = modified; this.deleted = deleted; this.name = name;
        }
        public Document GetDocument() => doc;
        public ICollection<ElementId> GetAddedElementIds() => added;
        public ICollection<ElementId> GetModifiedElementIds() => modified;
        public ICollection<ElementId> GetDeletedElementIds() => deleted;
        public IList<string> GetTransactionNames() => new List<string> { name };
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public class Application
    {
        internal Application() { }
        public CategorySet NewCategorySet() => new CategorySet();
        public InstanceBinding NewInstanceBinding(CategorySet categorySet) => new InstanceBinding(categorySet);
        public TypeBinding NewTypeBinding(CategorySet categorySet) => new TypeBinding(categorySet);
        public XYZ NewXYZ(double x, double y, double z) => new XYZ(x, y, z);
        public ElementSet NewElementSet() => new ElementSet();
    }

    /// <summary>Creation of model elements: family instances placed on a level (their connectors where the symbol has them).</summary>
    public class Document
    {
        readonly DB.Document doc;
        internal Document(DB.Document doc) { this.doc = doc; }
        /// <summary>
        /// Every overload here ignores the structural type, so a beam or column placed this way
        /// gets no structural behaviour, unlike in Revit.
        /// </summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, DB.Structure.StructuralType structuralType) =>
            Place(location, symbol, level?.Id, null);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, DB.Structure.StructuralType structuralType) => Place(location, symbol, null, null);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, DB.Structure.StructuralType structuralType) => Place(location, symbol, level?.Id, host);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, DB.Structure.StructuralType structuralType) => Place(location, symbol, host?.LevelId, host);
        /// <summary>
        /// The reference direction is dropped here, so the instance is not turned to it as Revit
        /// would turn it.
        /// </summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, XYZ referenceDirection, Element host, DB.Structure.StructuralType structuralType) => Place(location, symbol, host?.LevelId, host);
        public FamilyInstance NewFamilyInstance(Line line, FamilySymbol symbol, Level level, DB.Structure.StructuralType structuralType)
        {
            var fi = Place(line.GetEndPoint(0), symbol, level?.Id, null);
            fi.Location = new LocationCurve(line);
            return fi;
        }
        FamilyInstance Place(XYZ location, FamilySymbol symbol, ElementId level, Element host)
        {
            doc.CheckModifiable();
            if (!symbol.IsActive) throw new Exceptions.ArgumentException("The symbol is not active.");
            var fi = new FamilyInstance { Category = symbol.Category, typeId = symbol.Id, LevelId = level ?? ElementId.InvalidElementId, Location = new LocationPoint(location), hostId = host?.Id ?? ElementId.InvalidElementId };
            fi.name = symbol.Name;
            doc.AddElement(fi);
            return fi;
        }
        public FamilyInstance NewUnionFitting(Connector connector1, Connector connector2) => NewFitting(connector1.Origin, PartType.Union);
        public FamilyInstance NewElbowFitting(Connector connector1, Connector connector2) => NewFitting(connector1.Origin, PartType.Elbow);
        public FamilyInstance NewTransitionFitting(Connector connector1, Connector connector2) => NewFitting(connector1.Origin, PartType.Transition);
        public FamilyInstance NewTeeFitting(Connector connector1, Connector connector2, Connector connector3) => NewFitting(connector1.Origin, PartType.Tee);
        /// <summary>
        /// Fittings here get the first connector's origin, a part type and two opposed connectors,
        /// but no family type or link to the given connectors, unlike Revit, which picks the
        /// fitting from routing preferences and connects it.
        /// </summary>
        FamilyInstance NewFitting(XYZ at, PartType type)
        {
            doc.CheckModifiable();
            var fi = new FamilyInstance { Location = new LocationPoint(at), partType = type };
            doc.AddElement(fi);
            fi.connectorPoints.Add((at, XYZ.BasisX, "")); fi.connectorPoints.Add((at, -XYZ.BasisX, ""));
            return fi;
        }
        public Group NewGroup(ICollection<ElementId> elementIds)
        {
            doc.CheckModifiable();
            var g = (Group)doc.AddElement(new Group());
            foreach (var id in elementIds) if (doc.GetElement(id) is Element e) e.GroupId = g.Id;
            return g;
        }
    }

    public class FamilyItemFactory
    {
        readonly DB.Document doc;
        internal FamilyItemFactory(DB.Document doc) { this.doc = doc; }
    }
}

namespace Autodesk.Revit.DB
{
    public class Group : Element
    {
        internal Group() { }
        public IList<ElementId> GetMemberIds() => Document.elements.Values.Where(e => e.GroupId == Id).Select(e => e.Id).ToList();
    }
}
