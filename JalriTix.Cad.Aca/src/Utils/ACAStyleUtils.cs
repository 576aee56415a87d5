/*
 * Copies a named style definition from another drawing file into the working drawing, and reads
 * the name of an entity's style. ImportStyle reads the source file into a side database held in
 * the static dbSource field. It gets the matching style dictionary from GetDictionary, looks the
 * name up, and clones that record across with CloningHelper. The finally block disposes and clears
 * the side database whatever the outcome, and errors go to an editor captured once, at type
 * initialisation.
 */
using Autodesk.Aec.ApplicationServices.Utility;
using Autodesk.Aec.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.IO;
using System.Windows.Forms;

namespace JalriTix.Cad.Aca.Utils
{
    public static class ACAStyleUtils
    {
        /// <summary>
        /// Set in the static initialiser, so it stays bound to whichever document was active when
        /// the class was first used, even after the user switches drawings.
        /// </summary>
        private static Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
        /// <summary>
        /// Only holds a value during an ImportStyle call; its finally block disposes and clears it.
        /// </summary>
        private static Database dbSource = null;
        private static string m_dbSourcePath = "";

        /// <summary>
        /// 取得Style的名稱
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        public static string GetStyleName(Autodesk.Aec.DatabaseServices.Entity ent)
        {
            var styleName = "";

            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction t = doc.TransactionManager.StartTransaction())
            {
                // StyleId refers to the style's record in its dictionary, and AlternateName is
                // taken as the name; the transaction is then aborted because nothing was changed.
                DictionaryRecord dr = t.GetObject(ent.StyleId, OpenMode.ForRead) as DictionaryRecord;
                styleName = dr.AlternateName;
                t.Abort();
            }

            return styleName;
        }

        /// <summary>
        /// 匯入Style
        /// </summary>
        /// <param name="sourceDrawingPath"></param>
        /// <param name="sStyleName"></param>
        /// <param name="sType"></param>
        public static void ImportStyle(string sourceDrawingPath, string sStyleName, StyleType sType)
        {
            try
            {
                var dest = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;

                // A null, empty or missing path stops here with a message box, before any database
                // is opened.
                if (String.IsNullOrEmpty(sourceDrawingPath) || System.IO.File.Exists(sourceDrawingPath) == false)
                {
                    MessageBox.Show(String.Format("File {0} not found!\n", sourceDrawingPath));
                    return;
                }

                // This database has no default drawing and no document; it is filled from the file
                // with read sharing and serves only as the clone source.
                dbSource = new Database(false, true);
                dbSource.ReadDwgFile(sourceDrawingPath, FileShare.Read, true, "");
                m_dbSourcePath = sourceDrawingPath;

                Autodesk.Aec.DatabaseServices.Dictionary dict = null;

                dict = GetDictionary(sType, dbSource);
                // Style types other than PropertySet and MVBlockDef give no dictionary, so nothing
                // is imported.
                if (dict == null) return;


                try
                {
                    Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection idAry = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction t = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            // GetAt throws when the name is absent; the exception is swallowed,
                            // which leaves idAry empty for the clone below.
                            idAry.Add(dict.GetAt(sStyleName));
                        }
                        catch (Exception)
                        {
                        }


                        CloningHelper ch = new CloningHelper();
                        // On a name clash with a style already in the destination, the merge
                        // behaviour is Preserve.
                        ch.MergeType = DictionaryRecordMergeBehavior.Preserve;
                        ch.Clone(
                            dbSource, //source of the objects
                            dest, //this is where the object is going
                            idAry, // list of objects
                            dict.RecordType,// this is the type of object you are handling
                            true
                        );
                        t.Commit();
                    }
                }
                catch (System.Exception ex)
                {
                    ed.WriteMessage(ex.Message);
                }
            }
            catch (System.Exception ex)
            {
                // Failures from reading the file or building the dictionary land here; errors
                // during the clone are caught by the inner handler.
                ed.WriteMessage(ex.Message);
            }
            finally
            {
                if (dbSource != null)
                {
                    dbSource.Dispose();
                    dbSource = null;
                }
            }
        }

        /// <summary>
        /// 取得Style的清單
        /// </summary>
        /// <param name="sType"></param>
        /// <param name="dbSource"></param>
        /// <returns></returns>
        public static Autodesk.Aec.DatabaseServices.Dictionary GetDictionary(StyleType sType, Database dbSource)
        {
            Autodesk.Aec.DatabaseServices.Dictionary dict = null;
            // Builds a dictionary over the given database; for any other StyleType the result
            // stays null, and callers must check for that.
            switch (sType)
            {
                case StyleType.PropertySet:
                    dict = new Autodesk.Aec.PropertyData.DatabaseServices.DictionaryPropertySetDefinitions(dbSource);
                    break;
                case StyleType.MVBlockDef:
                    dict = new DictionaryMultiViewBlockDefinition(dbSource);
                    break;
                default:
                    break;
            }

            return dict;
        }
    }
}
