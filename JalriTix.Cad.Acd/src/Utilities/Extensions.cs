/*
 * Attaches or overlays an external drawing, inserts it into the current space at a given point,
 * and stores its path relative to the host drawing's folder. When the path is rewritten, the xref
 * is reloaded only after the transaction has committed.
 */
using System;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace JalriTix.Cad.Acd.Utilities
{
    public static class Extensions
    {
        /// <summary>
        /// Builds a relative path from Uri.MakeRelativeUri, unescapes it (%20 becomes a space) and
        /// swaps '/' for the platform separator. For example, from "C:\proj\" to
        /// "C:\proj\sub\a.dwg" gives "sub\a.dwg"; from "C:\proj" (no trailing separator) it gives
        /// "proj\sub\a.dwg".
        /// </summary>
        public static string RelativePathTo(this string from, string to)
        {
            var fromUri = new Uri(from);
            var toUri = new Uri(to);
            return Uri.UnescapeDataString(fromUri.MakeRelativeUri(toUri).ToString()).Replace('/', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Returns true for every xref block, whether or not the stored text actually changed.
        /// Non-xref blocks are left untouched and return false.
        /// </summary>
        public static bool ChangePathToRelative(this BlockTableRecord btr, string root)
        {
            bool changed = false;
            if (btr.IsFromExternalReference)
            {
                using (new Upgrader(btr))
                {
                    btr.PathName = root.RelativePathTo(btr.PathName);
                    changed = true;
                }
            }
            return changed;
        }
    }

    public static class XrefUtils
    {
        /// <summary>
        /// Returns false if the file does not exist or the attach yields an invalid id. The name
        /// defaults to the file name without its extension.
        /// </summary>
        public static bool XrefAttachAndInsert(this Database db, string path, Point3d pos, 
            string name = null, bool overlay = false)
        {
            bool result = false;
            if (!File.Exists(path)) return result;
            if (string.IsNullOrEmpty(name))
                name = Path.GetFileNameWithoutExtension(path);

            // Collected here and reloaded after commit, so the reload sees the rewritten path.
            var idsToReload = new ObjectIdCollection();
            try
            {
                using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    ObjectId refId = overlay ? db.OverlayXref(path, name) : db.AttachXref(path, name);
                    if (refId.IsValid)
                    {
                        var xref = (BlockTableRecord)tr.GetObject(refId, OpenMode.ForRead);
                        // The host drawing must already have a file name, or no relative root can
                        // be found. The trailing separator makes RelativePathTo treat root as a folder.
                        string root = Path.GetDirectoryName(db.Filename) + Path.DirectorySeparatorChar;
                        if (xref.ChangePathToRelative(root))
                        {
                            idsToReload.Add(refId);
                        }

                        // The factor converts the xref's units to the host's insertion units and
                        // is applied uniformly. For example, an xref in millimetres placed in a
                        // metre drawing gets 0.001.
                        double conversion = UnitsConverter.GetConversionFactor(xref.Units, db.Insunits);
                        var bref = new BlockReference(pos, refId);
                        bref.ScaleFactors = new Scale3d(conversion);
                        ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(bref);
                        tr.AddNewlyCreatedDBObject(bref, true);
                        result = true;
                    }
                    // Commits even when the attach failed, so the transaction ends normally.
                    tr.Commit();
                }

                if (idsToReload.Count > 0)
                    db.ReloadXrefs(idsToReload);

            }
            catch (Autodesk.AutoCAD.Runtime.Exception) { }

            // True means the block reference was appended. A runtime exception thrown during the
            // reload does not reset it.
            return result;
        }
    }
}
