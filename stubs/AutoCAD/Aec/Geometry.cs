// Stand-in for AutoCAD Architecture's Autodesk.Aec.Geometry.Profile: closed rings of 2D points.
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.Aec.Geometry
{
    public class Profile
    {
        internal readonly List<List<Point2d>> Rings = new List<List<Point2d>>();

        internal Profile(List<Point2d> ring) { if (ring.Count > 0) Rings.Add(ring.ToList()); }

        public int RingCount => Rings.Count;

        /// <summary>
        /// The corner radius and segment arguments are ignored here, so corners stay square, unlike
        /// the library's.
        /// </summary>
        public static Profile CreateRectangle(double width, double height, double cornerRadius, double cornerSegmentCount, bool useDynamicSegments, Point2d origin) =>
            new Profile(new List<Point2d> { origin, new Point2d(origin.X + width, origin.Y), new Point2d(origin.X + width, origin.Y + height), new Point2d(origin.X, origin.Y + height) });
    }
}
