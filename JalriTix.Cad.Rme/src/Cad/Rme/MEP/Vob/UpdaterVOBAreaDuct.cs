using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using JalriTix.Cad.Rme.Params;

namespace JalriTix.Cad.Rme.MEP.Vob
{
    /// <summary>
    /// Dynamic model updater writing the VOB area (RLT_VOB_Fl) of added and changed ducts and duct
    /// fittings: the duct's outer surface, perimeter times axis length; a fitting's largest
    /// connector perimeter times the sum of its connectors' distances from its insertion point.
    /// </summary>
    public class UpdaterVOBAreaDuct : VobUpdater
    {
        public UpdaterVOBAreaDuct(AddInId id, bool isActive) : base(id, new Guid("8D3B1F2A-6E47-4B0C-A9F5-1C2E3D4B5A69"), "UpdaterVOBAreaDuct", isActive)
        {
        }

        protected override void Calculate(Document doc, List<ElementId> ids) => ExecuteAreaCalc(doc, ids);

        /// <summary>
        /// Writes the area into each element that has the parameter; the caller has a transaction
        /// open.
        /// </summary>
        public void ExecuteAreaCalc(Document doc, List<ElementId> ids)
        {
            foreach (ElementId id in ids)
            {
                Element element = doc.GetElement(id);
                Parameter vobArea = element?.LookupParameter(SharedParams.m_VOBArea);
                if (vobArea == null || vobArea.IsReadOnly)
                {
                    continue;
                }

                if (element is MEPCurve duct && element.Location is LocationCurve location)
                {
                    Connector end = duct.ConnectorManager.Connectors.Cast<Connector>().FirstOrDefault();
                    if (end != null)
                    {
                        vobArea.Set(Perimeter(end) * location.Curve.Length);
                    }
                }
                else if (element is FamilyInstance fitting && fitting.MEPModel != null && fitting.Location is LocationPoint point)
                {
                    List<Connector> connectors = fitting.MEPModel.ConnectorManager.Connectors.Cast<Connector>().ToList();
                    if (connectors.Count > 0)
                    {
                        vobArea.Set(connectors.Max(Perimeter) * connectors.Sum(c => c.Origin.DistanceTo(point.Point)));
                    }
                }
            }
        }

        private static double Perimeter(Connector connector)
        {
            return connector.Shape == ConnectorProfileType.Round ? 2 * Math.PI * connector.Radius : 2 * (connector.Width + connector.Height);
        }
    }
}
