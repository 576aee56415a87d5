/*
 * Collects the ids of the elements joined to a Revit MEP curve, an MEP family instance or a
 * fabrication part by walking each connector's references.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace JalriTix.Cad.Rme.Utils
{
    public static class MepUtils
    {
        /// <summary>
        /// The elements joined to the element's connectors (fittings, other segments, systems), each once.
        /// </summary>
        public static ISet<ElementId> GetConnectedElementIds(Element element)
        {
            var ids = new HashSet<ElementId>();
            // Picks the connector set by element kind; any other element, or an instance without
            // an MEP model, gives null and an empty result.
            var connectors = element is MEPCurve curve ? curve.ConnectorManager.Connectors
                : element is FamilyInstance instance && instance.MEPModel != null ? instance.MEPModel.ConnectorManager.Connectors
                : (element as FabricationPart)?.ConnectorManager.Connectors;
            if (connectors == null)
            {
                return ids;
            }
            foreach (Connector connector in connectors)
            {
                foreach (Connector other in connector.AllRefs)
                {
                    // The element's own id is skipped, and the HashSet keeps an owner reached
                    // through several connectors only once.
                    if (other.Owner.Id != element.Id)
                    {
                        ids.Add(other.Owner.Id);
                    }
                }
            }
            return ids;
        }
    }
}
