// Stand-in for Revit's custom export (an export context walks the view's elements) and for copying elements
// between documents with a handler for duplicate type names.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public interface IExportContext
    {
        bool Start();
        /// <summary>
        /// In this stub only Start, Finish, IsCanceled, OnViewBegin, OnViewEnd, OnElementBegin and
        /// OnElementEnd are called, and IncludeGeometricObjects and ShouldStopOnError are ignored.
        /// Revit also walks each element's geometry and calls the instance, link, face, material
        /// and polymesh callbacks.
        /// </summary>
        void Finish();
        bool IsCanceled();
        RenderNodeAction OnViewBegin(ViewNode node);
        void OnViewEnd(ElementId elementId);
        RenderNodeAction OnElementBegin(ElementId elementId);
        void OnElementEnd(ElementId elementId);
        RenderNodeAction OnInstanceBegin(InstanceNode node);
        void OnInstanceEnd(InstanceNode node);
        RenderNodeAction OnLinkBegin(LinkNode node);
        void OnLinkEnd(LinkNode node);
        RenderNodeAction OnFaceBegin(FaceNode node);
        void OnFaceEnd(FaceNode node);
        void OnRPC(RPCNode node);
        void OnLight(LightNode node);
        void OnMaterial(MaterialNode node);
        void OnPolymesh(PolymeshTopology node);
    }

    public abstract class RenderNode { }
    public class ViewNode : RenderNode { internal ViewNode(ElementId viewId) { ViewId = viewId; } public ElementId ViewId { get; } }
    public class InstanceNode : RenderNode { internal InstanceNode() { } public Transform GetTransform() => Transform.Identity; public ElementId GetSymbolId() => ElementId.InvalidElementId; }
    public class LinkNode : RenderNode { internal LinkNode() { } public Transform GetTransform() => Transform.Identity; }
    public class FaceNode : RenderNode { internal FaceNode() { } public Face GetFace() => null; }
    public class RPCNode : RenderNode { internal RPCNode() { } }
    public class LightNode : RenderNode { internal LightNode() { } }
    public class MaterialNode : RenderNode { internal MaterialNode() { } public ElementId MaterialId => ElementId.InvalidElementId; }
    public class PolymeshTopology { internal PolymeshTopology() { } public int NumberOfPoints => 0; public int NumberOfFacets => 0; }

    /// <summary>Walks the model elements of a 3D view and hands each to the context (no tessellated meshes).</summary>
    public class CustomExporter : System.IDisposable
    {
        readonly Document doc; readonly IExportContext context;
        public CustomExporter(Document document, IExportContext context) { doc = document; this.context = context; }
        public bool IncludeGeometricObjects { get; set; }
        public bool ShouldStopOnError { get; set; }
        public void Export(View3D view)
        {
            if (!context.Start()) return;
            if (context.OnViewBegin(new ViewNode(view.Id)) == RenderNodeAction.Proceed)
                foreach (var e in new FilteredElementCollector(doc, view.Id).ToList())
                {
                    if (context.IsCanceled()) break;
                    if (context.OnElementBegin(e.Id) == RenderNodeAction.Proceed) context.OnElementEnd(e.Id);
                }
            context.OnViewEnd(view.Id);
            context.Finish();
        }
        public void Dispose() { }
    }

    public interface IDuplicateTypeNamesHandler
    {
        DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args);
    }

    public class DuplicateTypeNamesHandlerArgs
    {
        internal DuplicateTypeNamesHandlerArgs(Document doc, ICollection<ElementId> ids) { Document = doc; typeIds = ids; }
        readonly ICollection<ElementId> typeIds;
        public Document Document { get; }
        public ICollection<ElementId> GetTypeIds() => typeIds;
    }

    public class CopyPasteOptions
    {
        IDuplicateTypeNamesHandler handler;
        public void SetDuplicateTypeNamesHandler(IDuplicateTypeNamesHandler handler) => this.handler = handler;
        public IDuplicateTypeNamesHandler GetDuplicateTypeNamesHandler() => handler;
    }

    public static class ElementTransformUtils
    {
        public static ICollection<ElementId> CopyElement(Document document, ElementId elementToCopy, XYZ translation)
        {
            document.CheckModifiable();
            var copy = document.CopyElement(document.GetElement(elementToCopy));
            copy.Location?.Move(translation);
            return new List<ElementId> { copy.Id };
        }
        public static void MoveElement(Document document, ElementId elementToMove, XYZ translation)
        {
            document.CheckModifiable();
            var e = document.GetElement(elementToMove);
            e.Location?.Move(translation);
            document.Changed(e, null);
        }
        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)
        {
            document.CheckModifiable();
            var e = document.GetElement(elementToRotate);
            e.Location?.Rotate(axis, angle);
            document.Changed(e, null);
        }
        /// <summary>Copies elements into another document; types whose names exist there are kept as the handler says.</summary>
        public static ICollection<ElementId> CopyElements(Document sourceDocument, ICollection<ElementId> elementsToCopy, Document destinationDocument, Transform transform, CopyPasteOptions options)
        {
            destinationDocument.CheckModifiable();
            var ids = new List<ElementId>();
            var clashes = elementsToCopy.Select(sourceDocument.GetElement).OfType<ElementType>()
                .Where(t => destinationDocument.elements.Values.OfType<ElementType>().Any(d => d.Name == t.Name && d.GetType() == t.GetType())).Select(t => t.Id).ToList();
            if (clashes.Count > 0 && options?.GetDuplicateTypeNamesHandler()?.OnDuplicateTypeNamesFound(new DuplicateTypeNamesHandlerArgs(destinationDocument, clashes)) == DuplicateTypeAction.Abort)
                throw new Exceptions.InvalidOperationException("The copy was aborted on duplicate type names.");
            foreach (var id in elementsToCopy.Where(i => !clashes.Contains(i)))
                ids.Add(destinationDocument.CopyElement(sourceDocument.GetElement(id)).Id);
            return ids;
        }
    }
}
