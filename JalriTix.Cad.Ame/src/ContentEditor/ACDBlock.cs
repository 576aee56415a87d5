using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using JalriTix.Cad.Acd.Utilities;
using JalriTix.LogManager;
using System;

namespace JalriTix.Cad.Ame.ContentEditor
{
    /// <summary>
    /// Class to edit Autodesks Content Editor Library (ACD)
    /// </summary>
    public class ACDBlock
    {
        /// <summary>
        /// DLG to log editing progress
        /// </summary>
        private LogDLG _log;

        /// <summary>
        /// Standard constructor
        /// </summary>
        public ACDBlock()
        {
            // initialize log dlg
            _log = new LogDLG();

            // add zoom eventhandler
            _log.ZoomButton.Click += ZoomButton_Click;
        }

        /// <summary>
        /// Zoom to currently selected log entry
        /// </summary>
        private void ZoomButton_Click(object sender, EventArgs e)
        {
            try
            {
                // if log is not null
                if (_log != null)
                {
                    ZoomTools zoomTools = new ZoomTools();

                    // if handle != ""
                    if (!string.IsNullOrEmpty(_log.GetCurrentHandle()))
                    {
                        // zoom to object
                        zoomTools.ZoomToHandle(_log.GetCurrentHandle());
                    }
                }
            }
            catch (Exception)
            {
                // Any failure while zooming is swallowed, so the log dialog stays open and the
                // user gets no message.
                return;
            }
        }
        
        /// <summary>
        /// Search for blocks with ame content inside
        /// </summary>
        /// <returns>result</returns>
        public bool HasBlocksWithAMEObjects()
        {
            bool hasAmeBlockContent = false;

            // Both the database and the document come from the active document at call time, so a
            // document must be open.
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;

            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                // open block table
                BlockTable blockTableToCheck = (BlockTable) transaction.GetObject(db.BlockTableId,
                    OpenMode.ForRead);

                // iterate through blocks
                foreach (ObjectId blockTableRecordId in blockTableToCheck)
                {
                    // flag if ame type found
                    bool isAmeType = false;

                    // open block
                    BlockTableRecord block = transaction.GetObject(blockTableRecordId, OpenMode.ForRead) as BlockTableRecord;

                    // iterate through block content
                    if (!block.Name.Contains("Model_Space"))
                    {
                        // Every entity in the definition is checked even after a match; the flag
                        // only records that at least one Member was found.
                        foreach (ObjectId obId in block)
                        {
                            Entity ent = transaction.GetObject(obId, OpenMode.ForRead) as Entity;

                            // An "as Entity" cast gives null for non-entity objects, and the "is"
                            // test is false for null, so those objects are skipped.
                            if (ent is Autodesk.Aec.Building.DatabaseServices.Member)
                            {
                                isAmeType = true;
                            }
                        }
                    }

                    // if ame type
                    if (isAmeType)
                    {
                        hasAmeBlockContent = true;
                        // The log entry passes null as its handle, so GetCurrentHandle stays empty
                        // for these entries and the zoom button does nothing for them.
                        _log.AddLogEntry($"Blockdefinition '{block.Name}' contains AME objects!\nPlease remove them and purge the blockdefinition from your drawing!", LogLevel.Error, null);
                    }
                }
            }

            // The dialog opens when the log holds any entry, including entries from an earlier
            // call on this instance, because the log is never cleared.
            if (_log.HasLogEntries())
            {
                // display form
                _log.ShowDialog();
            }
            else
            {
                // Printed only when the log is empty, which happens only if no definition
                // contained a Member.
                doc.Editor.WriteMessage("No critical blockdefinitions found! Good job ;-)\n");
            }

            return hasAmeBlockContent;
        }
    }
}
