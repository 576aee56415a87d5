/*
 * Static helpers that read and change the layout dictionary of an AutoCAD drawing database. Each
 * method opens and closes its own transaction, and no state is kept between calls. The listing and
 * lookup methods only read, so they abort their transactions. Renaming and removing commit even
 * after an exception has been swallowed, while creation and import commit after writing.
 * ImportLayout reads a second drawing into a side database, clones one layout's entities into a
 * new paper space block of the active drawing, and builds a matching layout and, where needed,
 * plot settings there.
 */
namespace JalriTix.Cad.Acd.Layout
{
    using System;
    using System.Collections.Generic;

    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.EditorInput;

    public static class LayoutMgr
    {
        /// <summary>
        /// Writes a header and then each key of the active drawing's layout dictionary to the
        /// command line, one per line, in dictionary order.
        /// </summary>
        public static void ListLayouts()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                DBDictionary layouts = tr.GetObject(db.LayoutDictionaryId, OpenMode.ForRead) as DBDictionary;
                doc.Editor.WriteMessage("\nLayouts:");
                foreach (DBDictionaryEntry entry in layouts)
                {
                    doc.Editor.WriteMessage("\n  " + entry.Key);
                }
                // Nothing was changed, so the read-only transaction is discarded instead of
                // committed.
                tr.Abort();
            }
        }

        /// <summary>
        /// Returns the id of the named layout in the active drawing, or ObjectId.Null when the
        /// dictionary has no entry of that name.
        /// </summary>
        public static ObjectId GetLayoutId(string layoutname)
        {
            ObjectId id = ObjectId.Null;
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                DBDictionary layouts = tr.GetObject(db.LayoutDictionaryId, OpenMode.ForRead) as DBDictionary;
                if (layouts.Contains(layoutname))
                {
                    // The layout is opened through the entry's id, so the id read back from it is
                    // the same one the dictionary holds.
                    var lays = layouts.GetAt(layoutname).GetObject(OpenMode.ForRead) as Layout;
                    id = lays.ObjectId;
                }
                // Aborting is harmless here because only the id leaves the transaction, and it
                // stays valid after the transaction ends.
                tr.Abort();
            }
            return id;
        }

        /// <summary>
        /// Renames the layout only when sourceName exists. Any exception is caught and dropped, and
        /// the transaction commits either way, so the caller gets no signal whether the rename
        /// happened.
        /// </summary>
        static public void RenameLayout(Database acCurDb, string sourceName, string targetName)
        {
            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                try
                {
                    // Get the layout dictionary of the current database
                    DBDictionary layoutDic = tr.GetObject(acCurDb.LayoutDictionaryId, OpenMode.ForRead) as DBDictionary;

                    // Name matching is left to the dictionary; a missing source name simply leaves
                    // every layout unchanged.
                    if (layoutDic.Contains(sourceName))
                        (layoutDic.GetAt(sourceName).GetObject(OpenMode.ForWrite) as Layout).LayoutName = targetName;
                }
                catch (Exception)
                {
                }
                tr.Commit();
            }
        }
        /// <summary>
        /// Removes every layout entry except "Model" and targetName. Exceptions are swallowed and
        /// the transaction still commits.
        /// </summary>
        static public void RemoveUnusedLayouts(Database acCurDb, string targetName)
        {
            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                try
                {
                    // Get the layout dictionary of the current database
                    DBDictionary layoutDic = tr.GetObject(acCurDb.LayoutDictionaryId, OpenMode.ForRead) as DBDictionary;
                    List<string> layoutNames = new List<string>();
                    // Names are collected first and removed in a second loop, so the dictionary is
                    // not changed while it is being enumerated.
                    foreach (DBDictionaryEntry item in layoutDic)
                    {
                        string sLay = item.Key;
                        if ((sLay != "Model") && (sLay != targetName))
                            layoutNames.Add(sLay);
                    }
                    // The dictionary is upgraded to write only when there is at least one entry to
                    // remove; with nothing to remove it stays open for read.
                    if (0 < layoutNames.Count)
                    {
                        layoutDic.UpgradeOpen();
                        foreach (string name in layoutNames)
                        {
                            // The extra Contains check skips any name that is no longer present
                            // when the second loop reaches it.
                            if (layoutDic.Contains(name))
                                layoutDic.Remove(name);
                        }
                    }
                }
                catch (Exception)
                {
                }
                tr.Commit();
            }
        }
        ///<summary>
        ///Creates a new layout with the given name,
        ///makes it current, and then displays its tab order,
        ///tabSelected status, and block table record ID.
        ///</summary>
        public static void CreateLayout(string name)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                LayoutManager acLayoutMgr;
                acLayoutMgr = LayoutManager.Current;
                ObjectId layoutId;
                // LayoutManager.Current works on the current document and adds the new layout to
                // its dictionary, returning the new layout's id.
                layoutId = acLayoutMgr.CreateLayout(name);
                Layout acLayout;
                acLayout = tr.GetObject(layoutId, OpenMode.ForRead) as Layout;
                // Switches to the new layout only when its tab is not already the selected one, so
                // the printed Tab Selected status reflects that switch.
                if (!acLayout.TabSelected) acLayoutMgr.CurrentLayout = acLayout.LayoutName;
                doc.Editor.WriteMessage("\nTab Order: " + acLayout.TabOrder.ToString() +
                "\nTab Selected: " + acLayout.TabSelected.ToString() +
                "\nBlock Table Record ID: " + acLayout.BlockTableRecordId.ToString());
                tr.Commit();
            }
        }

        ///<summary>
        ///Loads an existing layout from another named DWG file.
        ///</summary>
        public static void ImportLayout(string layoutName, string filename)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            // Create a new database
            Database newDb = new Database(false, true);
            // Read the DWG into a side database
            newDb.ReadDwgFile(filename, FileOpenMode.OpenForReadAndAllShare, true, "");
            // This transaction only reads the side database and is aborted at the end in both
            // branches.
            using (Transaction transaction = newDb.TransactionManager.StartTransaction())
            {
                // Open the Layout dictionary
                DBDictionary lays = transaction.GetObject(newDb.LayoutDictionaryId, OpenMode.ForRead) as DBDictionary;
                if (lays.Contains(layoutName)) // Make sure the named Layout exists in the external DWG
                {
                    // Get the Layout object
                    Layout layout = lays.GetAt(layoutName).GetObject(OpenMode.ForRead) as Layout;
                    // Get the associated block table record
                    BlockTableRecord btr = transaction.GetObject(layout.BlockTableRecordId, OpenMode.ForRead) as BlockTableRecord;

                    // Collect the btr objects stored in the id collection
                    ObjectIdCollection idCol = new ObjectIdCollection();
                    // Every entity id owned by the source layout's block table record is gathered
                    // here; these are the objects cloned into the new paper space block.
                    foreach (ObjectId id in btr)
                    {
                        idCol.Add(id);
                    }


                    // Create a transaction in our current database
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        // The block table is opened for write because a new paper space record is
                        // added to it below.
                        BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable;
                        using (BlockTableRecord space = new BlockTableRecord())
                        {
                            // Starts from the source dictionary's count, skipping names already in
                            // use. Example: a source with Model, Layout1 and Layout2 starts at "*Paper_Space2".
                            int i = lays.Count - 1; // The Model layout
                            while (bt.Has("*Paper_Space" + i.ToString())) i++;
                            space.Name = "*Paper_Space" + i.ToString();
                            bt.Add(space);
                            // Registering the new record with the transaction lets it commit or
                            // roll back together with the rest of the import.
                            tr.AddNewlyCreatedDBObject(space, true);
                            // Clone the objects into the current database
                            // from the newly created btr it created
                            newDb.WblockCloneObjects(idCol, space.ObjectId,
                                                     new IdMapping(),
                                                     DuplicateRecordCloning.Ignore, false);
                            // Add the new Layout to the Layout Dictionary
                            DBDictionary laydict = (DBDictionary)tr.GetObject(db.LayoutDictionaryId, OpenMode.ForWrite);
                            // Clone the Layout from the new database
                            using (Layout acLayCloned = new Layout())
                            {
                                acLayCloned.LayoutName = layoutName;
                                // Binds the new layout to the freshly added paper space block
                                // before its settings are copied from the source layout.
                                acLayCloned.AddToLayoutDictionary(db, space.ObjectId);
                                tr.AddNewlyCreatedDBObject(acLayCloned, true);
                                // Copies the source layout's settings onto the new layout after it
                                // has been added to the dictionary.
                                acLayCloned.CopyFrom(layout);
                                // Copy dictionary
                                DBDictionary pltSettDict = (DBDictionary)tr.GetObject(db.PlotSettingsDictionaryId, OpenMode.ForRead);
                                // Plot settings are copied only when the layout names a plot
                                // settings entry and the current drawing has none of that name; an
                                // existing entry of the same name is kept untouched.
                                if (System.String.Compare(acLayCloned.PlotSettingsName, "") != 0 && !pltSettDict.Contains(acLayCloned.PlotSettingsName))
                                {
                                    pltSettDict.UpgradeOpen();
                                    using (PlotSettings acPltSetClon = new PlotSettings(acLayCloned.ModelType))
                                    {
                                        acPltSetClon.PlotSettingsName = acLayCloned.PlotSettingsName;
                                        acPltSetClon.AddToPlotSettingsDictionary(db);
                                        tr.AddNewlyCreatedDBObject(acPltSetClon, true);
                                        // Copyobject

                                        DBDictionary newDic = (DBDictionary)newDb.PlotSettingsDictionaryId.GetObject(OpenMode.ForRead);
                                        // Reads the same-named plot settings from the side
                                        // database's dictionary, so that their values can be
                                        // copied onto the new entry.
                                        PlotSettings acPltSetOrig = (PlotSettings)newDic.GetAt(acLayCloned.PlotSettingsName).GetObject(OpenMode.ForRead);
                                        acPltSetClon.CopyFrom(acPltSetOrig);
                                    }
                                }
                            }
                        }
                        // Regenerates the display before committing, so the imported layout's
                        // content is drawn.
                        doc.Editor.Regen();
                        tr.Commit();
                    }
                }
                else
                {
                    // When the layout is missing from the source drawing, only this message is
                    // written and the current drawing is not touched.
                    doc.Editor.WriteMessage("\nLayout '" + layoutName + "' could not be imported from '" + filename + "'.");
                }
                transaction.Abort();
            }
            // Releases the side database once both transactions have ended.
            newDb.Dispose();
        }
    }
}
