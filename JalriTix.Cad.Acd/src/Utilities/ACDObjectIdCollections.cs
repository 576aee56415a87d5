/*
 * Both methods scan the model space of the given database and keep the ids whose runtime class is,
 * or derives from, the requested RXClass. ObjectsOfTypeByLinq builds the full list inside an
 * open-close transaction and returns it. ObjectsOfTypeById is a lazy iterator whose transaction
 * stays open while the caller enumerates.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace JalriTix.Cad.Acd.Utilities
{
    public static class ACDObjectIdCollections
    {
        /// <summary>
        /// The query runs inside the transaction and its results are returned as a list.
        /// </summary>
        public static IEnumerable<ObjectId> ObjectsOfTypeByLinq(Database db, RXClass cls)
        {
            using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                // The class test reads each id's ObjectClass, so entities are not opened. ToList
                // forces the query to run before the transaction ends.
                IEnumerable<ObjectId> ids = ((BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead)).Cast<ObjectId>()
                    .Where(id => id.ObjectClass.IsDerivedFrom(cls)).ToList();
                tr.Commit();
                return ids;
            }
        }

        /// <summary>
        /// Nothing runs until enumeration starts. The commit below is reached only if the caller
        /// enumerates to the end.
        /// </summary>
        public static IEnumerable<ObjectId> ObjectsOfTypeById(Database db, RXClass cls)
        {
            using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                var btr = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead);
                foreach (var id in btr)
                {
                    if (id.ObjectClass.IsDerivedFrom(cls))
                        yield return id;
                }
                tr.Commit();
            }
        }
    }
}
