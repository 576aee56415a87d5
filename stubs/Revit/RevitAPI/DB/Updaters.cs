// Stand-in for Revit's dynamic model update: updaters registered with their triggers (an element filter and a change
// type) run when the outermost transaction that changed matching elements commits, inside that transaction.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public interface IUpdater
    {
        void Execute(UpdaterData data);
        UpdaterId GetUpdaterId();
        ChangePriority GetChangePriority();
        string GetUpdaterName();
        string GetAdditionalInformation();
    }

    public class AddInId
    {
        public AddInId(Guid guid) { Guid = guid; }
        Guid Guid { get; }
        public Guid GetGUID() => Guid;
        public override bool Equals(object obj) => obj is AddInId a && a.Guid == Guid;
        public override int GetHashCode() => Guid.GetHashCode();
    }

    public class UpdaterId
    {
        public UpdaterId(AddInId addInId, Guid updaterGuid) { AddInId = addInId; Guid = updaterGuid; }
        AddInId AddInId { get; }
        Guid Guid { get; }
        public AddInId GetAddInId() => AddInId;
        public Guid GetGUID() => Guid;
        public override bool Equals(object obj) => obj is UpdaterId u && u.Guid == Guid && Equals(u.AddInId, AddInId);
        public override int GetHashCode() => Guid.GetHashCode();
    }

    public class ChangeType
    {
        internal enum Kind { Any, Addition, Deletion, Geometry, Parameter }
        internal Kind kind; internal string parameterName; internal ElementId parameterId;
        ChangeType(Kind kind) { this.kind = kind; }
        public static ChangeType ConcatenateChangeTypes(ChangeType a, ChangeType b) => new ChangeType(Kind.Any) { parts = new[] { a, b } };
        internal ChangeType[] parts;

        /// <summary>Whether this change kind took place on the element in the document's open transaction.</summary>
        internal bool Matches(Document doc, ElementId id)
        {
            if (parts != null) return parts.Any(p => p.Matches(doc, id));
            switch (kind)
            {
                case Kind.Addition: return doc.added.Contains(id);
                case Kind.Deletion: return doc.deleted.Contains(id);
                case Kind.Geometry: return doc.modified.Contains(id);
                case Kind.Parameter:
                    if (!doc.changedParameters.TryGetValue(id, out var names)) return false;
                    string name = parameterName ?? (parameterId != null && parameterId.IntegerValue < 0 ? BuiltIns.Get((BuiltInParameter)parameterId.IntegerValue).Name : doc.ParameterBindings.NameOf(parameterId));
                    return name != null && names.Contains(name);
                default: return doc.added.Contains(id) || doc.modified.Contains(id) || doc.deleted.Contains(id);
            }
        }
        internal static ChangeType Of(Kind kind) => new ChangeType(kind);
    }

    public class UpdaterData
    {
        readonly Document document;
        readonly List<ElementId> addedIds, modifiedIds, deletedIds;
        internal UpdaterData(Document document, List<ElementId> added, List<ElementId> modified, List<ElementId> deleted)
        {
            this.document = document; addedIds = added; modifiedIds = modified; deletedIds = deleted;
        }
        public Document GetDocument() => document;
        public ICollection<ElementId> GetAddedElementIds() => addedIds;
        public ICollection<ElementId> GetModifiedElementIds() => modifiedIds;
        public ICollection<ElementId> GetDeletedElementIds() => deletedIds;
        public bool IsChangeTriggered(ElementId id, ChangeType changeType) => changeType.Matches(document, id);
    }

    public static class UpdaterRegistry
    {
        class Registration
        {
            public IUpdater Updater; public Document Document; public bool Enabled = true; public bool Optional;
            public readonly List<(Document doc, ElementFilter filter, IList<ElementId> ids, ChangeType change)> Triggers = new List<(Document, ElementFilter, IList<ElementId>, ChangeType)>();
        }
        static readonly List<Registration> registrations = new List<Registration>();

        static Registration Find(UpdaterId id) => registrations.FirstOrDefault(r => r.Updater.GetUpdaterId().Equals(id));

        public static void RegisterUpdater(IUpdater updater) => RegisterUpdater(updater, false);
        public static void RegisterUpdater(IUpdater updater, bool isOptional) => Register(updater, null, isOptional);
        public static void RegisterUpdater(IUpdater updater, Document document) => Register(updater, document, false);
        public static void RegisterUpdater(IUpdater updater, Document document, bool isOptional) => Register(updater, document, isOptional);
        static void Register(IUpdater updater, Document document, bool optional)
        {
            if (Find(updater.GetUpdaterId()) != null) throw new Exceptions.ArgumentException("The updater " + updater.GetUpdaterName() + " is already registered.");
            registrations.Add(new Registration { Updater = updater, Document = document, Optional = optional });
        }
        public static void UnregisterUpdater(UpdaterId id) => registrations.Remove(Find(id));
        /// <summary>
        /// The document is ignored and the updater's whole registration is removed, whereas Revit
        /// unregisters it for that document only.
        /// </summary>
        public static void UnregisterUpdater(UpdaterId id, Document document) => registrations.Remove(Find(id));
        public static bool IsUpdaterRegistered(UpdaterId id) => Find(id) != null;
        /// <summary>
        /// The document is ignored and this reports whether the updater is registered at all,
        /// unlike Revit, which asks about that document.
        /// </summary>
        public static bool IsUpdaterRegistered(UpdaterId id, Document document) => Find(id) != null;
        public static bool IsUpdaterEnabled(UpdaterId id) => Find(id)?.Enabled ?? false;
        public static void EnableUpdater(UpdaterId id) => Get(id).Enabled = true;
        public static void DisableUpdater(UpdaterId id) => Get(id).Enabled = false;
        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change) => Get(id).Triggers.Add((null, filter, null, change));
        public static void AddTrigger(UpdaterId id, Document document, ElementFilter filter, ChangeType change) => Get(id).Triggers.Add((document, filter, null, change));
        public static void AddTrigger(UpdaterId id, Document document, ICollection<ElementId> elements, ChangeType change) => Get(id).Triggers.Add((document, null, elements.ToList(), change));
        public static void RemoveAllTriggers(UpdaterId id) => Get(id).Triggers.Clear();
        public static void RemoveDocumentTriggers(UpdaterId id, Document document) => Get(id).Triggers.RemoveAll(t => t.doc == document);
        public static IList<UpdaterInfo> GetRegisteredUpdaterInfos() => registrations.Select(r => new UpdaterInfo(r.Updater.GetUpdaterName(), r.Updater.GetAdditionalInformation())).ToList();

        static Registration Get(UpdaterId id) => Find(id) ?? throw new Exceptions.ArgumentException("The updater is not registered.");

        /// <summary>Runs each enabled updater whose triggers match the changes of the document's open transaction.</summary>
        internal static void Run(Document doc)
        {
            // Updaters run in registration order and GetChangePriority is never called, while
            // Revit orders updaters by their change priority.
            foreach (var r in registrations.ToList())
            {
                if (!r.Enabled || r.Document != null && r.Document != doc) continue;
                var add = new List<ElementId>(); var mod = new List<ElementId>(); var del = new List<ElementId>();
                foreach (var t in r.Triggers.Where(t => t.doc == null || t.doc == doc))
                {
                    foreach (var id in doc.added.Concat(doc.modified).Concat(doc.deleted).ToList())
                    {
                        var e = doc.GetElement(id);
                        bool passes = t.ids != null ? t.ids.Contains(id) : e == null ? t.change.kind == ChangeType.Kind.Deletion || t.change.kind == ChangeType.Kind.Any : t.filter == null || t.filter.PassesFilter(e);
                        if (!passes || !t.change.Matches(doc, id)) continue;
                        var list = doc.added.Contains(id) ? add : doc.deleted.Contains(id) ? del : mod;
                        if (!list.Contains(id)) list.Add(id);
                    }
                }
                if (add.Count + mod.Count + del.Count > 0) r.Updater.Execute(new UpdaterData(doc, add, mod, del));
            }
        }
    }

    public class UpdaterInfo
    {
        internal UpdaterInfo(string name, string info) { UpdaterName = name; AdditionalInformation = info; }
        public string UpdaterName { get; }
        public string AdditionalInformation { get; }
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        public static ChangeType GetChangeTypeAny() => ChangeType.Of(ChangeType.Kind.Any);
        public static ChangeType GetChangeTypeElementAddition() => ChangeType.Of(ChangeType.Kind.Addition);
        public static ChangeType GetChangeTypeElementDeletion() => ChangeType.Of(ChangeType.Kind.Deletion);
        public static ChangeType GetChangeTypeGeometry() => ChangeType.Of(ChangeType.Kind.Geometry);
        public static ChangeType GetChangeTypeParameter(ElementId parameterId) { var c = ChangeType.Of(ChangeType.Kind.Parameter); c.parameterId = parameterId; return c; }
        public static ChangeType GetChangeTypeParameter(Parameter parameter) { var c = ChangeType.Of(ChangeType.Kind.Parameter); c.parameterName = parameter.Definition.Name; return c; }
    }
}
