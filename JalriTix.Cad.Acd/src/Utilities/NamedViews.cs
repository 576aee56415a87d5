using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace JalriTix.Cad.Acd.Utilities
{
    /// <summary>
    /// Copies a saved view from another database into a view table of the current one.
    /// </summary>
    public class NamedViews
    {
        public static IdMapping CloneNamedViewFromExternalDB(Database acCurDb, ObjectId viewTblId, ViewTableRecord baseView, string viewName)
        {
            IdMapping idMap = new IdMapping();  // holds results of cloning from one database to another
            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())  // start the transaction
            {
                try
                {                                       
                    ObjectIdCollection idsToClone = new ObjectIdCollection();
                    idsToClone.Add(baseView.ObjectId);
                    // WblockCloneObjects copies from baseView's source database into the owner
                    // viewTblId; DuplicateRecordCloning.Ignore keeps an existing view with the
                    // same name instead of replacing it.
                    acCurDb.WblockCloneObjects(idsToClone, viewTblId, idMap, DuplicateRecordCloning.Ignore, false);
                    tr.Commit();
                }
                catch (System.Exception)
                {
                    // On any failure the clone is rolled back and the returned mapping may be
                    // empty or partial, so callers cannot tell failure from success by the return
                    // value alone.
                    tr.Abort();
                }
            } // end transaction (abort, only happens if an exception occurs during the transaction)

            return idMap;
        }
    }
}
