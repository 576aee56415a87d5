using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using JalriTix.Cad.Rme.Params;

namespace JalriTix.Cad.Rme.MEP.Vob
{
    /// <summary>
    /// Keeps the VOB area (RLT_VOB_Fl) of ducts and duct fittings: a duct's perimeter times its length, a
    /// fitting's largest perimeter times its centre-line length (from its reference point to each connector).
    /// </summary>
    public class UpdaterVOBAreaDuct : IUpdater
    {
        private readonly UpdaterId _updaterId;
        private readonly bool _doUpdate;

        public UpdaterVOBAreaDuct(AddInId addInId, bool doUpdate)
        {
            _updaterId = new UpdaterId(addInId, new Guid("0F4C9B52-7D3E-4A61-8E2B-5A9C1D7E3B44"));
            _doUpdate = doUpdate;
        }

        /// <summary>
        /// Runs on added and changed ducts and fittings while the VOB area is switched on (VOB settings).
        /// </summary>
        public void Execute(UpdaterData data)
        {
            if (!_doUpdate || !JALRITIXSettings.VOBArea)
            {
                return;
            }
            ExecuteAreaCalc(data.GetDocument(), data.GetAddedElementIds().Concat(data.GetModifiedElementIds()).ToList());
        }

        /// <summary>
        /// Writes the VOB area of each duct and fitting of the list that has the parameter; needs an open transaction.
        /// </summary>
        public void ExecuteAreaCalc(Document doc, List<ElementId> elementIds)
        {
            foreach (var id in elementIds)
            {
                var element = doc.GetElement(id);
                var vobArea = element?.LookupParameter(SharedParams.m_VOBArea);
                if (vobArea == null || vobArea.IsReadOnly)
                {
                    continue;
                }
                if (element is Duct duct && duct.Location is LocationCurve location)
                {
                    var connector = duct.ConnectorManager.Connectors.Cast<Connector>().FirstOrDefault();
                    if (connector != null)
                    {
                        vobArea.Set(Perimeter(connector) * location.Curve.Length);
                    }
                }
                else if (element is FamilyInstance fitting && fitting.MEPModel != null && fitting.Location is LocationPoint point)
                {
                    var connectors = fitting.MEPModel.ConnectorManager.Connectors.Cast<Connector>().ToList();
                    if (connectors.Count > 0)
                    {
                        vobArea.Set(connectors.Max(Perimeter) * connectors.Sum(c => point.Point.DistanceTo(c.Origin)));
                    }
                }
            }
        }

        private static double Perimeter(Connector connector)
        {
            switch (connector.Shape)
            {
                case ConnectorProfileType.Round:
                    return 2 * Math.PI * connector.Radius;
                case ConnectorProfileType.Oval:
                    // Ramanujan's approximation of the ellipse
                    double a = connector.Width / 2, b = connector.Height / 2;
                    return Math.PI * (3 * (a + b) - Math.Sqrt((3 * a + b) * (a + 3 * b)));
                default:
                    return 2 * (connector.Width + connector.Height);
            }
        }

        public UpdaterId GetUpdaterId() => _updaterId;

        public ChangePriority GetChangePriority() => ChangePriority.MEPAccessoriesFittingsSegmentsWires;

        public string GetUpdaterName() => "VOB area";

        public string GetAdditionalInformation() => "Calculates the VOB area of ducts and duct fittings";
    }
}
