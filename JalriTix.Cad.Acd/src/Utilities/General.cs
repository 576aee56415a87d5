using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using TransactionManager = Autodesk.AutoCAD.DatabaseServices.TransactionManager;

namespace JalriTix.Cad.Acd.Utilities
{
    /// <summary>
    /// This is a General Helper class for AutoCAD commonly used tasks, methods, properties.
    /// </summary>  
    public static class General
    {

        /// <summary>
        /// Returns the culture name for the product's language id, for example "en-US".
        /// </summary>
        public static string WhichLanguage()
        {
            System.Globalization.CultureInfo CultureForSelectedLanguage =
            new System.Globalization.CultureInfo(Autodesk.AutoCAD.Runtime.SystemObjects.DynamicLinker.ProductLcid);
            return CultureForSelectedLanguage.Name;
        }




        /// <summary>
        /// Ensures sFile is open: it activates an already open document with that name, or opens it
        /// read-write; returns true on success.
        /// </summary>
        public static bool FileIsOpen(string sFile)
        {
            string doclist = "These docs were closed \n";
            bool bRet = false;
            bool bFound = false;
            
            DocumentCollection docs = Application.DocumentManager;            

            try
            {
                // Names are compared exactly, so differences in case or path spelling cause a
                // second copy to be opened.
                if (Application.DocumentManager.MdiActiveDocument.Name == sFile)
                {
                    bRet = true;
                    return bRet;
                }

                foreach (Document doc in docs)
                {
                    if (doc.Name == sFile)
                    {
                        // If several documents match, the last one stays active.
                        Application.DocumentManager.MdiActiveDocument = doc;
                        bFound = true;
                        bRet = true;
                    }
                }


                //if it is not found then open the file
                if (!bFound)
                {
                    foreach (Document doc in docs)
                    {
                        // doclist is built but never used.
                        doclist += doc.Name + "\n";
                    }


                    docs.Open(sFile, false);

                    // Opening the file returns true, as does activating a document found in the loop.
                    bRet = true;
                }

                return bRet;
            }
            catch (System.Exception)
            {
                // Any failure, including having no active document, yields false.
                return bRet;
            }
        }

        /// <summary>
        /// This method allows you to send a command to AutoCAD document
        /// </summary>
        /// <param name="sCommand">Sepcify the text to be executed on AutoCAD Document.</param>	
        /// <remarks>There are no errors on return. No errors are display for commands that fail (set menuecho 1)</remarks>	
        public static void SendString(string sCommand)
        {
            // The command is queued and runs after the current command returns, echoed to the
            // command line; activation is requested.
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(sCommand, false, false, true);
        }

         /// <summary>
        /// Static procedure within "General" class to open 
        /// entities using the passed Object as reference		
        /// </summary>
        ///<param name="myObj">This is DBObject.</param>
        ///<param name="id">This is ObjectId of the DBObject.</param>	
        public static void OpenObjectForRead(out DBObject myObj, ObjectId id)
        {
            // Requires an active document; the id must belong to its database. The transaction is
            // committed, so inside the caller's transaction the object stays open until that one
            // ends.
            TransactionManager tm = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            myObj = null;

            using (Transaction tr = tm.StartTransaction())
            {
                try
                {
                    myObj = tr.GetObject(id, OpenMode.ForRead);
                }
                catch (System.Exception)
                {
                    myObj = null;
                }
                tr.Commit();
            }
        }

        public static void PrintEntityNameAndType() 
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            JalriTix.Cad.Acd.Utilities.Selection selObjConfig = new JalriTix.Cad.Acd.Utilities.Selection();
            selObjConfig.AddMessage = "Please select a single entity";
            
            if (selObjConfig.CollectObjectIDs(true))
            {
                ObjectId[] selObjects = new ObjectId[selObjConfig.ObjectIDs.Count];
                selObjConfig.ObjectIDs.CopyTo(selObjects, 0);        

            
                TransactionManager tm = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager;
                Entity acEnt = null;
                using (Transaction tr = tm.StartTransaction())
                {
                    foreach (ObjectId obj in selObjects)
                    {
                        try
                        {
                            // The cast throws for non-entities, which the empty catch silently
                            // skips.
                            acEnt = (Entity) tr.GetObject(obj, OpenMode.ForRead);
                            if (acEnt != null)
                            {
                                acDoc.Editor.WriteMessage(string.Format("Entity name : {0}\nEntity type : {1}\n",
                                    acEnt.GetType().Name, acEnt.GetType().ToString()));
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Returns null when no document is open, and GetEditor then throws.
        /// </summary>
        public static Document GetDocument()
        {
            return Application.DocumentManager.MdiActiveDocument;
        }

        public static Editor GetEditor()
        {
            return GetDocument().Editor;
        }

    }
}
