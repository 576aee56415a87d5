using System.Collections.Generic;
using System.Linq;

namespace JalriTix.Mathematics.GeoLib
{
    /// <summary>
    /// A point in the plane
    /// </summary>
    public class Point2D
    {
        public Point2D() { }

        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }

        /// <summary>
        /// The centre of the points: the mean of their coordinates
        /// </summary>
        public static Point2D GetMidpoint(IList<Point2D> points)
        {
            return new Point2D(points.Average(p => p.X), points.Average(p => p.Y));
        }
    }

    /// <summary>
    /// A point in space; written to XML with its three coordinates
    /// </summary>
    public class Point3D
    {
        public Point3D() { }

        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    public class Point3DCollection : List<Point3D>
    {
    }

    /// <summary>
    /// A vector in space, e.g. the scale of a block in X, Y and Z
    /// </summary>
    public class Vector3D
    {
        public Vector3D() { }

        public Vector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Vector3D(Vector3D other) : this(other.X, other.Y, other.Z) { }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }
}
