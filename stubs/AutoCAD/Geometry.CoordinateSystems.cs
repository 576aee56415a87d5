// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry collections, tolerance and the matrix operations of coordinate systems.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    public class Point3dCollection : List<Point3d>
    {
        public Point3dCollection() { }
        public Point3dCollection(Point3d[] points) : base(points) { }
    }

    public class Point2dCollection : List<Point2d>
    {
        public Point2dCollection() { }
        public Point2dCollection(Point2d[] points) : base(points) { }
    }

    public struct CoordinateSystem3d
    {
        public CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis) { Origin = origin; Xaxis = xAxis; Yaxis = yAxis; }
        public Point3d Origin { get; }
        public Vector3d Xaxis { get; }
        public Vector3d Yaxis { get; }
    }

    public struct Tolerance
    {
        public Tolerance(double equalVector, double equalPoint) { EqualVector = equalVector; EqualPoint = equalPoint; }
        public double EqualVector { get; }
        public double EqualPoint { get; }
        public static Tolerance Global => new Tolerance(1e-12, 1e-10);
    }

    public partial struct Matrix3d
    {
        public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0 });

        /// <summary>Maps the coordinate system (fromOrigin, fromX..Z) onto (toOrigin, toX..Z).</summary>
        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
            Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis)
        {
            var from = new Matrix3d(new[] { fromXAxis.X, fromYAxis.X, fromZAxis.X, fromOrigin.X, fromXAxis.Y, fromYAxis.Y, fromZAxis.Y, fromOrigin.Y, fromXAxis.Z, fromYAxis.Z, fromZAxis.Z, fromOrigin.Z });
            var to = new Matrix3d(new[] { toXAxis.X, toYAxis.X, toZAxis.X, toOrigin.X, toXAxis.Y, toYAxis.Y, toZAxis.Y, toOrigin.Y, toXAxis.Z, toYAxis.Z, toZAxis.Z, toOrigin.Z });
            return to * from.Inverse();
        }

        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            // rotation about the axis through center (Rodrigues)
            double l = axis.Length, x = axis.X / l, y = axis.Y / l, z = axis.Z / l, c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            var r = new[] { t * x * x + c, t * x * y - s * z, t * x * z + s * y, 0, t * x * y + s * z, t * y * y + c, t * y * z - s * x, 0, t * x * z - s * y, t * y * z + s * x, t * z * z + c, 0 };
            var m = new Matrix3d(r);
            var moved = m.Apply(center);
            r[3] = center.X - moved.X; r[7] = center.Y - moved.Y; r[11] = center.Z - moved.Z;
            return new Matrix3d(r);
        }

        public static Matrix3d Displacement(Vector3d v) => new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z });

        /// <summary>
        /// A default Matrix3d, with no array, acts as the identity here, so multiplying or
        /// inverting it behaves like Identity; in AutoCAD, a default Matrix3d is all zeros.
        /// </summary>
        double[] M => m ?? Identity.m;

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            double[] x = a.M, y = b.M, r = new double[12];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 4; j++)
                    r[i * 4 + j] = x[i * 4] * y[j] + x[i * 4 + 1] * y[4 + j] + x[i * 4 + 2] * y[8 + j];
                r[i * 4 + 3] += x[i * 4 + 3];
            }
            return new Matrix3d(r);
        }

        public Matrix3d Inverse()
        {
            var a = M;
            double det = a[0] * (a[5] * a[10] - a[6] * a[9]) - a[1] * (a[4] * a[10] - a[6] * a[8]) + a[2] * (a[4] * a[9] - a[5] * a[8]);
            if (det == 0) throw new InvalidOperationException("matrix is singular");
            var inv = new double[12];
            inv[0] = (a[5] * a[10] - a[6] * a[9]) / det; inv[1] = (a[2] * a[9] - a[1] * a[10]) / det; inv[2] = (a[1] * a[6] - a[2] * a[5]) / det;
            inv[4] = (a[6] * a[8] - a[4] * a[10]) / det; inv[5] = (a[0] * a[10] - a[2] * a[8]) / det; inv[6] = (a[2] * a[4] - a[0] * a[6]) / det;
            inv[8] = (a[4] * a[9] - a[5] * a[8]) / det; inv[9] = (a[1] * a[8] - a[0] * a[9]) / det; inv[10] = (a[0] * a[5] - a[1] * a[4]) / det;
            for (int i = 0; i < 3; i++) inv[i * 4 + 3] = -(inv[i * 4] * a[3] + inv[i * 4 + 1] * a[7] + inv[i * 4 + 2] * a[11]);
            return new Matrix3d(inv);
        }
    }
}
