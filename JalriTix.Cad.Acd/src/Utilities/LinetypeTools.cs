using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;

namespace JalriTix.Cad.Acd.Utilities
{
    /// <summary>
    /// Linetype utilities for the active drawing.
    /// </summary>
    public class Linetypetools
    {
        /// <summary>
        /// Returns the id of the named linetype in the active drawing, or ObjectId.Null when it is not
        /// loaded (or no name is given).
        /// </summary>
        public static ObjectId GetLinetypeIdForLinetypename(string linetypeName)
        {
            if (string.IsNullOrEmpty(linetypeName))
                return ObjectId.Null;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                LinetypeTable ltt = (LinetypeTable)tr.GetObject(db.LinetypeTableId, OpenMode.ForRead);
                ObjectId id = ltt.Has(linetypeName) ? ltt[linetypeName] : ObjectId.Null;
                tr.Commit();
                return id;
            }
        }
    }
}
