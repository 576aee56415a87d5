// Stand-in for Revit's breaking of a duct or pipe in two (MechanicalUtils, PlumbingUtils): the curve keeps its part
// from its start to the break point, and a copy of it (type, size, system, parameters) takes the rest.

namespace Autodesk.Revit.DB
{
    public abstract partial class MEPCurve
    {
        internal static ElementId Break(Document document, ElementId curveId, XYZ ptBreak)
        {
            document.CheckModifiable();
            var curve = document.GetElement(curveId) as MEPCurve;
            var line = (curve?.Location as LocationCurve)?.Curve;
            if (line == null) throw new Exceptions.ArgumentException("The element is not a duct or pipe.");
            XYZ a = line.GetEndPoint(0), b = line.GetEndPoint(1);
            var copy = (MEPCurve)document.CopyElement(curve);
            ((LocationCurve)curve.Location).Curve = Line.CreateBound(a, ptBreak);
            ((LocationCurve)copy.Location).Curve = Line.CreateBound(ptBreak, b);
            curve.Compute(); copy.Compute();
            document.Changed(curve, null);
            return copy.Id;
        }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public static class MechanicalUtils
    {
        public static ElementId BreakCurve(Document document, ElementId ductId, XYZ ptBreak) => MEPCurve.Break(document, ductId, ptBreak);
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public static class PlumbingUtils
    {
        public static ElementId BreakCurve(Document document, ElementId pipeId, XYZ ptBreak) => MEPCurve.Break(document, pipeId, ptBreak);
    }
}
