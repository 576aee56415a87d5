using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;

namespace JalriTix.Cad.Acd.Utilities
{
    /// <summary>
    /// Class dealing with storing and reading registration records in the drawing's dictionaries
    /// </summary>
    public class AppRegistration
    {
        /// <summary>
        /// Class constructor; empty
        /// </summary>
        public AppRegistration()
        {
        }

        /// <summary>
        /// Gets the dictionary with the given name from the named objects dictionary of the
        /// active drawing, creating it when it does not exist yet.
        /// </summary>
        /// <param name="companyName">Denotes the name of the dictionary</param>
        /// <returns>The id of the dictionary, or an empty id on failure</returns>
        public ObjectId CreateBaseDictionaryEntry(String companyName)
        {
            // A default id is null, and it stays null and is returned when any step fails.
            ObjectId objDictFileId = new ObjectId();
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Transaction acTrans = db.TransactionManager.StartTransaction();
            try
            {
                DBDictionary dbDict = (DBDictionary)acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead, false);
                DBDictionary subDbDict;
                try
                {
                    // GetAt throws when the key is missing, so a failed lookup is the signal to
                    // create the dictionary.
                    subDbDict = (DBDictionary)acTrans.GetObject(dbDict.GetAt(companyName), OpenMode.ForRead);
                    objDictFileId = subDbDict.ObjectId;
                }
                catch (Exception)
                {
                    subDbDict = new DBDictionary();
                    // The parent was opened for read and must be upgraded before SetAt.
                    dbDict.UpgradeOpen();
                    dbDict.SetAt(companyName, subDbDict);
                    // Registers the new dictionary with the transaction so that the commit writes
                    // it to the drawing.
                    db.TransactionManager.AddNewlyCreatedDBObject(subDbDict, true);
                    objDictFileId = subDbDict.ObjectId;
                }

                acTrans.Commit();
            }
            catch (Exception)
            {
            }
            return objDictFileId;
        }

        /// <summary>
        /// Gets the child dictionary with the given name from the parent dictionary,
        /// creating it when it does not exist yet.
        /// </summary>
        /// <param name="parentDictId">Denotes the id of the parent dictionary</param>
        /// <param name="childDictName">Denotes the name of the child dictionary</param>
        /// <returns>The id of the child dictionary, or an empty id on failure</returns>
        public ObjectId CreateDictionaryEntry(ObjectId parentDictId, String childDictName)
        {
            ObjectId objChildDictFileId = new ObjectId();
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Transaction acTrans = db.TransactionManager.StartTransaction();
            try
            {
                // This fails, leaving the null id, when the parent id is null or does not name a
                // dictionary.
                DBDictionary dbDict = (DBDictionary)acTrans.GetObject(parentDictId, OpenMode.ForRead, false);
                DBDictionary subDbDict;
                try
                {
                    // A missing name throws here as well and leads to creation.
                    subDbDict = (DBDictionary)acTrans.GetObject(dbDict.GetAt(childDictName), OpenMode.ForRead);
                    objChildDictFileId = subDbDict.ObjectId;
                }
                catch (Exception)
                {
                    subDbDict = new DBDictionary();
                    dbDict.UpgradeOpen();
                    dbDict.SetAt(childDictName, subDbDict);
                    db.TransactionManager.AddNewlyCreatedDBObject(subDbDict, true);
                    objChildDictFileId = subDbDict.ObjectId;
                }

                acTrans.Commit();
            }
            catch (Exception)
            {
            }
            return objChildDictFileId;
        }

        /// <summary>
        /// Writes or reads a registration record in the module dictionary of the active drawing.
        /// </summary>
        /// <param name="sMyCompany">
        /// Denotes the name of the base dictionary
        /// </param>
        /// <param name="sModuleName">
        /// Denotes the name of the module dictionary
        /// </param>
        /// <param name="sRegName">
        /// Denotes the key of the record
        /// </param>
        /// <param name="xRec">
        /// Denotes the Xrecord to write, or receives the record read (null when not found)
        /// </param>
        /// <param name="bSet">
        /// True to write the record, false to read it
        /// </param>
        public void CheckRegistrationInformationForDWG(string sMyCompany, string sModuleName, string sRegName,
            ref Xrecord xRec, Boolean bSet)
        {
            try
            {
                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                // The company dictionary comes first, then the module dictionary inside it. A
                // failure here yields a null id, which makes the lookup below fail.
                ObjectId objBaseDictFileId = CreateBaseDictionaryEntry(sMyCompany);
                ObjectId objDictFileId = CreateDictionaryEntry(objBaseDictFileId,sModuleName);
                // This method needs a transaction of its own, since each helper above commits its
                // own.
                Transaction trans = db.TransactionManager.StartTransaction();
                try
                {
                    // Any failure from here on is swallowed, and on a read xRec then keeps
                    // whatever the caller passed in.
                    DBDictionary dbDict = (DBDictionary)trans.GetObject(objDictFileId, OpenMode.ForRead, false);
                    //checking if record exists
                    if (!dbDict.Contains(sRegName))
                    {
                        //not, thus should be created
                        if (bSet == true)
                        {
                            //writing to dictionary
                            dbDict.UpgradeOpen();
                            // xRec must be a new object not yet in the drawing, because it is
                            // handed to the transaction as newly created.
                            dbDict.SetAt(sRegName, xRec);
                            db.TransactionManager.AddNewlyCreatedDBObject(xRec, true);
                        }
                        else
                        {
                            // Reading a key that does not exist yields null.
                            xRec = null;
                        }
                    }
                    else
                    {
                        //exists, thus information should be overwritten (if set == true) or read
                        if (bSet == true)
                        {
                            //writing to dictionary
                            dbDict.UpgradeOpen();
                            // SetAt on an existing key replaces the old entry, so xRec must again
                            // be a new object.
                            dbDict.SetAt(sRegName, xRec);
                            db.TransactionManager.AddNewlyCreatedDBObject(xRec, true);
                            
                        }
                        else
                        {
                            //reading dictionary
                            ObjectId objRecId = dbDict.GetAt(sRegName);
                            Xrecord xRecNew = (Xrecord)trans.GetObject(objRecId, OpenMode.ForRead, false);
                            xRec = xRecNew;
                        }
                    }
                    // Without this commit, any write above is discarded.
                    trans.Commit();
                }
                catch (Exception)
                {
                }
                    
            }
            catch (Exception)
            {
            }
        }
    }
}
