/*
 * Holds a wall's base line as two points, plus either a third point or a stored thickness, and
 * derives the line, its direction and the thickness from them. The points come from picks in the
 * active document (GetWallPoints) or from a Wall element (CreateWallPoints), and they must be set
 * before GetWallBaseLine, GetWallDirection or GetWallThickness is used. GetWalls casts a ray along
 * a pipe's straight location line through a non-template 3D view and returns the walls it hits
 * within the pipe's length, including walls in linked models. ReferenceComparer removes duplicate
 * hits from that ray.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace JalriTix.Cad.Rme.AEC
{
    public class WallTools
    {
        XYZ m_pt1;
        XYZ m_pt2;
        XYZ m_pt3;
        /// <summary>
        /// GetWallThickness falls back to this value only while Pt3 is null.
        /// </summary>
        double m_wallThickness;

        internal XYZ Pt1
        {
            get { return m_pt1; }
            set { m_pt1 = value; }
        }
        internal XYZ Pt2
        {
            get { return m_pt2; }
            set { m_pt2 = value; }
        }
        internal XYZ Pt3
        {
            get { return m_pt3; }
            set { m_pt3 = value; }
        }

        internal double WallThickness
        {
            get { return m_wallThickness; }
            set { m_wallThickness = value; }
        }

        internal XYZ GetWallDirection
        {
            get
            {
                var wbl = GetWallBaseLine();

                // This is the unit vector from Pt1 to Pt2.
                return wbl.Direction;
            }
        }

        internal Autodesk.Revit.DB.Line GetWallBaseLine()
        {
            // Both points must be set and must not coincide, or CreateBound throws.
            return Autodesk.Revit.DB.Line.CreateBound(Pt1, Pt2);
        }

        internal double GetWallThickness()
        {
            double retVal = 0;
            
            if (Pt3 != null)
            {
                // The thickness is the distance from the third picked point to the bounded base
                // line. For example, a base line along X at y = 0 with Pt3 at y = 0.8 gives 0.8.
                retVal = GetWallBaseLine().Distance(Pt3);
                
            }
            else
            {
                retVal = this.WallThickness;
            }
            return retVal;
        }
        #region ActiveDoc
        /// <summary>
        /// This function gets the boundaries of a wall from the current document. 
        /// </summary>
        internal bool GetWallPoints(Autodesk.Revit.UI.UIDocument uidoc, bool isFloor)
        {
            Autodesk.Revit.DB.XYZ pt1, pt2, pt3;
            if (isFloor)
            {
                Utils.RmeUtils.GetPointsForStraightBarrier(uidoc, out pt1, out pt2);
                // For a floor only two points are picked, so the thickness later comes from
                // WallThickness.
                pt3 = null;
            }
            else
            {
                Utils.RmeUtils.GetPointsForStraightBarrier(uidoc, out pt1, out pt2, out pt3);

                // Returns false before any property is assigned, so earlier points stay in place.
                if (pt1 == null || pt2 == null || pt3 == null)
                    return false;
            }
            Pt1 = pt1;
            Pt2 = pt2;
            Pt3 = pt3;

            return true;
        }
        #endregion

        #region LinkedDocs
        /// <summary>
        /// Finds walls, also in linked models, that a straight pipe crosses along its own length.
        /// References into linked models are resolved through their link instance, and walls in the
        /// host model are taken directly.
        /// </summary>
        public IList<Element> GetWalls(UIDocument uidoc, Element pipeElem)
        {
            Document doc = uidoc.Document;


            LocationCurve lc = pipeElem.Location as LocationCurve;
            Curve c = lc.Curve;
                                           
            ReferenceComparer rc = new ReferenceComparer();

            ElementFilter doorFilter = new ElementCategoryFilter(BuiltInCategory.OST_Walls);

            FilteredElementCollector col = new FilteredElementCollector(doc);
            // First throws if the document has no non-template 3D view.
            View3D view3d = col.OfClass(typeof(Autodesk.Revit.DB.View3D)).Cast<View3D>().First(v3 => !v3.IsTemplate);

            ReferenceIntersector refIntersector = new ReferenceIntersector(doorFilter, FindReferenceTarget.Element, view3d)
            {
                FindReferencesInRevitLinks = true
            };

            // The ray starts at the curve's first end point and runs along its direction, so hits
            // behind the start are not found.
            IList<ReferenceWithContext> referenceWithContextList = refIntersector.Find(c.GetEndPoint(0), (c as Line).Direction);

            // Hits are deduplicated by element and linked element, then limited to the pipe. For
            // example, on a pipe 10 ft long, a wall hit 12 ft from the start is dropped.
            List<Reference> references = referenceWithContextList.Select(p => p.GetReference()).Distinct(rc).Where(p => p.GlobalPoint.DistanceTo(c.GetEndPoint(0)) < c.Length).ToList();

            IList<Element> list = new List<Element>();

            foreach (Reference reference in references)
            {
                // A hit in a link resolves in the host document to its RevitLinkInstance, so the
                // wall itself is read from the link document by LinkedElementId.
                RevitLinkInstance instance = doc.GetElement(reference) as RevitLinkInstance;

                Element wallElement = instance != null
                    ? instance.GetLinkDocument().GetElement(reference.LinkedElementId)
                    : doc.GetElement(reference);

                list.Add(wallElement);
            }

            return list;
        }

        #endregion
        /// <summary>
        /// Sets the base line points from a straight wall, offset by half the wall width. Only
        /// walls running along +X are treated as horizontal; every other direction is offset
        /// perpendicular to the wall's own direction.
        /// </summary>
        public void CreateWallPoints(Element wallElement)
        {
            Wall wall = wallElement as Wall;
            Autodesk.Revit.DB.Line line =  (wall.Location as LocationCurve).Curve as Autodesk.Revit.DB.Line;
            XYZ point = line.Origin;
            double length = line.Length;

            // The components are rounded first, so a direction such as (0.9, 0.1, 0) also counts
            // as +X.
            if((Math.Round(line.Direction.X) == 1 && Math.Round(line.Direction.Y) == 0 && Math.Round(line.Direction.Z) == 0))
            {
                // The base line is shifted half the wall width toward −Y and runs the curve's
                // length along +X from its origin.
                Pt1 = new XYZ(point.X, point.Y - (wall.Width * 0.5), point.Z);
                Pt2 = new XYZ(point.X + length, point.Y - (wall.Width * 0.5), point.Z);
            }
            else
            {
                // (dy, −dx, 0) is the direction turned a quarter turn clockwise in plan. For +X it
                // gives (0, −1, 0), which matches the branch above. For +Y it gives (1, 0, 0).
                Pt1 = point + new XYZ(line.Direction.Y, -line.Direction.X, 0) * (wall.Width * 0.5);
                Pt2 = Pt1 + line.Direction * length;
            }

            // Pt3 is left unchanged here, so this width is returned only while Pt3 is null.
            this.WallThickness = wall.Width;
        }
    }

    public class ReferenceComparer : IEqualityComparer<Reference>
    {
        /// <summary>
        /// Two references are equal only when both ElementId and LinkedElementId match.
        /// </summary>
        public bool Equals(Reference x, Reference y)
        {
            if (x.ElementId == y.ElementId)
            {
                if (x.LinkedElementId == y.LinkedElementId)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public int GetHashCode(Reference obj)
        {
            int hashElementId = obj.ElementId.GetHashCode();
            int hashLinkedElementId = obj.LinkedElementId.GetHashCode();
            return hashLinkedElementId ^ hashLinkedElementId;
        }
    }
}
