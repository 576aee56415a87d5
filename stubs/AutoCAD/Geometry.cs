// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry namespace: points, vectors, scale and transformation matrices.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d
    {
        double x, y;
        public Point2d(double x, double y) { this.x = x; this.y = y; }
        public double X => x;
        public double Y => y;
        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.x - b.x, a.y - b.y);
        public static Point2d operator +(Point2d a, Vector2d v) => new Point2d(a.x + v.X, a.y + v.Y);
        public double GetDistanceTo(Point2d p) => Math.Sqrt((x - p.x) * (x - p.x) + (y - p.y) * (y - p.y));
        public override string ToString() => $"({x},{y})";
    }

    public struct Vector2d
    {
        double x, y;
        public Vector2d(double x, double y) { this.x = x; this.y = y; }
        public double X => x;
        public double Y => y;
        public static Vector2d operator /(Vector2d v, double d) => new Vector2d(v.x / d, v.y / d);
        public double Length => Math.Sqrt(x * x + y * y);
        public Vector2d GetNormal() => Length == 0 ? this : this / Length;
        public double DotProduct(Vector2d v) => x * v.x + y * v.y;
    }

    public struct Point3d
    {
        double x, y, z;
        public Point3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public double X => x;
        public double Y => y;
        public double Z => z;
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Point3d operator +(Point3d a, Vector3d v) => new Point3d(a.x + v.X, a.y + v.Y, a.z + v.Z);
        public Point3d TransformBy(Matrix3d m) => m.Apply(this);
        public Point3d Add(Vector3d v) => this + v;
        public Vector3d GetAsVector() => new Vector3d(x, y, z);
        public double DistanceTo(Point3d p) => (this - p).Length;
        public bool IsEqualTo(Point3d p) => (this - p).Length <= Tolerance.Global.EqualPoint;
        public override string ToString() => $"({x},{y},{z})";
    }

    public struct Vector3d
    {
        double x, y, z;
        public Vector3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public double X => x;
        public double Y => y;
        public double Z => z;
        public double Length => Math.Sqrt(x * x + y * y + z * z);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(y * v.z - z * v.y, z * v.x - x * v.z, x * v.y - y * v.x);
        public bool IsZeroLength() => Length <= Tolerance.Global.EqualVector;
    }

    public struct Scale3d
    {
        double x, y, z;
        public Scale3d(double factor) : this(factor, factor, factor) { }
        public Scale3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public double X => x;
        public double Y => y;
        public double Z => z;
    }

    /// <summary>Affine transformation: a 3x3 linear part and a translation.</summary>
    public partial struct Matrix3d
    {
        readonly double[] m; // row-major 3x4

        Matrix3d(double[] m) { this.m = m; }

        public static Matrix3d Scaling(double scale, Point3d center) => new Matrix3d(new[]
        {
            scale, 0, 0, center.X * (1 - scale),
            0, scale, 0, center.Y * (1 - scale),
            0, 0, scale, center.Z * (1 - scale)
        });

        internal Point3d Apply(Point3d p)
        {
            // A default Matrix3d leaves the point unchanged in this stub, whereas AutoCAD's
            // default matrix is all zeros.
            if (m == null) return p;
            return new Point3d(m[0] * p.X + m[1] * p.Y + m[2] * p.Z + m[3],
                               m[4] * p.X + m[5] * p.Y + m[6] * p.Z + m[7],
                               m[8] * p.X + m[9] * p.Y + m[10] * p.Z + m[11]);
        }

        /// <summary>Uniform scale of the linear part (the cube root of its determinant).</summary>
        internal double ScaleFactor
        {
            get
            {
                if (m == null) return 1;
                double det = m[0] * (m[5] * m[10] - m[6] * m[9]) - m[1] * (m[4] * m[10] - m[6] * m[8]) + m[2] * (m[4] * m[9] - m[5] * m[8]);
                return Math.Pow(Math.Abs(det), 1.0 / 3.0);
            }
        }
    }
}
