// Stand-in for AutoCAD's 2D linear entities (Autodesk.AutoCAD.Geometry): unbounded lines and segments with the
// tests between them (parallel, colinear, on, distance, intersection, overlap) and their bounding blocks.
using System;
using System.Linq;

namespace Autodesk.AutoCAD.Geometry
{
    public class BoundBlock2d
    {
        readonly Point2d min, max;
        internal BoundBlock2d(Point2d min, Point2d max) { this.min = min; this.max = max; }
        public Point2d GetMinimumPoint() => min;
        public Point2d GetMaximumPoint() => max;
    }

    public abstract class LinearEntity2d
    {
        internal Point2d a, b;
        internal abstract bool Bounded { get; }

        /// <summary>
        /// Every test here without a tolerance argument uses 1e4 times the global point tolerance,
        /// which is 1e-6 with the global 1e-10; AutoCAD uses Tolerance.Global itself for these
        /// tests, so this stub accepts points and directions that AutoCAD would count as off the
        /// line or not parallel.
        /// </summary>
        static double Eps => Tolerance.Global.EqualPoint * 1e4;
        double Dx => b.X - a.X;
        double Dy => b.Y - a.Y;
        double Len => Math.Sqrt(Dx * Dx + Dy * Dy);

        /// <summary>Parameter of the point's projection (0 at a, 1 at b).</summary>
        double Project(Point2d p) => ((p.X - a.X) * Dx + (p.Y - a.Y) * Dy) / (Dx * Dx + Dy * Dy);
        Point2d At(double t) => new Point2d(a.X + Dx * t, a.Y + Dy * t);

        public double GetDistanceTo(Point2d point)
        {
            double t = Project(point);
            if (Bounded) t = Math.Max(0, Math.Min(1, t));
            return At(t).GetDistanceTo(point);
        }

        public bool IsOn(Point2d point) => GetDistanceTo(point) <= Eps;

        public bool IsParallelTo(LinearEntity2d other) => Math.Abs(Dx * other.Dy - Dy * other.Dx) <= Eps * Len * other.Len;

        /// <summary>Both lie on the same unbounded line.</summary>
        public bool IsColinearTo(LinearEntity2d other) => IsParallelTo(other) && new Line2d(a, b).IsOn(other.a);

        public Point2d[] IntersectWith(LinearEntity2d other)
        {
            double den = Dx * other.Dy - Dy * other.Dx;
            if (Math.Abs(den) <= Eps * Len * other.Len) return null;
            double t = ((other.a.X - a.X) * other.Dy - (other.a.Y - a.Y) * other.Dx) / den;
            var p = At(t);
            return IsOn(p) && other.IsOn(p) ? new[] { p } : null;
        }

        /// <summary>Shortest distance; 0 where they meet.</summary>
        public double GetDistanceTo(LinearEntity2d other)
        {
            if (IntersectWith(other) != null) return 0;
            if (!Bounded && !other.Bounded) return IsParallelTo(other) ? GetDistanceTo(other.a) : 0;
            var ends = (Bounded ? new[] { other.GetDistanceTo(a), other.GetDistanceTo(b) } : new double[0])
                .Concat(other.Bounded ? new[] { GetDistanceTo(other.a), GetDistanceTo(other.b) } : new double[0]);
            return ends.Min();
        }

        public Line2d GetPerpendicularLine(Point2d point) => new Line2d(point, new Vector2d(-Dy, Dx));

        /// <summary>The part both cover (colinear entities only), or null.</summary>
        public LinearEntity2d Overlap(LinearEntity2d other)
        {
            if (!IsColinearTo(other)) return null;
            double lo = Bounded ? 0 : double.NegativeInfinity, hi = Bounded ? 1 : double.PositiveInfinity;
            if (other.Bounded)
            {
                double t1 = Project(other.a), t2 = Project(other.b);
                lo = Math.Max(lo, Math.Min(t1, t2));
                hi = Math.Min(hi, Math.Max(t1, t2));
            }
            if (double.IsInfinity(lo) || double.IsInfinity(hi)) return Bounded || other.Bounded ? null : new Line2d(a, b);
            return hi - lo > Eps / Len ? new LineSegment2d(At(lo), At(hi)) : null;
        }

        public BoundBlock2d BoundBlock => OrthoBoundBlock;

        public BoundBlock2d OrthoBoundBlock =>
            new BoundBlock2d(new Point2d(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y)), new Point2d(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y)));
    }

    /// <summary>An unbounded line through two points.</summary>
    public class Line2d : LinearEntity2d
    {
        public Line2d(Point2d point1, Point2d point2) { a = point1; b = point2; }
        public Line2d(Point2d point, Vector2d direction) { a = point; b = point + direction; }
        internal override bool Bounded => false;
    }

    public class LineSegment2d : LinearEntity2d
    {
        public LineSegment2d() { }
        public LineSegment2d(Point2d point1, Point2d point2) { a = point1; b = point2; }
        internal override bool Bounded => true;

        public Point2d StartPoint => a;
        public Point2d EndPoint => b;
        public double Length => a.GetDistanceTo(b);
        public void Set(Point2d point1, Point2d point2) { a = point1; b = point2; }
    }
}
