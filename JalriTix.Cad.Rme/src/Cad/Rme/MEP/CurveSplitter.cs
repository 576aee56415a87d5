using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace JalriTix.Cad.Rme.MEP
{
    /// <summary>
    /// Splits a duct or pipe at a picked point and joins the two parts with a union (flange), and joins two ducts
    /// with a transition.
    /// </summary>
    public class CurveSplitter
    {
        /// <summary>
        /// Picks a duct or pipe and the point to split it at (projected onto its axis); the new part is joined to
        /// the old one with a union fitting.
        /// </summary>
        public void SplitCurve(UIDocument uidoc)
        {
            Document doc = uidoc.Document;
            MEPCurve curve = doc.GetElement(uidoc.Selection.PickObject(ObjectType.Element, new CurveFilter(false), "Select duct or pipe to split")) as MEPCurve;
            XYZ picked = uidoc.Selection.PickPoint("Pick the split point");
            XYZ point = (curve.Location as LocationCurve).Curve.Project(picked).XYZPoint;

            using (Transaction t = new Transaction(doc, "Split duct/pipe"))
            {
                t.Start();
                ElementId newId = curve is Duct
                    ? MechanicalUtils.BreakCurve(doc, curve.Id, point)
                    : PlumbingUtils.BreakCurve(doc, curve.Id, point);
                MEPCurve part = doc.GetElement(newId) as MEPCurve;
                doc.Create.NewUnionFitting(ClosestConnector(curve, point), ClosestConnector(part, point));
                t.Commit();
            }
        }

        /// <summary>
        /// Picks two ducts and joins their nearest ends with a transition fitting.
        /// </summary>
        public void CreateTransitionFitting(UIDocument uidoc)
        {
            Document doc = uidoc.Document;
            MEPCurve first = doc.GetElement(uidoc.Selection.PickObject(ObjectType.Element, new CurveFilter(true), "Select first duct")) as MEPCurve;
            MEPCurve second = doc.GetElement(uidoc.Selection.PickObject(ObjectType.Element, new CurveFilter(true), "Select second duct")) as MEPCurve;

            Connector c1 = null, c2 = null;
            double best = double.MaxValue;
            foreach (Connector a in first.ConnectorManager.Connectors)
            {
                foreach (Connector b in second.ConnectorManager.Connectors)
                {
                    double d = a.Origin.DistanceTo(b.Origin);
                    if (d < best) { best = d; c1 = a; c2 = b; }
                }
            }

            using (Transaction t = new Transaction(doc, "Duct transition"))
            {
                t.Start();
                doc.Create.NewTransitionFitting(c1, c2);
                t.Commit();
            }
        }

        private static Connector ClosestConnector(MEPCurve curve, XYZ point)
        {
            return curve.ConnectorManager.Connectors.Cast<Connector>().OrderBy(c => c.Origin.DistanceTo(point)).First();
        }

        /// <summary>
        /// Lets ducts, and pipes unless only ducts are asked for, be picked.
        /// </summary>
        private class CurveFilter : ISelectionFilter
        {
            private readonly bool ductsOnly;
            public CurveFilter(bool ductsOnly) { this.ductsOnly = ductsOnly; }
            public bool AllowElement(Element elem) { return elem is Duct || (!ductsOnly && elem is Pipe); }
            public bool AllowReference(Reference reference, XYZ position) { return false; }
        }
    }
}
