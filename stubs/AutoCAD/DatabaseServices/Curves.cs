// Stand-in for AutoCAD's lightweight polyline and line: straight segments, parameters along them (1 per segment),
// closest points, area and extents; and the collections of points and objects that go with entities.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Polyline : Curve
    {
        internal List<Point2d> vertices = new List<Point2d>();
        internal bool closed;
        internal double elevation, constantWidth;

        public override bool Closed { get => closed; set => closed = value; }
        public double Elevation { get => elevation; set => elevation = value; }
        public int NumberOfVertices => vertices.Count;
        public double ConstantWidth { get => constantWidth; set => constantWidth = value; }
        public bool HasWidth => constantWidth != 0;
        /// <summary>
        /// Every index gives the constant width in this stub, whereas AutoCAD returns the start
        /// width stored for that vertex.
        /// </summary>
        public double GetStartWidthAt(int index) => constantWidth;

        /// <summary>
        /// Bulge and both widths are dropped, so every segment is straight and has no width of its
        /// own. AutoCAD keeps them per vertex, and a nonzero bulge makes that segment an arc.
        /// </summary>
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) => vertices.Insert(index, pt);
        public Point2d GetPoint2dAt(int index) => vertices[index];
        public Point3d GetPoint3dAt(int index) => P3(vertices[index]);

        Point3d P3(Point2d p) => new Point3d(p.X, p.Y, elevation);
        int Segments => vertices.Count < 2 ? 0 : closed ? vertices.Count : vertices.Count - 1;

        public override Point3d StartPoint { get => vertices.Count == 0 ? Point3d.Origin : GetPoint3dAt(0); set { } }
        public override Point3d EndPoint { get => GetPointAtParameter(EndParam); set { } }
        public override double EndParam => Segments;

        /// <summary>Enclosed area (shoelace formula) of the closed outline.</summary>
        public double Area
        {
            get
            {
                double a = 0;
                for (int i = 0; i < vertices.Count; i++)
                {
                    var p = vertices[i]; var q = vertices[(i + 1) % vertices.Count];
                    a += p.X * q.Y - q.X * p.Y;
                }
                return Math.Abs(a) / 2;
            }
        }

        public override Point3d GetPointAtParameter(double value)
        {
            if (value < -1e-9 || value > EndParam + 1e-9) throw new Runtime.Exception(ErrorStatus.InvalidInput, "parameter out of range");
            int i = Math.Min((int)Math.Floor(value), Math.Max(Segments - 1, 0));
            double t = value - i;
            var a = vertices[i]; var b = vertices[(i + 1) % vertices.Count];
            return P3(new Point2d(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t));
        }

        (double param, Point3d point, double dist) Closest(Point3d p)
        {
            var best = (0.0, StartPoint, double.MaxValue);
            for (int i = 0; i < Segments; i++)
            {
                var a = vertices[i]; var b = vertices[(i + 1) % vertices.Count];
                double dx = b.X - a.X, dy = b.Y - a.Y, len2 = dx * dx + dy * dy;
                double t = len2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len2));
                var q = new Point3d(a.X + dx * t, a.Y + dy * t, elevation);
                double d = (q - p).Length;
                if (d < best.Item3) best = (i + t, q, d);
            }
            return best;
        }

        /// <summary>
        /// extend is ignored, so the point always stays on the segments. In AutoCAD, true lets the
        /// result lie on the curve extended past its ends.
        /// </summary>
        public override Point3d GetClosestPointTo(Point3d givenPoint, bool extend) => Closest(givenPoint).point;

        public override double GetParameterAtPoint(Point3d point)
        {
            var c = Closest(point);
            if (c.dist > Tolerance.Global.EqualPoint) throw new Runtime.Exception(ErrorStatus.InvalidInput, "point is not on the curve");
            return c.param;
        }

        internal override Extents3d Extents()
        {
            var ext = new Extents3d();
            foreach (var p in vertices) ext.AddPoint(P3(p));
            return ext;
        }

        public override void TransformBy(Matrix3d transform)
        {
            // Only X and Y of each moved vertex are kept and the elevation stays as it was, so a
            // move along Z is lost. AutoCAD moves the polyline's elevation and normal with it.
            vertices = vertices.Select(p => { var q = transform.Apply(P3(p)); return new Point2d(q.X, q.Y); }).ToList();
        }

        /// <summary>One line per straight segment.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            for (int i = 0; i < Segments; i++)
                entitySet.Add(new Line(GetPoint3dAt(i), GetPoint3dAt((i + 1) % vertices.Count)) { layerId = layerId });
        }

        public override void GetStretchPoints(Point3dCollection stretchPoints)
        {
            foreach (var p in vertices) stretchPoints.Add(P3(p));
        }
    }

    public class Line : Curve
    {
        internal Point3d start, end;
        internal Vector3d normal = new Vector3d(0, 0, 1);

        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { start = pointer1; end = pointer2; }

        public override Point3d StartPoint { get => start; set => start = value; }
        public override Point3d EndPoint { get => end; set => end = value; }
        public Vector3d Normal { get => normal; set => normal = value; }
        public double Length => (end - start).Length;

        internal override Extents3d Extents() => new Extents3d(start, end);

        /// <summary>
        /// The normal is not transformed here. In AutoCAD, a rotation out of the XY plane turns the
        /// line's normal too.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            start = transform.Apply(start);
            end = transform.Apply(end);
        }

        public override void GetStretchPoints(Point3dCollection stretchPoints) { stretchPoints.Add(start); stretchPoints.Add(end); }
    }

    public class DBPoint : Entity
    {
        internal Point3d position;
        public DBPoint() { }
        public DBPoint(Point3d position) { this.position = position; }
        public Point3d Position { get => position; set => position = value; }
        internal override Extents3d Extents() => new Extents3d(position, position);
        public override void GetStretchPoints(Point3dCollection stretchPoints) => stretchPoints.Add(position);
    }

    public class DBObjectCollection : List<DBObject>
    {
        public new void Add(DBObject value) => base.Add(value);
    }
}
