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
    public class UpdaterVOBAreaDuct : IUpdater
    {
        private const string _name = "UpdaterVOBAreaDuct";
        private static readonly Guid updaterGuid = new Guid("8D3B1F2A-6E47-4B0C-A9F5-1C2E3D4B5A69");
        private readonly UpdaterId _updaterId;
        private readonly bool _isActive;

        public UpdaterVOBAreaDuct(AddInId id, bool isActive)
        {
            _updaterId = new UpdaterId(id, updaterGuid);
            _isActive = isActive;
        }

        public void Execute(UpdaterData data)
        {
            if (_isActive)
            {
                ExecuteAreaCalc(data.GetDocument(), data.GetAddedElementIds().Concat(data.GetModifiedElementIds()).ToList());
            }
        }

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

        public string GetAdditionalInformation() => _name;

        public ChangePriority GetChangePriority() => ChangePriority.MEPFixtures;

        public UpdaterId GetUpdaterId() => _updaterId;

        public string GetUpdaterName() => _name;
    }
}
