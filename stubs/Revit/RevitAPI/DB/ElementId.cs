// Stand-in for Revit's ElementId and the geometry values (XYZ, Transform, BoundingBoxXYZ, Outline): plain value maths in feet.
using System;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    public class ElementId : IComparable<ElementId>, IEquatable<ElementId>
    {
        public ElementId(int id) { IntegerValue = id; }
        public ElementId(BuiltInCategory category) { IntegerValue = (int)category; }
        public ElementId(BuiltInParameter parameter) { IntegerValue = (int)parameter; }
        public int IntegerValue { get; }
        public static ElementId InvalidElementId { get; } = new ElementId(-1);
        public bool Equals(ElementId other) => !(other is null) && other.IntegerValue == IntegerValue;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => IntegerValue;
        public int CompareTo(ElementId other) => IntegerValue.CompareTo(other.IntegerValue);
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
        public override string ToString() => IntegerValue.ToString(CultureInfo.InvariantCulture);
    }

    public class XYZ
    {
        public XYZ() { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        /// <summary>
        /// Any index other than 0 or 1 gives Z here, unlike Revit, which throws for an index
        /// outside 0 to 2.
        /// </summary>
        public double this[int i] => i == 0 ? X : i == 1 ? Y : Z;
        public static XYZ Zero { get; } = new XYZ(0, 0, 0);
        public static XYZ BasisX { get; } = new XYZ(1, 0, 0);
        public static XYZ BasisY { get; } = new XYZ(0, 1, 0);
        public static XYZ BasisZ { get; } = new XYZ(0, 0, 1);
        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public XYZ Normalize() { double l = GetLength(); return l == 0 ? this : this / l; }
        public double DistanceTo(XYZ p) => (this - p).GetLength();
        public double DotProduct(XYZ p) => X * p.X + Y * p.Y + Z * p.Z;
        public XYZ CrossProduct(XYZ p) => new XYZ(Y * p.Z - Z * p.Y, Z * p.X - X * p.Z, X * p.Y - Y * p.X);
        public XYZ Add(XYZ p) => this + p;
        public XYZ Subtract(XYZ p) => this - p;
        public XYZ Multiply(double f) => this * f;
        public XYZ Divide(double f) => this / f;
        public XYZ Negate() => -this;
        public bool IsZeroLength() => GetLength() < 1e-9;
        public bool IsUnitLength() => Math.Abs(GetLength() - 1) < 1e-9;
        public bool IsAlmostEqualTo(XYZ p) => IsAlmostEqualTo(p, 1e-9);
        public bool IsAlmostEqualTo(XYZ p, double tolerance) => DistanceTo(p) <= tolerance;
        public double AngleTo(XYZ p)
        {
            double d = GetLength() * p.GetLength();
            return d == 0 ? 0 : Math.Acos(Math.Max(-1, Math.Min(1, DotProduct(p) / d)));
        }
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            double a = Math.Atan2(normal.DotProduct(CrossProduct(right)), DotProduct(right));
            return a < 0 ? a + 2 * Math.PI : a;
        }
        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator -(XYZ a) => new XYZ(-a.X, -a.Y, -a.Z);
        public static XYZ operator *(XYZ a, double f) => new XYZ(a.X * f, a.Y * f, a.Z * f);
        public static XYZ operator *(double f, XYZ a) => a * f;
        public static XYZ operator /(XYZ a, double f) => new XYZ(a.X / f, a.Y / f, a.Z / f);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.000000000}, {1:0.000000000}, {2:0.000000000})", X, Y, Z);
        internal string Text => string.Format(CultureInfo.InvariantCulture, "{0:R},{1:R},{2:R}", X, Y, Z);
        internal static XYZ Parse(string s)
        {
            var p = s.Split(',');
            return new XYZ(double.Parse(p[0], CultureInfo.InvariantCulture), double.Parse(p[1], CultureInfo.InvariantCulture), p.Length > 2 ? double.Parse(p[2], CultureInfo.InvariantCulture) : 0);
        }
    }

    public class UV
    {
        public UV() { }
        public UV(double u, double v) { U = u; V = v; }
        public double U { get; }
        public double V { get; }
        public static UV operator +(UV a, UV b) => new UV(a.U + b.U, a.V + b.V);
        public static UV operator -(UV a, UV b) => new UV(a.U - b.U, a.V - b.V);
        public static UV operator /(UV a, double f) => new UV(a.U / f, a.V / f);
        public static UV operator *(UV a, double f) => new UV(a.U * f, a.V * f);
    }

    public class Transform
    {
        public Transform(Transform source)
        {
            Origin = source.Origin; BasisX = source.BasisX; BasisY = source.BasisY; BasisZ = source.BasisZ;
        }
        Transform() { }
        public static Transform Identity => new Transform { Origin = XYZ.Zero, BasisX = XYZ.BasisX, BasisY = XYZ.BasisY, BasisZ = XYZ.BasisZ };
        public static Transform CreateTranslation(XYZ v) { var t = Identity; t.Origin = v; return t; }
        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);
        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            XYZ k = axis.Normalize();
            XYZ Rot(XYZ v) => v * Math.Cos(angle) + k.CrossProduct(v) * Math.Sin(angle) + k * (k.DotProduct(v) * (1 - Math.Cos(angle)));
            var t = new Transform { BasisX = Rot(XYZ.BasisX), BasisY = Rot(XYZ.BasisY), BasisZ = Rot(XYZ.BasisZ) };
            t.Origin = origin - t.OfVector(origin);
            return t;
        }
        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }
        public XYZ get_Basis(int i) => i == 0 ? BasisX : i == 1 ? BasisY : BasisZ;
        public double Determinant => BasisX.DotProduct(BasisY.CrossProduct(BasisZ));
        public bool IsConformal => Math.Abs(BasisX.DotProduct(BasisY)) < 1e-9 && Math.Abs(BasisY.DotProduct(BasisZ)) < 1e-9 && Math.Abs(BasisX.DotProduct(BasisZ)) < 1e-9 && Math.Abs(BasisX.GetLength() - BasisY.GetLength()) < 1e-9 && Math.Abs(BasisX.GetLength() - BasisZ.GetLength()) < 1e-9;
        public bool HasReflection => Determinant < 0;
        public double Scale => BasisX.GetLength();
        public bool IsIdentity => Origin.IsZeroLength() && BasisX.IsAlmostEqualTo(XYZ.BasisX) && BasisY.IsAlmostEqualTo(XYZ.BasisY) && BasisZ.IsAlmostEqualTo(XYZ.BasisZ);
        public XYZ OfVector(XYZ v) => BasisX * v.X + BasisY * v.Y + BasisZ * v.Z;
        public XYZ OfPoint(XYZ p) => Origin + OfVector(p);
        /// <summary>
        /// Scale is not undone: for BasisX of length 2 the transposed result still has length 2,
        /// unlike Revit, whose Inverse divides the scale out.
        /// </summary>
        public Transform Inverse
        {
            get
            {
                // The bases are orthonormal: the inverse rotation is the transpose.
                var t = new Transform
                {
                    BasisX = new XYZ(BasisX.X, BasisY.X, BasisZ.X),
                    BasisY = new XYZ(BasisX.Y, BasisY.Y, BasisZ.Y),
                    BasisZ = new XYZ(BasisX.Z, BasisY.Z, BasisZ.Z)
                };
                t.Origin = -t.OfVector(Origin);
                return t;
            }
        }
        public Transform Multiply(Transform right) => this * right;
        public static Transform operator *(Transform a, Transform b) =>
            new Transform { Origin = a.OfPoint(b.Origin), BasisX = a.OfVector(b.BasisX), BasisY = a.OfVector(b.BasisY), BasisZ = a.OfVector(b.BasisZ) };
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;
        public Transform Transform { get; set; } = Transform.Identity;
        public bool Enabled { get; set; } = true;
        /// <summary>
        /// MinEnabled and MaxEnabled always give true here and have no setters, unlike Revit, which
        /// stores a flag for each dimension.
        /// </summary>
        public bool get_MinEnabled(int dim) => true;
        public bool get_MaxEnabled(int dim) => true;
    }

    public class Outline
    {
        public Outline(XYZ min, XYZ max) { MinimumPoint = min; MaximumPoint = max; }
        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }
        public bool IsEmpty => MinimumPoint.X > MaximumPoint.X || MinimumPoint.Y > MaximumPoint.Y || MinimumPoint.Z > MaximumPoint.Z;
        public bool Contains(XYZ p, double tolerance) =>
            p.X >= MinimumPoint.X - tolerance && p.Y >= MinimumPoint.Y - tolerance && p.Z >= MinimumPoint.Z - tolerance &&
            p.X <= MaximumPoint.X + tolerance && p.Y <= MaximumPoint.Y + tolerance && p.Z <= MaximumPoint.Z + tolerance;
        public bool Intersects(Outline o, double tolerance) =>
            MinimumPoint.X <= o.MaximumPoint.X + tolerance && o.MinimumPoint.X <= MaximumPoint.X + tolerance &&
            MinimumPoint.Y <= o.MaximumPoint.Y + tolerance && o.MinimumPoint.Y <= MaximumPoint.Y + tolerance &&
            MinimumPoint.Z <= o.MaximumPoint.Z + tolerance && o.MinimumPoint.Z <= MaximumPoint.Z + tolerance;
    }
}
