/*
 * Applies the last-used mapping file to multi-view blocks in the active drawing.
 * ReloadMvBlockDefinitions walks every multi-view block definition and re-imports the mapped
 * target style wherever the mapping row forces a reload. ReplaceMVBlockWithMvBlock walks model
 * space and points each multi-view block reference at the target style its mapping names,
 * importing that style first when it is missing and a reload is forced. References without a
 * mapping row are logged by handle. Both methods load the mapping the same way, stop early when
 * the mapping file is missing, and show the shared log dialog only when it holds entries.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

using JalriTix.Cad.Aca.PropertyManager;
using JalriTix.Cad.Aca.Utils;
using JalriTix.Cad.Acd.Utilities;
using JalriTix.Cad.Mep.Manufacturer.Export.privaRo;

using JalriTix.Windows.Forms.Replacement;
using JalriTix.LogManager;

using System.IO;
using Autodesk.Aec.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace JalriTix.Cad.Ame.ContentEditor
{
    public class ACAMvBlock
    {
        /// <summary>
        /// Shared by both methods, so entries from one call stay on this instance's dialog; no zoom
        /// handler is attached to its button here.
        /// </summary>
        private LogDLG _log;
        public ACAMvBlock()
        {
            this._log = new LogDLG();
        }


        public void ReloadMvBlockDefinitions()
        {
            ContentReplacementCollection replacements = new ContentReplacementCollection();
            // The remembered mapping path must exist on disk; otherwise the user is told and
            // nothing in the drawing is touched.
            string sourceFile = MappingFileManager.LastUsedMappingfile();
            if (File.Exists(sourceFile))
            {
                MappingFileManager.LoadMapping(sourceFile, ref replacements);
            }
            else
            {
                MessageBox.Show("No Mapping File defined! CANCEL Process!");
                return;
            }
            // The collection is passed by ref to LoadMapping, so this check covers a load that
            // leaves it null, which ends the run without a message.
            if (replacements == null)
            {
                return;
            }
            // Transaction anfangen
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            using (Transaction mvBlock = db.TransactionManager.StartTransaction())
            {
                // Wrapping the drawing's multi-view block definition dictionary lets the loop
                // visit one record per definition.
                Autodesk.Aec.DatabaseServices.Dictionary mvBlockStyle = new Autodesk.Aec.DatabaseServices.DictionaryMultiViewBlockDefinition(db);
                foreach (ObjectId id in mvBlockStyle.Records)
                {
                    MultiViewBlockDefinition mvBlockDef = mvBlock.GetObject(id,OpenMode.ForRead) as MultiViewBlockDefinition;
                    // Lookup is by definition name and object type; null means the mapping has no
                    // row for this definition.
                    ReplacementDescriptionObject styleInfo = replacements.FindObjectMapping(mvBlockDef.Name, ReplacementObjectType.ACAMultiViewBlock);
                    // Only rows with ForceReloadStyle trigger an import, and OverwriteExisting
                    // replaces any same-named definition already in the drawing with the one from
                    // the target source file.
                    if (styleInfo != null && styleInfo.ForceReloadStyle)
                    {
                        AMEStyles.AMEStyleUtils.ImportStyle(styleInfo.TargetStyleSourceFile, styleInfo.TargetStyleName, AMEStyles.StyleType.ACAMvBlock, Autodesk.Aec.ApplicationServices.Utility.DictionaryRecordMergeBehavior.OverwriteExisting);
                    }
 
                }
                mvBlock.Commit();
            }
            // This method adds no log entries itself; any shown here were added to the same
            // instance's log earlier, for example by ReplaceMVBlockWithMvBlock.
            if (_log.HasLogEntries())
            {
                this._log.ShowDialog();
            }
            
        }

        /// <summary>
        /// Replace Block with Mvblock and change style bases on mapping file
        /// </summary>
        public void ReplaceMVBlockWithMvBlock()
        { 
            ContentReplacementCollection replacements = new ContentReplacementCollection();
            string sourceFile = MappingFileManager.LastUsedMappingfile();
            if (File.Exists(sourceFile))
            {
                MappingFileManager.LoadMapping(sourceFile, ref replacements);
            }
            else
            {
                MessageBox.Show("No Mapping File defined! CANCEL Process!");
                return;
            }
            if (replacements == null)
            {
                return;
            }
            // Transaction anfangen
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                // Only model space is walked, so references in paper space layouts or nested in
                // other blocks are not visited.
                foreach (ObjectId id in (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead))
                {
                    Autodesk.AutoCAD.DatabaseServices.Entity ent = (Autodesk.AutoCAD.DatabaseServices.Entity)trans.GetObject(id, OpenMode.ForRead);
                    // An exact type comparison, so objects whose runtime type is a subclass of
                    // MultiViewBlockReference are skipped.
                    if (ent.GetType() == typeof(MultiViewBlockReference))
                    {
                        MultiViewBlockReference mvBlockRef = (MultiViewBlockReference)ent;
                        MultiViewBlockDefinition mvBlockDef = trans.GetObject(mvBlockRef.StyleId,OpenMode.ForRead) as MultiViewBlockDefinition;
                        // The mapping is found by the name of the definition the reference uses
                        // now, not by the reference's own name.
                        ReplacementDescriptionObject info = replacements.FindObjectMapping(mvBlockDef.Name, ReplacementObjectType.ACAMultiViewBlock);
                        if (info != null)
                        {
                            try
                            {
                                // The reference was opened for read, and it must be upgraded to
                                // write before StyleId can be assigned.
                                mvBlockRef.UpgradeOpen();
                                // First check for new style existense
                                Autodesk.Aec.DatabaseServices.Dictionary mvBlockStyle = new Autodesk.Aec.DatabaseServices.DictionaryMultiViewBlockDefinition(db);
                                // A missing target is imported only when the row forces a reload;
                                // otherwise the Has check below fails and the reference keeps its
                                // current definition.
                                if (!mvBlockStyle.Has(info.TargetStyleName, trans) && info.ForceReloadStyle)
                                {
                                    AMEStyles.AMEStyleUtils.ImportStyle(info.TargetStyleSourceFile, info.TargetStyleName, AMEStyles.StyleType.ACAMvBlock, Autodesk.Aec.ApplicationServices.Utility.DictionaryRecordMergeBehavior.OverwriteExisting);
                                }
                                // Example: a row maps definition A to B; if B exists, or was just
                                // imported, the reference's StyleId becomes B's id.
                                if (mvBlockStyle.Has(info.TargetStyleName, trans))
                                {
                                    mvBlockRef.StyleId = mvBlockStyle.GetAt(info.TargetStyleName);
                                }
                            }
                            catch (Exception)
                            {
                                // A failure while upgrading, importing or reassigning skips only
                                // this reference; no log entry is written for it.
                                continue;
                            }
                        }
                        else 
                        {
                            // Add Logentry for not found items
                            this._log.AddLogEntry(string.Format("No Mapping found for BlockRef : {0}", mvBlockRef.DisplayName), LogLevel.Information, mvBlockRef.Handle.ToString());
                        }
 
                    }
                }
                // This commit keeps every StyleId change made in the loop. The log is shown while
                // the transaction is still open, before the using block disposes it.
                trans.Commit();
                if (this._log.HasLogEntries())
                {
                    this._log.ShowDialog();
                }
            }
        }

    }
}
