using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace BuildingCoder
{
  /// <summary>
  /// Element and geometry helpers.
  /// </summary>
  internal static class Util
  {
    /// <summary>
    /// The elements of the given class and category.
    /// </summary>
    public static IEnumerable<Element> GetElementsOfType(Document doc, Type type, BuiltInCategory bic)
    {
      return new FilteredElementCollector(doc).OfClass(type).OfCategory(bic);
    }

    /// <summary>
    /// The intersection point of the two curves' lines in the XY plane (Z is 0), or null where they are parallel.
    /// </summary>
    public static XYZ Intersection(Curve c1, Curve c2)
    {
      XYZ p1 = c1.GetEndPoint(0), q1 = c1.GetEndPoint(1);
      XYZ p2 = c2.GetEndPoint(0), q2 = c2.GetEndPoint(1);
      XYZ v1 = q1 - p1, v2 = q2 - p2;
      double det = v1.X * v2.Y - v1.Y * v2.X;
      if (Math.Abs(det) < 1e-9)
        return null;
      double t = ((p2.X - p1.X) * v2.Y - (p2.Y - p1.Y) * v2.X) / det;
      return new XYZ(p1.X + t * v1.X, p1.Y + t * v1.Y, 0);
    }
  }

  /// <summary>
  /// Descriptions of built-in categories.
  /// </summary>
  internal static class JtBuiltInCategoryExtensionMethods
  {
    /// <summary>
    /// The category's name without its OST_ prefix, e.g. PipeCurves.
    /// </summary>
    public static string Description(this BuiltInCategory bic)
    {
      string s = bic.ToString();
      return s.StartsWith("OST_") ? s.Substring(4) : s;
    }
  }
}
