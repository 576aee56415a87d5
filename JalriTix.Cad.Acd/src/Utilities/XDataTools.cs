using System;
using System.Collections.Specialized;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;


namespace JalriTix.Cad.Acd.Utilities
{
    public class XDataTools
    {
        /// <summary>
        /// Returns every xdata value as a string, for all applications; appname is not used as a
        /// filter.
        /// </summary>
        public static StringCollection GetXData(string appname, bool automode, ObjectId id)
        {
            StringCollection scoll = new StringCollection();
            //define current document, editor, selectsetoptions and bool
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = acDoc.Editor;
            bool bentityselected = false;

            ObjectId resoid = ObjectId.Null;
            // In interactive mode the id argument is ignored and the user picks the entity.
            if (!automode)
            {
                PromptEntityResult res = ed.GetEntity(new PromptEntityOptions("\nSelect entity: "));
                if (res.Status == PromptStatus.OK)
                {
                    resoid = res.ObjectId;
                    bentityselected = true;
                }
            }
            else
            {
                resoid = id;
                bentityselected = true;
            }
           
            if (bentityselected == true)
            {
            //start transaction
                using (Transaction tr = acDoc.TransactionManager.StartTransaction())
                {
                    //get XData assocaited with selected entity
                    ResultBuffer rb = tr.GetObject(resoid, OpenMode.ForRead).XData;
                    // Without xdata an empty collection is returned.
                    if (rb == null)
                        ed.WriteMessage("\nEntity doesn't have any XData attached.");
                    else
                    {
                        //use an enumerator to step through the returned buffers, printing formatted results
                        int index = 0;
                        foreach (TypedValue tv in rb)
                        {
                            if (!automode)
                            {
                                // Values are echoed only interactively; automode stays silent.
                                ed.WriteMessage("\nTypedValue {0} - type: {1}, value: {2}", new object[] { index++, tv.TypeCode, tv.Value });
                            }
                            //stringcollection to return in calling method if needed
                            scoll.Add(tv.Value.ToString());
                        }
                        //dispose of result buffer using implict .NET dispose method
                        rb.Dispose();
                       
                    }
                    //commit transaction
                    tr.Commit();
                }
            }
            return scoll;
        }
        
        /// <summary>
        /// This method writes the xdata to an entity
        /// </summary>
        /// <param name="appname">The name of the appication which is writing the xdata</param>
        /// <param name="value">The string value to be written</param>
        /// <param name="automode">true if it should run in automode, thus without user interaction</param>
        /// <param name="id">the objectid of the entity</param>
        public static void SetXData(string appname,string value, bool automode, ObjectId id)
        {
            //define current document, editor, selectsetoptions and bool
            Document accDoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = accDoc.Editor;
            bool bentityselected = false;

            ObjectId resoid = ObjectId.Null;
            if (!automode)
            {
                PromptEntityResult res = ed.GetEntity(new PromptEntityOptions("\nSelect entity: "));
                if (res.Status == PromptStatus.OK)
                {
                    resoid = res.ObjectId;
                    bentityselected = true;
                }
            }
            else
            {
                resoid = id;
                bentityselected = true;
            }
           
            if (bentityselected == true)
            {
            //start transaction
                using (Transaction tr = accDoc.TransactionManager.StartTransaction())
                {
                   //get the object from the right ObjectId
                    DBObject obj = tr.GetObject(resoid, OpenMode.ForWrite);
                   //call helper method to make sure an entry is added to the RegAppTable (the valid storage area)
                    AddRegAppTableRecord(appname);
                   //create new result buffer and add values the the buffer
                   ResultBuffer rb = new ResultBuffer(
                                                      new TypedValue(1001, appname),
                                                      new TypedValue(1000, value)
                                                     );
                   //set the XData for the entity
                   obj.XData = rb;
                   // The object keeps its own copy, so the buffer may be released.
                   rb.Dispose();
                   //commit the transaction
                   tr.Commit();
                }
            }
        }

        /// <summary>
        /// This method is used to remove the xdata from an entity
        /// </summary>
        /// <param name="appname">The name of the appication which is writing the xdata</param>
        /// <param name="automode">true if it should run in automode, thus without user interaction</param>
        /// <param name="id">the objectid of the entity</param>
        public static void RemoveXData(string appname, bool automode, ObjectId id)
        {
            //define current document, editor, selectsetoptions and bool
             Document accDoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = accDoc.Editor;
            bool bentityselected = false;

            ObjectId resoid = ObjectId.Null;
            if (!automode)
            {
                PromptEntityResult res = ed.GetEntity(new PromptEntityOptions("\nSelect entity: "));
                if (res.Status == PromptStatus.OK)
                {
                    resoid = res.ObjectId;
                    bentityselected = true;
                }
            }
            else
            {
                resoid = id;
                bentityselected = true;
            }
           
            if (bentityselected == true)
            {
            //start transaction
                using (Transaction tr = accDoc.TransactionManager.StartTransaction())
                {
                   //get the object from the right ObjectId
                    DBObject obj = tr.GetObject(resoid, OpenMode.ForWrite);
                   //call helper method to make sure an entry is added to the RegAppTable (the valid storage area)
                   AddRegAppTableRecord(appname);
                   //create a result buffer holding only the application name
                   ResultBuffer rb = new ResultBuffer(new TypedValue(1001, appname));
                   // after this line there is no more xdata of this application on the entity
                   obj.XData = rb;
                   rb.Dispose();
                //commit the transaction
                tr.Commit();
                }
            }
        }

        #region Helper methods
        //helper/utility method used elsewhere in this class

        /// <summary>
        /// Create the RegApp name if it does not exist already
        /// </summary>
        /// <param name="regAppName">The string value of the RegApp that you wish to create</param>
        static void AddRegAppTableRecord(string regAppName)
        {
            Document accDoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = accDoc.Editor;
            Database db = accDoc.Database;
            using (Transaction tr = accDoc.TransactionManager.StartTransaction())
            {
                RegAppTable rat = (RegAppTable)tr.GetObject(db.RegAppTableId,
                                                            OpenMode.ForRead, false);
                // Has prevents duplicates; the table is upgraded to write only when a record is
                // added.
                if (!rat.Has(regAppName))
                {
                    rat.UpgradeOpen();
                    RegAppTableRecord ratr = new RegAppTableRecord();
                    ratr.Name = regAppName;
                    rat.Add(ratr);
                    tr.AddNewlyCreatedDBObject(ratr, true);
                }
                //commit the transaction
                tr.Commit();
            }

        }
        #endregion
    }
}
