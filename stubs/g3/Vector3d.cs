// Stand-in for geometry3Sharp's Vector3d (not served on NuGet here): a 3D vector of doubles with the maths JalriTix.Cad.Rme's
// hangers and MEP tools call.
using System;

namespace g3
{
    public struct Vector3d
    {
        public double x, y, z;
        public Vector3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public double Length => Math.Sqrt(x * x + y * y + z * z);
        public double Dot(Vector3d v) => x * v.x + y * v.y + z * v.z;
        /// <summary>The angle between the two vectors, in radians (0 where either is zero).</summary>
        public double AngleR(Vector3d v)
        {
            double d = Length * v.Length;
            return d == 0 ? 0 : Math.Acos(Math.Max(-1, Math.Min(1, Dot(v) / d)));
        }
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F8} {1:F8} {2:F8}", x, y, z);
    }
}
