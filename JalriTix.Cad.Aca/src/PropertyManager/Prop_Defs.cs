/*
 * Copies a named property set definition from another drawing file into the active drawing.
 * PropStyleHelper reads the source file into a separate in-memory database and collects the ids of
 * definitions whose name matches. It then clones them into the active drawing's property set
 * definition dictionary. PropSetObject holds a name together with a string collection.
 */
#region Using directives
using System;
using System.IO;
using System.Collections.Specialized;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.PropertyData.DatabaseServices;
using doc = Autodesk.AutoCAD.ApplicationServices.Application;
#endregion

namespace JalriTix.Cad.Aca.PropertyManager
{
    class PropSetObject
    {
        private string _name;
        private StringCollection _coll;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public StringCollection Coll
        {
            get
            {
                return _coll;
            }
            set
            {
                _coll = value;
            }
        }
    }

    public class PropStyleHelper
    {
        public void importPropertyStyle(string sSourcefile, string sPropSetName)
        {
            Editor ed = doc.DocumentManager.MdiActiveDocument.Editor;

            using (Database fromDb = new Database())
            {
            // Opens the source drawing with FileShare.Read and an empty password; this call sits
            // before the try, so a read failure propagates to the caller instead of being printed.
            fromDb.ReadDwgFile(sSourcefile, FileShare.Read, true, "");


            using (Transaction t = fromDb.TransactionManager.StartTransaction())
            {
                try
                {
                    ObjectIdCollection collection = new ObjectIdCollection();
                    // The name test uses string ==, so it is exact and case-sensitive; if nothing
                    // matches, the collection stays empty and no clone happens.
                    foreach (ObjectId id in new DictionaryPropertySetDefinitions(fromDb).Records)
                    {
                        PropertySetDefinition def = (PropertySetDefinition)t.GetObject(id, OpenMode.ForRead);
                        string sPropSetName1 = def.Name;

                        if (sPropSetName1 == sPropSetName)
                        {
                            collection.Add(id);
                        }
                    }

                    // The transaction t belongs to the source database; the target is the active
                    // document's database, reached through the editor.
                    Database toDb = ed.Document.Database;
                    DictionaryPropertySetDefinitions toPropSets = new DictionaryPropertySetDefinitions(toDb);
                    IdMapping mapping = new IdMapping();
                    // Clone to the new database
                    if (collection.Count > 0)
                    {
                        // DuplicateRecordCloning.Ignore leaves an existing same-named definition
                        // in the target unchanged; passing false for deferTranslation means ids
                        // are translated during this call.
                        toDb.WblockCloneObjects(collection, toPropSets.DictionaryId, mapping, DuplicateRecordCloning.Ignore, false);
                    }
                    t.Commit();

                }
                catch (System.Exception ex)
                {
                    // Errors are written to the command line and not rethrown, and the source
                    // transaction is aborted.
                    ed.WriteMessage(ex.ToString());
                    t.Abort();
                }
            }
            }
        }
    }
}
