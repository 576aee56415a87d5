/*
 * Collects border segments in a Hashtable keyed by each border's GetKey value, so a segment whose
 * key is already present is dropped. A LineSegment2d is wrapped in a new BorderObject, while a
 * BorderObject is stored as given. In both overloads the caller's key argument is not used.
 */
using System;

namespace JalriTix.Cad.Aca.GeoLib
{
    public class Borders : System.Collections.Hashtable
    {
        public Borders()
        {
        }
        /// <summary>
        /// Values of any other type are ignored. Wrapped segments get IsFromSpace false, while a
        /// passed BorderObject keeps its own flag.
        /// </summary>
        public override void    Add(object key, object val)
        {
            if (val.GetType() == typeof(Autodesk.AutoCAD.Geometry.LineSegment2d))
            {
                BorderObject bo = new BorderObject();
                Autodesk.AutoCAD.Geometry.LineSegment2d ln = (Autodesk.AutoCAD.Geometry.LineSegment2d)val;
                bo.AddBorder(ln);
                bo.IsFromSpace = false;
                try
                {
                    // Hashtable.Add throws on a duplicate key, so of a segment drawn twice the
                    // first border is the one kept.
                    base.Add(bo.GetKey(), bo);
                }
                catch (System.Exception )
                {
                }
            }
            else if (val.GetType() == typeof(BorderObject))
            {
                try
                {
                    BorderObject bo = (BorderObject)val;
                    // A BorderObject whose AddBorder never ran throws in GetKey, and the catch
                    // drops it.
                    base.Add(bo.GetKey(), bo);
                }
                catch (System.Exception)
                {
                }
            }
        }
        /// <summary>
        /// Wraps the segment like the LineSegment2d branch above, but the caller chooses the
        /// IsFromSpace flag.
        /// </summary>
        public void Add(object key, Autodesk.AutoCAD.Geometry.LineSegment2d val, bool bIsFromSpace)
        {
            if (val.GetType() == typeof(Autodesk.AutoCAD.Geometry.LineSegment2d))
            {
                BorderObject bo = new BorderObject();
                Autodesk.AutoCAD.Geometry.LineSegment2d ln = val;
                bo.AddBorder(ln);
                bo.IsFromSpace = bIsFromSpace;
                try
                {
                    base.Add(bo.GetKey(), bo);
                }
                catch (System.Exception)
                {
                }
            }
        }
    }
}
