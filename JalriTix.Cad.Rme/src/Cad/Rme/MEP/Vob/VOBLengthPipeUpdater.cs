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
    public class VOBLengthPipeUpdater : VobUpdater
    {
        public VOBLengthPipeUpdater(AddInId id, bool isActive) : base(id, new Guid("5C0E6E1B-2F4A-4C5E-9E1D-3B8A7C2D4F61"), "VOBLengthPipeUpdater", isActive)
        {
        }

        protected override void Calculate(Document doc, List<ElementId> ids) => ExecuteLengthCalc(doc, ids);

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
    }
}
