using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using DataProv = Autodesk.AutoCAD.DatabaseServices;

namespace JalriTix.Cad.Acd.Utilities
{
    /// <summary>
    /// Diese Klasse enthält diverse Hilfsfunktionen für Blöcke
    /// </summary>
    public class Blocks
    {
        /// <summary>
        /// Each of these characters is replaced by an underscore in CheckBlockNameForIllegalChars;
        /// the underscore itself is listed, so replacing it changes nothing, and duplicates such as
        /// '=' and '?' only repeat a no-op pass.
        /// </summary>
        const string _invalidChars = "äöüßÄÖÜ_!?=:!§$%/()=?`´+*#\';~|[]{}\\";

        /// <summary>
        /// überprüfen ob ein Block in der Blockdefinition vorhanden ist
        /// </summary>
        /// <param name="sBlockname">Name des zu prüfenden Blocks</param>
        /// <returns>true, wenn der Block vorhanden ist; ansonsten false</returns>
        public bool HasBlockDefinition(string sBlockname)
        {
            bool _blockexists = false;

            Database db = Application.DocumentManager.MdiActiveDocument.Database;

            // The transaction is only used for reading, so it is aborted rather than committed;
            // nothing in the block table changes.
            using (Transaction tr = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);

                if (bt.Has(sBlockname))
                {
                    _blockexists = true;
                }

                // Aborting a read-only transaction discards nothing and avoids the cost of a
                // commit.
                tr.Abort();
            }

            return _blockexists;
        }

        /// <summary>
        /// Liefert die ObjectID eines Blocks zurück, wenn der Block definiert ist
        /// </summary>
        /// <param name="sBlockname">Name der Blockdefinition</param>
        /// <returns>ObjectID der Blockdefinition</returns>
        public ObjectId GetIdForBlockDefinition(string sBlockname)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;

            using (Transaction tr = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                // Has is checked first because the BlockTable indexer throws when the name is not
                // defined.
                if (bt.Has(sBlockname))
                {
                    // The ObjectId read from the table stays valid after the transaction ends, so
                    // aborting before returning is fine.
                    ObjectId id = bt[sBlockname];
                    tr.Abort();
                    return id;
                }

                tr.Abort();
                return ObjectId.Null;
            }
        }

        /// <summary>
        /// Liefert die ObjectID der Blockdefinition zu einem Blockname zurück
        /// </summary>
        /// <param name="Blockname">Name des Blocks dessen Blockdefinition gesucht ist</param>
        /// <param name="db">Datenbank mit der Blockdefinition</param>
        public static ObjectId GetIdForBlockDefinition(Database db, string Blockname)
        {
            // An open-close transaction works on any database, including one that is not open in
            // the editor, such as a side database.
            using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {

                try
                {
                    BlockTable blockTable = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                    if (blockTable.Has(Blockname))
                    {
                        // Returning from inside the using block disposes the transaction without a
                        // commit, which is enough for a read-only lookup.
                        return blockTable[Blockname];
                    }
                    else
                    {
                        return ObjectId.Null;
                    }
                }
                catch (Exception)
                {
                    // Any failure, such as a block table that cannot be read, is reported as
                    // ObjectId.Null, the same result as a missing name.
                    tr.Abort();
                    return ObjectId.Null;
                }
            }
        }

        /// <summary>
        /// Copy blockdefinitions from another drawing
        /// </summary>
        /// <param name="filenameSource">filename of the source drawing</param>
        /// <param name="newBlocknames">List of blocknames to copy</param>
        public static void LoadBlocks(string filenameSource, List<string> newBlocknames)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;

            // The database is created without a default drawing and with no document, so it only
            // holds what ReadDwgFile loads, and the using block releases the source file.
            using (Database db = new Database(false, true))
            {
                try
                {
                    // read the sourcefile
                    db.ReadDwgFile(filenameSource, FileShare.Read, true, "");

                    // get ObjectIds of the blocks from the source drawing
                    ObjectIdCollection newIds = new ObjectIdCollection();
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                        // Names missing from the source drawing are skipped silently; if none are
                        // found, nothing is cloned.
                        foreach (string blkname in newBlocknames)
                        {
                            if (bt.Has(blkname))
                            {
                                newIds.Add(bt[blkname]);
                            }
                        }
                        tr.Commit();
                    }

                    if (newIds.Count > 0)
                    {
                        // get the current database
                        DataProv.Database destDb = doc.Database;
                        IdMapping id = new IdMapping();
                        
                        // Replace overwrites definitions of the same name that already exist in
                        // the active drawing, so local edits to those blocks are lost.
                        destDb.WblockCloneObjects(newIds, destDb.BlockTableId, id, DuplicateRecordCloning.Replace, false);
                    }
                }
                catch (Exception exe)
                {
                    // Any read or clone error is shown to the user and not rethrown; the caller
                    // cannot tell whether anything was copied.
                    MessageBox.Show(exe.Message);
                }
            }
        }

        /// <summary>
        /// Set a list of blockdefinitions to PaperSpace position
        /// </summary>
        /// <param name="usedBlocknames">List of blocknames to change</param>
        public static void MakeBlocksPSOriented(List<string> usedBlocknames)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            using (Transaction trans = doc.Database.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(doc.Database.BlockTableId, OpenMode.ForRead);
                foreach (string blkname in usedBlocknames)
                {
                    if (bt.Has(blkname))
                    {
                        // Only definitions that exist in the drawing are opened for write; unknown
                        // names are skipped.
                        BlockTableRecord rec = trans.GetObject(bt[blkname], OpenMode.ForWrite) as BlockTableRecord;
                        if (rec != null)
                        {
                            rec.SetPaperOrientation(true);
                        }
                    }
                }
                trans.Commit();
            }
        }

        /// <summary>
        /// List of allowed Blocks
        /// </summary>
        public static List<string> GetBlockNames()
        {
            List<string> blknames = new List<string>();
            Document doc = Application.DocumentManager.MdiActiveDocument;

            using (Transaction trans = doc.TransactionManager.StartTransaction())
            {
                // Records are listed in block table order, so the result is not sorted.
                foreach (ObjectId btrID in (BlockTable)trans.GetObject(doc.Database.BlockTableId, OpenMode.ForRead))
                {
                    BlockTableRecord rec = trans.GetObject(btrID, OpenMode.ForRead) as BlockTableRecord;
                    if (rec != null)
                    {
                        // Anonymous blocks are skipped here, and IsIgnoreBlock also drops every
                        // name starting with '*', which includes the model and paper space
                        // records.
                        if (rec.IsAnonymous == false)
                        {
                            if (IsIgnoreBlock(rec) == false)
                            {
                                blknames.Add(rec.Name);
                            }
                        }
                    }
                }
                trans.Commit();
            }
            return blknames;
        }

        /// <summary>
        /// Return true if Blockname match to an invalide definition
        /// </summary>
        /// <param name="rec">current BlockTableRecord</param>
        /// <returns>True if name match or false if not</returns>
        static bool IsIgnoreBlock(BlockTableRecord rec)
        {
            bool state = false;
            // Names such as "*Model_Space" or "*U12" start with '*' and count as ignored.
            if (rec.Name.StartsWith("*"))
            {
                state = true;
            }

            return state;
        }

        /// <summary>
        /// Change the Blockdefinition at a BlockReference from existing to new
        /// </summary>
        /// <param name="btrNew">the new Blockdefinition</param>
        /// <param name="blkref">BlockReference to Change</param>
        public void SwitchBlockRef(ref BlockTableRecord btrNew, ref BlockReference blkref)
        {
            try
            {
                // set new block reference
                blkref.BlockTableRecord = btrNew.ObjectId;
            }
            catch (Exception exe)
            {
                exe.ToString();
            }
        }

        /// <summary>
        /// Duplicate the Blockdefinition with an andere name
        /// </summary>
        /// <param name="db">current database</param>
        /// <param name="btrRecExisting">BlockTabelRecord to clone</param>
        /// <param name="btrRecNew">new BlockTableRecord</param>
        /// <param name="tr">current Transaction</param>
        /// <param name="sNewBlkName">name for the new BlockTableRecord</param>
        public void CloneAnonymousBlockRecord
            (Database db, ref BlockTableRecord btrRecExisting, ref BlockTableRecord btrRecNew, ref Transaction tr, string sNewBlkName)
        {
            try
            {
                // If a definition with the new name already exists, it is reused as it is instead
                // of being copied again.
                sNewBlkName = StringUtils.ReplaceInvalidCharsInBlockName(sNewBlkName ,null );
                if (HasBlockDefinition(sNewBlkName) == false) // Blockdefinition with new name is not existing => create it
                {
                    // Get the enumerator to the anon. Block table record
                    BlockTableRecordEnumerator enumerator = btrRecExisting.GetEnumerator();

                    // Create a named block table record for the new block defintion and append to block table
                    BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);

                    // Create a named block table record for the dynamic block instance..
                    if (btrRecNew == null)
                    {
                        btrRecNew = new BlockTableRecord();
                    }
                    btrRecNew.Name = sNewBlkName;
                    btrRecNew.Units = btrRecExisting.Units;
                    // The record must be added to the block table and registered with the
                    // transaction before entities are appended to it.
                    bt.Add(btrRecNew);
                    tr.AddNewlyCreatedDBObject(btrRecNew, true);

                    // Iterate the block and copy entities to the new definition
                    while (enumerator.MoveNext())
                    {
                        // Each entity is cloned in memory and appended to the new definition; the
                        // anonymous source block is left unchanged.
                        DBObject ent = (DBObject)tr.GetObject(enumerator.Current, OpenMode.ForRead, false).Clone();
                        btrRecNew.AppendEntity((Entity)ent);
                        tr.AddNewlyCreatedDBObject(ent, true);
                    }
                }
                else
                {
                    // The lookup runs on the active document, so this branch assumes db is that
                    // document's database.
                    btrRecNew = tr.TransactionManager.GetObject(GetIdForBlockDefinition(sNewBlkName), OpenMode.ForRead) as BlockTableRecord;
                }
            }
            catch (Exception exe)
            {
                MessageBox.Show(exe.ToString());
            }
        }

        /// <summary>
        /// filter out invalid chars
        /// </summary>
        /// <param name="blockname">blockname to validate</param>
        /// <returns>the valid blockname</returns>
        public static string CheckBlockNameForIllegalChars(string blockname)
        {
            string strNewName = blockname;

            foreach (char c in _invalidChars)
            {
                // Each character is replaced one at a time; for example "Maß/1" becomes "Ma__1".
                strNewName = strNewName.Replace(c, '_');
            }

            return strNewName;
        }

        /// <summary>
        /// Rename the blockdefinition at the selected Blockreferences
        /// </summary>
        public static void RenameBlock()
        {
            // test if objects are selected
            if (General.GetEditor().SelectImplied().Status == PromptStatus.Error)
            {
                MessageBox.Show("Your must select objects first before you invoke this command!");
                return;
            }

            using (Transaction tr = General.GetDocument().TransactionManager.StartTransaction())
            {
                try
                {
                    // selction of elements
                    PromptSelectionResult o = General.GetEditor().GetSelection();
                    // rename dialog
                    BlockRename win = new BlockRename();
                    // all selected elements
                    foreach (ObjectId idEnt in o.Value.GetObjectIds())
                    {
                        Entity ent = tr.GetObject(idEnt, OpenMode.ForRead, false) as Entity;
                        if (ent != null)
                        {
                            if (ent is BlockReference)
                            {
                                BlockReference r = (BlockReference)ent;
                                BlockTableRecord r2 = tr.GetObject(r.BlockTableRecord, OpenMode.ForWrite, false) as BlockTableRecord;
                                if (r2 != null)
                                {
                                    // The dialog is reused for each selected reference, so one
                                    // selection of several references opens it once per reference.
                                    win.NameCurrent.Text = r2.Name;
                                    win.NameNew.Text = r2.Name;
                                    if (win.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                    {
                                        // The new name is set without any check; an invalid or
                                        // duplicate name throws, and the catch below then aborts
                                        // every rename made in this run.
                                        r2.Name = win.NameNew.Text;
                                    }
                                }
                            }
                        }
                    }
                    tr.Commit();
                }
                catch (Exception exe)
                {
                    tr.Abort();
                    MessageBox.Show(exe.Message);
                }
            }
        }
    }
}
