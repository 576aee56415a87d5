/*
 * Sets up a Revit custom export over a document, using an export context whose callbacks accept
 * every node and record nothing.
 */
using Autodesk.Revit.DB;

namespace JalriTix.Cad.Rme.Utils
{
    public class DirectXExporter
    {
        /// <summary>
        /// Pairs a fresh context with a CustomExporter for doc, and tells it to include geometric
        /// objects and to keep going after errors.
        /// </summary>
        public static void DirectXExportContext(Document doc)
        {
            var myContext = new DirectXExportContext();

            var CustomExporter = new CustomExporter(doc, myContext);
            CustomExporter.IncludeGeometricObjects = true;
            CustomExporter.ShouldStopOnError = false;
        }
    }

    /// <summary>
    /// Start returns true so the export can begin, and IsCanceled always returns false. Each Begin
    /// callback returns Proceed, so the walk descends into every element, instance, link, face and
    /// view. The remaining callbacks have empty bodies.
    /// </summary>
    public class DirectXExportContext : IExportContext
    {
        public void Finish()
        {

        }

        public bool IsCanceled()
        {
            return false;
        }

        public RenderNodeAction OnElementBegin(ElementId elementId)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnElementEnd(ElementId elementId)
        {
        }

        public RenderNodeAction OnFaceBegin(FaceNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnFaceEnd(FaceNode node)
        {
        }

        public RenderNodeAction OnInstanceBegin(InstanceNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnInstanceEnd(InstanceNode node)
        {
        }

        public void OnLight(LightNode node)
        {
        }

        public RenderNodeAction OnLinkBegin(LinkNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnLinkEnd(LinkNode node)
        {
        }

        public void OnMaterial(MaterialNode node)
        {
        }

        /// <summary>
        /// Mesh data arrives here during an export, and nothing is kept from it.
        /// </summary>
        public void OnPolymesh(PolymeshTopology node)
        {
        }

        public void OnRPC(RPCNode node)
        {
        }

        public RenderNodeAction OnViewBegin(ViewNode node)
        {
            return RenderNodeAction.Proceed;
        }

        public void OnViewEnd(ElementId elementId)
        {
        }

        public bool Start()
        {
            return true;
        }
    }


}
