/*
 * Prompts the user in the active drawing to pick one entity and marks it annotative, inside a
 * transaction that is committed once the prompt returns, whether or not anything was picked.
 * attachScale limits picking to text, multiline text, dimension, leader, table and hatch types,
 * and also adds the 1:1, 1:2 and 1:10 scales from the drawing's annotation scale collection.
 * MakeAnnotative accepts only the type the caller passes and adds no scales. Both open the picked
 * object for read, then upgrade it to write before changing it.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;

namespace JalriTix.Cad.Acd.Utilities
{
    /// <summary>
    /// Static class used to create annotative dimensions and texts
    /// </summary>
    public static class AnnotativeUtils
    {
        /// <summary>
        /// Makes an annotative dimension or text and attaches the 1:1, 1:2 and 1:10 scales
        /// </summary>
        public static void attachScale()
        {
            Autodesk.AutoCAD.ApplicationServices.Document ac = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database d = ac.Database;
            Editor e = ac.Editor;

            // The scales added after the pick are looked up by name in this collection.
            ObjectContextCollection objContextColl = d.ObjectContextManager.GetContextCollection("ACDB_ANNOTATIONSCALES");

            Transaction ts = ac.TransactionManager.StartTransaction();
            using (ts)
            {
                // Select the text or dimension you want 
                // to scale
                PromptEntityOptions peo =
                new PromptEntityOptions("\nSelect entity: ");
                peo.SetRejectMessage("\nEntity must support annotation scaling.");
                // With false as the second argument, subclasses also pass, so every dimension kind
                // derived from Dimension is accepted.
                peo.AddAllowedClass(typeof(DBText), false);
                peo.AddAllowedClass(typeof(MText), false);
                peo.AddAllowedClass(typeof(Dimension), false);
                peo.AddAllowedClass(typeof(Leader), false);
                peo.AddAllowedClass(typeof(Table), false);
                peo.AddAllowedClass(typeof(Hatch), false);
                PromptEntityResult result = e.GetEntity(peo);

                // A cancelled prompt gives a null ObjectId, so nothing is changed; the prompt
                // status itself is not checked.
                if (result.ObjectId != ObjectId.Null)
                {
                    DBObject obj = ts.GetObject(result.ObjectId, OpenMode.ForRead);

                    if (obj != null)
                    {
                        // GetObject opened the object for read; UpgradeOpen switches it to write
                        // so Annotative and AddContext can modify it.
                        obj.UpgradeOpen();
                        obj.Annotative = AnnotativeStates.True;
                        obj.AddContext(objContextColl.GetContext("1:1"));
                        obj.AddContext(objContextColl.GetContext("1:2"));
                        obj.AddContext(objContextColl.GetContext("1:10"));
                    }
                }
                // Also reached when nothing was selected, ending the transaction with no changes.
                ts.Commit();
            }
        }
        /// <summary>
        /// Makes Annotative dimensions or texts
        /// </summary>
        /// <param name="type">Denotes type of annotative objects that may be selected</param>
        public static void MakeAnnotative(Type type)
        {
            Autodesk.AutoCAD.ApplicationServices.Document ac = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database d = ac.Database;
            Editor e = ac.Editor;

            ObjectContextCollection objContextColl = d.ObjectContextManager.GetContextCollection("ACDB_ANNOTATIONSCALES");

            Transaction ts = ac.TransactionManager.StartTransaction();
            using (ts)
            {
                // Select the text or dimension you want 
                // to scale
                PromptEntityOptions peo =
                new PromptEntityOptions("\nSelect entity: ");
                peo.SetRejectMessage("\nEntity must support annotation scaling.");
                // Only the given type and, because of false, its subclasses can be picked.
                peo.AddAllowedClass(type, false);
                PromptEntityResult result = e.GetEntity(peo);

                if (result.ObjectId != ObjectId.Null)
                {
                    DBObject obj = ts.GetObject(result.ObjectId, OpenMode.ForRead);

                    if (obj != null)
                    {
                        obj.UpgradeOpen();
                        // No annotation scales are attached here, unlike attachScale.
                        obj.Annotative = AnnotativeStates.True;
                    }
                }
                ts.Commit();
            }
        }
    }
}
