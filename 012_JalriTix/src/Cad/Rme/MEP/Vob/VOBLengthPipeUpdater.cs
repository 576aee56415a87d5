using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using JalriTix.Cad.Rme.Params;

namespace JalriTix.Cad.Rme.MEP.Vob
{
    /// <summary>
    /// Dynamic model updater writing the VOB length (ALG_VOBLength) of added and changed pipes and
    /// ducts: the length of the element's axis, up to the insertion points of the fittings at its ends.
    /// </summary>
    public class VOBLengthPipeUpdater : IUpdater
    {
        private const string _name = "VOBLengthPipeUpdater";
        private static readonly Guid updaterGuid = new Guid("5C0E6E1B-2F4A-4C5E-9E1D-3B8A7C2D4F61");
        private readonly UpdaterId _updaterId;
        private readonly bool _isActive;

        public VOBLengthPipeUpdater(AddInId id, bool isActive)
        {
            _updaterId = new UpdaterId(id, updaterGuid);
            _isActive = isActive;
        }

        public void Execute(UpdaterData data)
        {
            if (_isActive)
            {
                ExecuteLengthCalc(data.GetDocument(), data.GetAddedElementIds().Concat(data.GetModifiedElementIds()).ToList());
            }
        }

        /// <summary>
        /// Writes the length into each element that has a location curve and the parameter; the
        /// caller has a transaction open.
        /// </summary>
        public void ExecuteLengthCalc(Document doc, List<ElementId> ids)
        {
            foreach (ElementId id in ids)
            {
                Element element = doc.GetElement(id);
                Parameter vobLength = element?.LookupParameter(SharedParams.m_VOBLength);
                if (vobLength != null && !vobLength.IsReadOnly && element.Location is LocationCurve location)
                {
                    double length = location.Curve.Length;
                    // on through the fitting at each end to its insertion point, as the VOB tree does
                    foreach (Connector end in ((MEPCurve)element).ConnectorManager.Connectors)
                    {
                        if (end.AllRefs.Cast<Connector>().Select(c => c.Owner).OfType<FamilyInstance>().FirstOrDefault()?.Location is LocationPoint fitting)
                        {
                            length += fitting.Point.DistanceTo(end.Origin);
                        }
                    }
                    vobLength.Set(length);
                }
            }
        }

        public string GetAdditionalInformation() => _name;

        public ChangePriority GetChangePriority() => ChangePriority.MEPFixtures;

        public UpdaterId GetUpdaterId() => _updaterId;

        public string GetUpdaterName() => _name;
    }
}
