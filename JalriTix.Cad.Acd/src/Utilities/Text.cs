using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace JalriTix.Cad.Acd.Utilities
{
    /// <summary>
    /// Text utilities for the active drawing.
    /// </summary>
    public class Text
    {
        public Text() { }

        /// <summary>
        /// Returns the id of the named text style in the active drawing, or ObjectId.Null when it is
        /// not defined (or no name is given).
        /// </summary>
        public static ObjectId GetTextStyle(string styleName)
        {
            if (string.IsNullOrEmpty(styleName))
                return ObjectId.Null;
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                TextStyleTable tst = (TextStyleTable)tr.GetObject(db.TextStyleTableId, OpenMode.ForRead);
                ObjectId id = tst.Has(styleName) ? tst[styleName] : ObjectId.Null;
                tr.Commit();
                return id;
            }
        }
    }
}
