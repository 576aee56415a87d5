/*
 * Provides string and class-name helpers plus a command routine that lets the user pick objects by
 * their properties. SelectByProperties uses the pickfirst set if one exists, otherwise it prompts
 * for a single object. It then opens the selection inside a transaction and finds the first object
 * that casts to Geo. That object is passed to PropSelectionDlg, and on OK the dialog's
 * CheckedProperties sets the implied selection in the active database.
 */
using Autodesk.Aec.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Aec.PropertyData.DatabaseServices;
using System;
using System.IO;

namespace JalriTix.Cad.Aca.PropertyManager
{
    public static class Utils
    {
        public static bool StrEqual(string s, string s2)
        {
            // Culture-aware and case-insensitive; a null s throws NullReferenceException, while a
            // null s2 gives false.
            return s.Equals(s2, StringComparison.CurrentCultureIgnoreCase);
        }

        public static bool IsValid(string s)
        {
            // Both null and the empty string return false.
            return ((s != null) && s.Length > 0);
        }

        public static bool IsDirectory(string s)
        {
            return (IsValid(s) && Directory.Exists(s));
        }
        /// <summary>
        /// Strips at most one leading prefix, tested in the order ACDB, AECDB, AECBDB, ignoring
        /// case: "AecDbWall" gives "Wall" and "AcDbLine" gives "Line". A name with none of these
        /// prefixes is returned unchanged, and a null argument throws.
        /// </summary>
        public static string GetClassName(string className)
        {
            string name = className;
            if (className.StartsWith("ACDB", StringComparison.CurrentCultureIgnoreCase))
            {
                name = className.Substring("ACDB".Length);
            }
            else if (className.StartsWith("AECDB", StringComparison.CurrentCultureIgnoreCase))
            {
                name = className.Substring("AECDB".Length);
            }
            else if (className.StartsWith("AECBDB", StringComparison.CurrentCultureIgnoreCase))
            {
                name = className.Substring("AECBDB".Length);
            }
            return name;
        }

        public static void SelectByProperties()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            try
            {
                PromptSelectionResult res = ed.SelectImplied();
                // SelectImplied reports Error when there is no pickfirst set, so the user is
                // prompted for exactly one object instead.
                if (res.Status == PromptStatus.Error)
                {
                    PromptSelectionOptions opts = new PromptSelectionOptions();
                    opts.MessageForAdding = "\nSelect object to list: ";
                    opts.SingleOnly = true;
                    res = ed.GetSelection(opts);
                }
                else
                {
                    // Clear the selection
                    ed.SetImpliedSelection(new ObjectId[0]);
                }

                if (res.Status == PromptStatus.OK)
                {
                    // Start a transaction
                    Transaction tr = doc.TransactionManager.StartTransaction();

                    using (tr)
                    {
                        try
                        {
                            // Loop through the selection to find an AEC object
                            foreach (ObjectId id in res.Value.GetObjectIds())
                            {
                                // The as cast yields null for objects that are not Geo, and those
                                // are skipped. Both dialog outcomes end in break, so only the
                                // first Geo object found is handled.
                                Geo geo = tr.GetObject(id, OpenMode.ForRead) as Geo;
                                if (geo != null)
                                {
                                    PropSelectionDlg dlg =
                                        new PropSelectionDlg(geo, tr);
                                    if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        Database db =
                                            doc.Database;
                                        // Runs inside the same transaction, which is committed
                                        // afterwards whether the dialog returned OK or was
                                        // cancelled.
                                        dlg.CheckedProperties.
                                            SetImpliedSelectionSet(db, tr, ed);
                                    }
                                    break;
                                }
                            }
                            tr.Commit();
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception ex)
                        {
                            // Only AutoCAD runtime exceptions are caught here; the transaction is
                            // aborted and other exception types propagate.
                            ed.WriteMessage(ex.Message);
                            tr.Abort();
                        }
                    }
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                // Catches runtime errors raised by the selection calls outside the transaction.
                ed.WriteMessage(ex.Message);
            }
        }
    }

}
