/*
 * Scales one entity about a base point within the caller's transaction, so the caller must commit
 * for the change to persist. AutoCAD runtime errors are swallowed.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
namespace JalriTix.Cad.Acd.Utilities
{
    public class Scale
    {           
        public static void ScaleObject(Transaction tr, ObjectId id, Point3d basept, double scale) 
        {
            // For example, scale 2 about (1,0,0) moves the point (2,0,0) to (3,0,0).
            Matrix3d scaleMatrix = Matrix3d.Scaling(scale, basept);
            Database acCurDb = id.Database;

            try
            {
                Entity ent = (Entity)tr.GetObject(id, OpenMode.ForWrite);
                if (ent != null)
                {
                    ent.TransformBy(scaleMatrix);
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
            }
        }

    }
}
