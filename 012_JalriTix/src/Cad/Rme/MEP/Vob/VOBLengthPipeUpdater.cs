using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using JalriTix.Cad.Rme.Params;

namespace JalriTix.Cad.Rme.MEP.Vob
{
    /// <summary>
    /// Keeps the VOB length (ALG_VOBLength) of pipes and ducts: the segment's length measured on through the
    /// fittings at its ends to their reference points (location points).
    /// </summary>
    public class VOBLengthPipeUpdater : IUpdater
    {
        private readonly UpdaterId _updaterId;
        private readonly bool _doUpdate;

        public VOBLengthPipeUpdater(AddInId addInId, bool doUpdate)
        {
            _updaterId = new UpdaterId(addInId, new Guid("6A1E1F3C-2B0D-4E58-9D7A-3C1B5E0F7A21"));
            _doUpdate = doUpdate;
        }

        /// <summary>
        /// Runs on added and changed pipes and ducts while the VOB length is switched on (VOB settings).
        /// </summary>
        public void Execute(UpdaterData data)
        {
            if (!_doUpdate || !JALRITIXSettings.VOBLength)
            {
                return;
            }
            ExecuteLengthCalc(data.GetDocument(), data.GetAddedElementIds().Concat(data.GetModifiedElementIds()).ToList());
        }

        /// <summary>
        /// Writes the VOB length of each pipe and duct of the list that has the parameter; needs an open transaction.
        /// </summary>
        public void ExecuteLengthCalc(Document doc, List<ElementId> elementIds)
        {
            foreach (var id in elementIds)
            {
                var curve = doc.GetElement(id) as MEPCurve;
                var vobLength = curve?.LookupParameter(SharedParams.m_VOBLength);
                if (vobLength == null || vobLength.IsReadOnly || !(curve.Location is LocationCurve location))
                {
                    continue;
                }
                double length = location.Curve.Length;
                foreach (Connector connector in curve.ConnectorManager.Connectors)
                {
                    // the fitting joined at this end, measured from the end to its reference point
                    var fitting = connector.AllRefs.Cast<Connector>().Select(c => c.Owner).OfType<FamilyInstance>().FirstOrDefault();
                    if (fitting?.Location is LocationPoint point)
                    {
                        length += point.Point.DistanceTo(connector.Origin);
                    }
                }
                vobLength.Set(length);
            }
        }

        public UpdaterId GetUpdaterId() => _updaterId;

        public ChangePriority GetChangePriority() => ChangePriority.MEPAccessoriesFittingsSegmentsWires;

        public string GetUpdaterName() => "VOB length";

        public string GetAdditionalInformation() => "Calculates the VOB length of pipes and ducts";
    }
}
