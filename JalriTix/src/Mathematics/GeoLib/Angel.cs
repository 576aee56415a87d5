/*
 * Converts angles between degrees and radians, using π radians for 180 degrees, and lengths from
 * metres to international feet; each method is a pure calculation on its argument.
 */
using System;

namespace JalriTix.Mathematics.GeoLib
{
    /// <summary>
    /// Angle conversions
    /// </summary>
    public static class Angel
    {
        public static double DegreeToRad(double degree)
        {
            return degree * Math.PI / 180d;
        }

        public static double RadToDegree(double rad)
        {
            return rad * 180d / Math.PI;
        }
    }

    public static class MathUtils
    {
        /// <summary>
        /// Metres in one international foot
        /// </summary>
        public const double MetersPerFoot = 0.3048d;

        public static double MeterToFeet(double meter)
        {
            // Dividing by 0.3048 turns 1 metre into about 3.2808 feet.
            return meter / MetersPerFoot;
        }
    }
}
