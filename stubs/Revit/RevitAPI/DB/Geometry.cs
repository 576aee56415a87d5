// Stand-in for Revit's geometry: bound and unbound lines, bound arcs, curve loops, planes, and solids kept as the corner points
// of a prism (a box or an extruded polygon) with their planar faces, volume and bounding box.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class GeometryObject
    {
        public ElementId GraphicsStyleId => ElementId.InvalidElementId;
        public bool IsElementGeometry => true;
        public ElementId Id => ElementId.InvalidElementId;
    }

    public abstract class Curve : GeometryObject
    {
        internal XYZ p0, p1;
        internal bool unbound;
        public abstract XYZ GetEndPoint(int index);
        public abstract double Length { get; }
        public double ApproximateLength => Length;
        public bool IsBound => !unbound;
        public abstract XYZ Evaluate(double parameter, bool normalized);
        public abstract Curve CreateTransformed(Transform transform);
        public virtual IList<XYZ> Tessellate() => new List<XYZ> { GetEndPoint(0), GetEndPoint(1) };
        /// <summary>
        /// Always gives a Line between the swapped end points, so a reversed Arc comes back as its
        /// chord, unlike Revit, which keeps the curve's kind.
        /// </summary>
        public Curve CreateReversed() => Line.CreateBound(GetEndPoint(1), GetEndPoint(0));
        public double Distance(XYZ point) => Project(point).XYZPoint.DistanceTo(point);
        /// <summary>
        /// Projects onto the straight segment between the two end points and returns a parameter
        /// normalized to 0–1, so an Arc is treated as its chord. Revit projects onto the real curve
        /// and reports the curve's own parameter.
        /// </summary>
        public IntersectionResult Project(XYZ point)
        {
            XYZ a = GetEndPoint(0), d = GetEndPoint(1) - a;
            double t = d.IsZeroLength() ? 0 : Math.Max(0, Math.Min(1, (point - a).DotProduct(d) / d.DotProduct(d)));
            var p = a + d * t;
            return new IntersectionResult { XYZPoint = p, Parameter = t, Distance = p.DistanceTo(point) };
        }
        public SetComparisonResult Intersect(Curve curve) => Intersect(curve, out _);
        /// <summary>
        /// Both curves are taken as straight segments between their end points, so arcs are checked
        /// as chords, unlike Revit.
        /// </summary>
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            results = new IntersectionResultArray();
            XYZ a = GetEndPoint(0), b = GetEndPoint(1), c = curve.GetEndPoint(0), d = curve.GetEndPoint(1);
            XYZ u = b - a, v = d - c, w = a - c;
            XYZ n = u.CrossProduct(v);
            if (n.IsZeroLength())
            {
                bool overlap = curve.Distance(a) < 1e-9 || curve.Distance(b) < 1e-9 || Distance(c) < 1e-9 || Distance(d) < 1e-9;
                return overlap ? SetComparisonResult.Equal : SetComparisonResult.Disjoint;
            }
            // Closest points of the two lines; they intersect where those coincide within both segments (an unbound line has no ends).
            double uu = u.DotProduct(u), uv = u.DotProduct(v), vv = v.DotProduct(v), uw = u.DotProduct(w), vw = v.DotProduct(w);
            double den = uu * vv - uv * uv;
            double s = (uv * vw - vv * uw) / den, t = (uu * vw - uv * uw) / den;
            var p = a + u * s;
            if ((!unbound && (s < -1e-9 || s > 1 + 1e-9)) || (!curve.unbound && (t < -1e-9 || t > 1 + 1e-9)) || p.DistanceTo(c + v * t) > 1e-6) return SetComparisonResult.Disjoint;
            results.Append(new IntersectionResult { XYZPoint = p, Parameter = s });
            return SetComparisonResult.Overlap;
        }
        /// <summary>
        /// Always null in this stub, while Revit can give a reference when the geometry was read
        /// with references computed.
        /// </summary>
        public Reference Reference => null;
        public Curve Clone() => CreateTransformed(Transform.Identity);
        /// <summary>
        /// Empty body: the curve stays bound, unlike Revit, where this makes the curve unbound.
        /// </summary>
        public void MakeUnbound() { }
    }

    public class Line : Curve
    {
        Line() { }
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            // Throws only below 1e-9 feet, far less than Revit's short-curve tolerance, so this
            // stub accepts lines Revit would reject.
            if (endpoint1.DistanceTo(endpoint2) < 1e-9) throw new Exceptions.ArgumentsInconsistentException("Curve length is too small for Revit's tolerance.");
            return new Line { p0 = endpoint1, p1 = endpoint2 };
        }
        public static Line CreateUnbound(XYZ origin, XYZ direction) => new Line { p0 = origin, p1 = origin + direction, unbound = true };
        public XYZ Direction => (p1 - p0).Normalize();
        public XYZ Origin => p0;
        public override XYZ GetEndPoint(int index) => index == 0 ? p0 : p1;
        public override double Length => p0.DistanceTo(p1);
        public override XYZ Evaluate(double parameter, bool normalized) => normalized ? p0 + (p1 - p0) * parameter : p0 + Direction * parameter;
        /// <summary>
        /// The result is always bound, because the unbound flag is not copied, while Revit keeps an
        /// unbound line unbound.
        /// </summary>
        public override Curve CreateTransformed(Transform transform) => new Line { p0 = transform.OfPoint(p0), p1 = transform.OfPoint(p1) };
    }

    public class Arc : Curve
    {
        Arc() { }
        public XYZ Center { get; private set; }
        public double Radius { get; private set; }
        public XYZ Normal { get; private set; } = XYZ.BasisZ;
        XYZ mid;
        /// <summary>
        /// Nothing checks for three collinear points. Such points make n zero, so the centre
        /// divides by zero, whereas Revit throws.
        /// </summary>
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            // Centre of the circle through the three points, in their plane.
            XYZ a = end0, b = pointOnArc, c = end1;
            XYZ ab = b - a, ac = c - a, n = ab.CrossProduct(ac);
            XYZ center = a + (n.CrossProduct(ab) * ac.DotProduct(ac) + ac.CrossProduct(n) * ab.DotProduct(ab)) / (2 * n.DotProduct(n));
            return new Arc { p0 = end0, p1 = end1, mid = pointOnArc, Center = center, Radius = center.DistanceTo(a), Normal = n.Normalize() };
        }
        public override XYZ GetEndPoint(int index) => index == 0 ? p0 : p1;
        double Angle => (p0 - Center).AngleOnPlaneTo(p1 - Center, Normal);
        public override double Length => Radius * Angle;
        public override XYZ Evaluate(double parameter, bool normalized)
        {
            double a = normalized ? parameter * Angle : parameter / Radius;
            return Transform.CreateRotationAtPoint(Normal, a, Center).OfPoint(p0);
        }
        public override Curve CreateTransformed(Transform t) => Create(t.OfPoint(p0), t.OfPoint(p1), t.OfPoint(mid));
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        readonly List<Curve> curves = new List<Curve>();
        public static CurveLoop Create(IList<Curve> curves) { var l = new CurveLoop(); foreach (var c in curves) l.Append(c); return l; }
        public void Append(Curve curve) => curves.Add(curve);
        public int NumberOfCurves() => curves.Count;
        public bool IsOpen() => curves.Count == 0 || !curves[0].GetEndPoint(0).IsAlmostEqualTo(curves[curves.Count - 1].GetEndPoint(1), 1e-6);
        public double GetExactLength() => curves.Sum(c => c.Length);
        public static CurveLoop CreateViaTransform(CurveLoop loop, Transform t) => Create(loop.curves.Select(c => c.CreateTransformed(t)).ToList());
        public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CurveArray : IEnumerable<Curve>
    {
        readonly List<Curve> items = new List<Curve>();
        public void Append(Curve c) => items.Add(c);
        public int Size => items.Count;
        public Curve get_Item(int i) => items[i];
        public IEnumerator<Curve> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Plane : GeometryObject
    {
        Plane() { }
        public XYZ Origin { get; private set; }
        public XYZ Normal { get; private set; }
        public XYZ XVec { get; private set; }
        public XYZ YVec => Normal.CrossProduct(XVec);
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            var n = normal.Normalize();
            var x = Math.Abs(n.Z) > 0.99 ? XYZ.BasisX : XYZ.BasisZ.CrossProduct(n).Normalize();
            return new Plane { Normal = n, Origin = origin, XVec = x };
        }
        public static Plane CreateByThreePoints(XYZ a, XYZ b, XYZ c) => CreateByNormalAndOrigin((b - a).CrossProduct(c - a), a);
        public static Plane CreateByOriginAndBasis(XYZ origin, XYZ basisX, XYZ basisY) => new Plane { Origin = origin, XVec = basisX.Normalize(), Normal = basisX.CrossProduct(basisY).Normalize() };
        public void Project(XYZ point, out UV uv, out double distance)
        {
            var d = point - Origin;
            uv = new UV(d.DotProduct(XVec), d.DotProduct(YVec));
            distance = Math.Abs(d.DotProduct(Normal));
        }
    }

    public class SketchPlane : Element
    {
        internal SketchPlane() { }
        public Plane GetPlane() => plane;
        Plane plane;
        public static SketchPlane Create(Document document, Plane plane) { document.CheckModifiable(); return (SketchPlane)document.AddElement(new SketchPlane { plane = plane }); }
    }

    public class IntersectionResult
    {
        public XYZ XYZPoint { get; internal set; }
        public double Parameter { get; internal set; }
        public double Distance { get; internal set; }
        public UV UVPoint { get; internal set; }
    }

    public class IntersectionResultArray : IEnumerable<IntersectionResult>
    {
        readonly List<IntersectionResult> items = new List<IntersectionResult>();
        internal void Append(IntersectionResult r) => items.Add(r);
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public IntersectionResult get_Item(int index) => items[index];
        public IEnumerator<IntersectionResult> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Options
    {
        public bool ComputeReferences { get; set; }
        public bool IncludeNonVisibleObjects { get; set; }
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
        public View View { get; set; }
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        readonly List<GeometryObject> items;
        internal GeometryElement(List<GeometryObject> items) { this.items = items; }
        public GeometryElement GetTransformed(Transform transform) =>
            new GeometryElement(items.Select(o => o is Solid s ? (GeometryObject)SolidUtils.CreateTransformed(s, transform) : o).ToList());
        public BoundingBoxXYZ GetBoundingBox()
        {
            var pts = items.OfType<Solid>().SelectMany(s => s.points).ToList();
            return pts.Count == 0 ? null : Solid.BoxOf(pts);
        }
        public IEnumerator<GeometryObject> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class GeometryInstance : GeometryObject
    {
        readonly GeometryElement symbol; readonly Transform transform;
        internal GeometryInstance(GeometryElement symbol, Transform transform) { this.symbol = symbol; this.transform = transform; }
        public Transform Transform => transform;
        public GeometryElement GetInstanceGeometry() => symbol.GetTransformed(transform);
        public GeometryElement GetInstanceGeometry(Transform t) => symbol.GetTransformed(t * transform);
        public GeometryElement GetSymbolGeometry() => symbol;
        public GeometryElement SymbolGeometry => symbol;
    }

    public class Solid : GeometryObject
    {
        internal readonly List<XYZ> points;   // bottom polygon then top polygon
        internal Solid(List<XYZ> points) { this.points = points; }
        internal static Solid Box(XYZ min, XYZ max) => new Solid(new List<XYZ>
        {
            new XYZ(min.X, min.Y, min.Z), new XYZ(max.X, min.Y, min.Z), new XYZ(max.X, max.Y, min.Z), new XYZ(min.X, max.Y, min.Z),
            new XYZ(min.X, min.Y, max.Z), new XYZ(max.X, min.Y, max.Z), new XYZ(max.X, max.Y, max.Z), new XYZ(min.X, max.Y, max.Z)
        });
        internal static BoundingBoxXYZ BoxOf(IEnumerable<XYZ> pts) => new BoundingBoxXYZ
        {
            Min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z)),
            Max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z))
        };
        int N => points.Count / 2;
        public double Volume
        {
            get
            {
                if (points.Count < 6) return 0;
                // Prism: the base polygon's area times the height along its normal.
                var n = XYZ.Zero;
                for (int i = 0; i < N; i++) n = n + points[i].CrossProduct(points[(i + 1) % N]);
                double area = n.GetLength() / 2;
                return n.IsZeroLength() ? 0 : area * Math.Abs((points[N] - points[0]).DotProduct(n.Normalize()));
            }
        }
        public double SurfaceArea => Faces.Cast<Face>().Sum(f => f.Area);
        public FaceArray Faces
        {
            get
            {
                var faces = new FaceArray();
                if (points.Count < 6) return faces;
                var bottom = points.Take(N).ToList(); var top = points.Skip(N).ToList();
                faces.Append(new PlanarFace(bottom.AsEnumerable().Reverse().ToList()));
                faces.Append(new PlanarFace(top));
                for (int i = 0; i < N; i++) faces.Append(new PlanarFace(new List<XYZ> { bottom[i], bottom[(i + 1) % N], top[(i + 1) % N], top[i] }));
                return faces;
            }
        }
        public EdgeArray Edges
        {
            get
            {
                var edges = new EdgeArray();
                for (int i = 0; i < N; i++)
                {
                    edges.Append(new Edge(points[i], points[(i + 1) % N]));
                    edges.Append(new Edge(points[N + i], points[N + (i + 1) % N]));
                    edges.Append(new Edge(points[i], points[N + i]));
                }
                return edges;
            }
        }
        public BoundingBoxXYZ GetBoundingBox() => points.Count == 0 ? new BoundingBoxXYZ() : BoxOf(points);
        public XYZ ComputeCentroid() => points.Count == 0 ? XYZ.Zero : new XYZ(points.Average(p => p.X), points.Average(p => p.Y), points.Average(p => p.Z));
    }

    public abstract class Face : GeometryObject
    {
        internal readonly List<XYZ> corners;
        internal Face(List<XYZ> corners) { this.corners = corners; }
        public double Area
        {
            get
            {
                var n = XYZ.Zero;
                for (int i = 0; i < corners.Count; i++) n = n + corners[i].CrossProduct(corners[(i + 1) % corners.Count]);
                return n.GetLength() / 2;
            }
        }
        /// <summary>
        /// Always null here, unlike Revit's face references.
        /// </summary>
        public Reference Reference => null;
        public XYZ ComputeNormal(UV point) => ((PlanarFace)this).FaceNormal;
        public IList<CurveLoop> GetEdgesAsCurveLoops()
        {
            var loop = new CurveLoop();
            for (int i = 0; i < corners.Count; i++) loop.Append(Line.CreateBound(corners[i], corners[(i + 1) % corners.Count]));
            return new List<CurveLoop> { loop };
        }
        public IntersectionResult Project(XYZ point)
        {
            var f = (PlanarFace)this;
            double d = (point - f.Origin).DotProduct(f.FaceNormal);
            return new IntersectionResult { XYZPoint = point - f.FaceNormal * d, Distance = Math.Abs(d) };
        }
        public EdgeArrayArray EdgeLoops
        {
            get
            {
                var loop = new EdgeArray();
                for (int i = 0; i < corners.Count; i++) loop.Append(new Edge(corners[i], corners[(i + 1) % corners.Count]));
                var loops = new EdgeArrayArray();
                loops.Append(loop);
                return loops;
            }
        }
        /// <summary>A point of the face by its parameters: U along its first edge, V along its last (feet from the first corner).</summary>
        public XYZ Evaluate(UV uv)
        {
            XYZ u = (corners[1] - corners[0]).Normalize(), v = (corners[corners.Count - 1] - corners[0]).Normalize();
            return corners[0] + u * uv.U + v * uv.V;
        }
        public BoundingBoxUV GetBoundingBox() => new BoundingBoxUV(new UV(0, 0), new UV(corners[0].DistanceTo(corners[1]), corners[0].DistanceTo(corners[corners.Count - 1])));
    }

    public class BoundingBoxUV
    {
        public BoundingBoxUV() { Min = new UV(0, 0); Max = new UV(0, 0); }
        public BoundingBoxUV(UV min, UV max) { Min = min; Max = max; }
        public UV Min { get; set; }
        public UV Max { get; set; }
    }

    public class PlanarFace : Face
    {
        internal PlanarFace(List<XYZ> corners) : base(corners) { }
        public XYZ Origin => corners[0];
        public XYZ FaceNormal
        {
            get
            {
                var n = XYZ.Zero;
                for (int i = 0; i < corners.Count; i++) n = n + corners[i].CrossProduct(corners[(i + 1) % corners.Count]);
                return n.Normalize();
            }
        }
        public XYZ XVector => (corners[1] - corners[0]).Normalize();
        public XYZ YVector => FaceNormal.CrossProduct(XVector);
    }

    public class Edge : GeometryObject
    {
        readonly XYZ a, b;
        internal Edge(XYZ a, XYZ b) { this.a = a; this.b = b; }
        public Curve AsCurve() => Line.CreateBound(a, b);
        public double ApproximateLength => a.DistanceTo(b);
        public IList<XYZ> Tessellate() => new List<XYZ> { a, b };
    }

    public class FaceArray : IEnumerable<Face>
    {
        readonly List<Face> items = new List<Face>();
        internal void Append(Face f) => items.Add(f);
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public Face get_Item(int i) => items[i];
        public IEnumerator<Face> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class EdgeArrayArray : IEnumerable<EdgeArray>
    {
        readonly List<EdgeArray> items = new List<EdgeArray>();
        internal void Append(EdgeArray e) => items.Add(e);
        public int Size => items.Count;
        public EdgeArray this[int index] => items[index];
        public IEnumerator<EdgeArray> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class EdgeArray : IEnumerable<Edge>
    {
        readonly List<Edge> items = new List<Edge>();
        public Edge this[int index] => items[index];
        internal void Append(Edge e) => items.Add(e);
        public int Size => items.Count;
        public IEnumerator<Edge> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class SolidUtils
    {
        public static Solid CreateTransformed(Solid solid, Transform transform) => new Solid(solid.points.Select(transform.OfPoint).ToList());
        public static Solid Clone(Solid solid) => new Solid(solid.points.ToList());
        /// <summary>
        /// Returns the solid whole, with no splitting into separate volumes as Revit does.
        /// </summary>
        public static IList<Solid> SplitVolumes(Solid solid) => new List<Solid> { solid };
    }

    public static class GeometryCreationUtilities
    {
        /// <summary>A prism: the first loop's corners, moved along the direction by the distance.</summary>
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            var bottom = profileLoops[0].Select(c => c.GetEndPoint(0)).ToList();
            var d = extrusionDir.Normalize() * extrusionDist;
            return new Solid(bottom.Concat(bottom.Select(p => p + d)).ToList());
        }
        /// <summary>
        /// The options are dropped: material and graphics style do not reach the solid.
        /// </summary>
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist, SolidOptions options) => CreateExtrusionGeometry(profileLoops, extrusionDir, extrusionDist);
    }

    public class SolidOptions
    {
        public SolidOptions(ElementId materialId, ElementId graphicsStyleId) { }
    }

    public static class BooleanOperationsUtils
    {
        /// <summary>Boolean operations on the solids' bounding boxes (intersection: the common box).</summary>
        public static Solid ExecuteBooleanOperation(Solid solid0, Solid solid1, BooleanOperationsType type)
        {
            BoundingBoxXYZ a = solid0.GetBoundingBox(), b = solid1.GetBoundingBox();
            switch (type)
            {
                case BooleanOperationsType.Intersect:
                    var min = new XYZ(Math.Max(a.Min.X, b.Min.X), Math.Max(a.Min.Y, b.Min.Y), Math.Max(a.Min.Z, b.Min.Z));
                    var max = new XYZ(Math.Min(a.Max.X, b.Max.X), Math.Min(a.Max.Y, b.Max.Y), Math.Min(a.Max.Z, b.Max.Z));
                    return min.X < max.X && min.Y < max.Y && min.Z < max.Z ? Solid.Box(min, max) : new Solid(new List<XYZ>());
                case BooleanOperationsType.Union:
                    return Solid.Box(new XYZ(Math.Min(a.Min.X, b.Min.X), Math.Min(a.Min.Y, b.Min.Y), Math.Min(a.Min.Z, b.Min.Z)), new XYZ(Math.Max(a.Max.X, b.Max.X), Math.Max(a.Max.Y, b.Max.Y), Math.Max(a.Max.Z, b.Max.Z)));
                default:
                    return SolidUtils.Clone(solid0);
            }
        }
    }

    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }
        internal Reference(ElementId id, XYZ point) { ElementId = id; GlobalPoint = point; }
        public ElementId ElementId { get; }
        public ElementId LinkedElementId { get; internal set; } = ElementId.InvalidElementId;
        public XYZ GlobalPoint { get; internal set; }
        public string ConvertToStableRepresentation(Document document) => document.GetElement(ElementId)?.UniqueId ?? "";
        public static Reference ParseFromStableRepresentation(Document document, string representation) =>
            document.GetElement(representation) is Element e ? new Reference(e) : null;
        public Reference CreateLinkReference(RevitLinkInstance linkInstance) => new Reference(linkInstance.Id, GlobalPoint) { LinkedElementId = ElementId };
    }

    public class ReferenceWithContext
    {
        internal ReferenceWithContext(Reference reference, double proximity) { this.reference = reference; Proximity = proximity; }
        readonly Reference reference;
        public Reference GetReference() => reference;
        public double Proximity { get; }
        /// <summary>
        /// Always identity, while Revit gives the transform of the instance that was hit.
        /// </summary>
        public Transform GetInstanceTransform() => Transform.Identity;
    }

    public enum FindReferenceTargetType { Element, Face, Edge, Curve, Mesh, All }

    /// <summary>Finds the elements a ray from a point meets: their bounding boxes, nearest first.</summary>
    public class ReferenceIntersector
    {
        readonly ElementFilter filter; readonly ICollection<ElementId> ids;
        /// <summary>
        /// The view and target type are ignored by every constructor, and
        /// FindReferencesInRevitLinks has no effect. Revit limits hits to what the 3D view shows
        /// and to the target type.
        /// </summary>
        public ReferenceIntersector(View3D view) { }
        public ReferenceIntersector(ElementFilter filter, FindReferenceTarget target, View3D view) { this.filter = filter; }
        public ReferenceIntersector(ElementId targetElementId, FindReferenceTarget target, View3D view) { ids = new List<ElementId> { targetElementId }; }
        public ReferenceIntersector(ICollection<ElementId> targetElementIds, FindReferenceTarget target, View3D view) { ids = targetElementIds; }
        public bool FindReferencesInRevitLinks { get; set; }
        public FindReferenceTarget TargetType { get; set; }
        Document doc;
        internal ReferenceIntersector In(Document d) { doc = d; return this; }
        public IList<ReferenceWithContext> Find(XYZ origin, XYZ direction)
        {
            var list = new List<ReferenceWithContext>();
            var d = direction.Normalize();
            var document = doc ?? Autodesk.Revit.ApplicationServices.Application.Current?.ActiveDocument;
            if (document == null) return list;
            foreach (var e in document.elements.Values)
            {
                if (ids != null && !ids.Contains(e.Id) || filter != null && !filter.PassesFilter(e)) continue;
                // Hits and Proximity come from each element's bounding box rather than its faces,
                // so a ray can hit empty corners of a box that Revit would miss.
                var b = e.get_BoundingBox(null);
                if (b == null || !Ray(origin, d, b, out double t)) continue;
                list.Add(new ReferenceWithContext(new Reference(e.Id, origin + d * t), t));
            }
            return list.OrderBy(r => r.Proximity).ToList();
        }
        public ReferenceWithContext FindNearest(XYZ origin, XYZ direction) => Find(origin, direction).FirstOrDefault();

        static bool Ray(XYZ o, XYZ d, BoundingBoxXYZ b, out double t)
        {
            double tmin = 0, tmax = double.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                double lo = b.Min[i], hi = b.Max[i];
                if (Math.Abs(d[i]) < 1e-12) { if (o[i] < lo || o[i] > hi) { t = 0; return false; } continue; }
                double t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            t = tmin;
            return tmin <= tmax;
        }
    }
}
