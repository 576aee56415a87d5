/*
 * Converts multi-view block references in model space into plain block references according to a
 * name mapping. UpdateMvBlockRefs reads the style source file path from configuration, builds the
 * mapping and loads every non-empty new block name from that file. Only after that does it swap
 * references, because the swap looks those block definitions up in the drawing. Further helpers
 * import multi-view styles, switch references from old to new styles and clear annotative flags on
 * referenced blocks. The swap and these helpers each open their own transaction on the active
 * document and commit once at the end.
 */
using Autodesk.Aec.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using JalriTix.Cad.Acd.Utilities;
using JalriTix.Cad.Aca.Utils;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using BlockReference = Autodesk.AutoCAD.DatabaseServices.BlockReference;

namespace JalriTix.Cad.Aca.Updater
{
	public static class MvBlockReferenceUtils{
		
		public static void UpdateMvBlockRefs() {
			var filePath = Acd.ACDConfiguration.ConfigMan.GetValueForAppsetting("StyleSource");
			Dictionary<string, MappingItem> mapping = null;
			// Any exception from the mapping, the block load or the swap ends the run with its
			// message instead of the completion notice. The swap commits only at its end, so a
			// failure inside it leaves model space unchanged.
			try
			{
				mapping = LegendTools.GetMapping();
				Blocks.LoadBlocks(filePath, getNewBlocksFromSource(mapping));
				SwitchMvRefToBlkRef(mapping);
			    
				System.Windows.Forms.MessageBox.Show("Zeichnungskonvertierung beendet!");
			}
			catch (System.Exception e)
			{
                System.Windows.Forms.MessageBox.Show(e.Message);
			}
		}
		/// <summary>
		/// Walks every entity of model space. For a multi-view reference, the first mapping item,
		/// in dictionary enumeration order, whose ShouldBeReplaced accepts the style definition's
		/// AlternateName decides the replacement. A reference is left alone when no item matches,
		/// the item has no new block name or that block is not defined in the drawing.
		/// </summary>
		private static void SwitchMvRefToBlkRef(Dictionary<string, MappingItem> mapping)
		{
		    Database db = Application.DocumentManager.MdiActiveDocument.Database;
		    using (Transaction tr = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
		    {
		        BlockTableRecord btr =
		            (BlockTableRecord) tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite, false);

                foreach (ObjectId id in btr) {
					Entity ent = (Entity)tr.GetObject(id, OpenMode.ForRead);
					if(ent is MultiViewBlockReference) {
						MultiViewBlockReference mvbr = ent as MultiViewBlockReference;
						var mvdef = tr.GetObject(mvbr.StyleId, OpenMode.ForRead) as MultiViewBlockDefinition;
                        MappingItem item = mapping.Values.FirstOrDefault(x => x.ShouldBeReplaced(mvdef.AlternateName));
                        if (item != null) {
                            if (!string.IsNullOrEmpty(item.BlockNameNew))
                            {
                                ObjectId idBlk = Blocks.GetIdForBlockDefinition(db, item.BlockNameNew);
                                if (idBlk != ObjectId.Null)
                                {
                                    // The new reference keeps the old insertion point and rotation
                                    // and gets a uniform scale of item.Scale on all three axes,
                                    // e.g. 2.0 becomes (2, 2, 2).
                                    BlockReference blkRef = new BlockReference(mvbr.Location, idBlk)
                                    {
                                        Rotation = mvbr.Rotation,
                                        ScaleFactors = new Scale3d(item.Scale)
                                    };
                                    // The old reference was opened for read above, so it must be
                                    // upgraded before Erase.
                                    mvbr.UpgradeOpen();
                                    mvbr.Erase();
                                    // get blockdef and uncheck annotative
                                    CheckBlkDefIsAnnotative(idBlk, tr, item);
                                    LegendTools.AddAnnotativeStyles(blkRef);
                                    // Appended plain block references are not multi-view
                                    // references, so the type test above skips them even if the
                                    // enumeration reaches them.
                                    btr.AppendEntity(blkRef);
                                    tr.AddNewlyCreatedDBObject(blkRef, true);
                                }
                            }
                        }
                    }
                }
		        // A single commit covers all replacements, so an exception before this point
		        // discards every erase and insert of the run.
		        tr.Commit();
		    }
		}

        /// <summary>
        /// Opens the block definition for write, turns its annotative state off and, for rotatable
        /// items, sets paper orientation. It runs once per replaced reference, so one definition
        /// may be visited several times, and each visit leaves it in the same state.
        /// </summary>
        private static void CheckBlkDefIsAnnotative(ObjectId idblk, Transaction tr, MappingItem item)
        {
            var blkdef = tr.GetObject(idblk, OpenMode.ForWrite) as BlockTableRecord;
            if (blkdef != null)
            {
                if (blkdef.Annotative!=AnnotativeStates.False)
                {
                    blkdef.Annotative = AnnotativeStates.False;
                }
                if (item.IsRotatable())
                {
                    blkdef.SetPaperOrientation(true);
                }
            }
        }

        /// <summary>
        /// Collects the target block names to load from the source file, skipping items whose
        /// BlockNameNew is null or empty. If several items share one name, it appears once per
        /// item.
        /// </summary>
        private static List<string> getNewBlocksFromSource(Dictionary<string,MappingItem> mapping)
        {
            List<string> result = new List<string>();
            foreach (MappingItem item in mapping.Values)
            {
                if (!string.IsNullOrEmpty(item.BlockNameNew))
                {
                    result.Add(item.BlockNameNew);
                }
            }
            return result;
        }
		
        /// <summary>
        /// For each multi-view definition whose AlternateName is a mapping key, imports that item's
        /// new style from sourcefile. It also appends the names of all blocks the definition
        /// references to the item's UsedBlocknamesForStyles. Records that are not multi-view
        /// definitions are skipped. The using block disposes the dictionary, and a null dictionary
        /// ends the method before any transaction starts.
        /// </summary>
        private static void LoadStyles(string sourcefile, Dictionary<string, MappingItem> mapping)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var mvDict = ACAStyleUtils.GetDictionary(StyleType.MVBlockDef, db))
            {
                if (mvDict == null) return;
                using (Transaction tr = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId mvDefId in mvDict.Records)
                    {
                        var mvDef =
                            tr.GetObject(mvDefId, OpenMode.ForRead) as MultiViewBlockDefinition;
                        if (mvDef == null) continue;
                        if (mapping.ContainsKey(mvDef.AlternateName))
                        {
                            // import style
                            ACAStyleUtils.ImportStyle(sourcefile, mapping[mvDef.AlternateName].MVStyleNameNew, StyleType.MVBlockDef);
                            foreach (ObjectId subId in mvDef.GetAllBlocksReferenced())
                            {
                                var blkrec =
                                    tr.GetObject(subId, OpenMode.ForRead) as BlockTableRecord;
                                if (blkrec == null) continue;
                                mapping[mvDef.AlternateName].UsedBlocknamesForStyles.Add(blkrec.Name);

                            }
                        }
                    }
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Acts on each mapping key whose old and new style names both exist in the multi-view
        /// definition dictionary. For each such key it scans all of model space and points every
        /// reference with the old style id at the new one, so two such keys mean two full scans.
        /// Keys missing either style are skipped.
        /// </summary>
        private static void SwitchStyles(Dictionary<string, MappingItem> mapping)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            var mvDict = ACAStyleUtils.GetDictionary(StyleType.MVBlockDef, db);
            if (mvDict == null) return;
            using (Transaction tr = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                foreach (string key in mapping.Keys)
                {
                    if (mvDict.Has(key, tr) && mvDict.Has(mapping[key].MVStyleNameNew,tr))
                    {
                        ObjectId idOld = mvDict.GetAlternateAt(key);
                        ObjectId idNew = mvDict.GetAlternateAt(mapping[key].MVStyleNameNew);

                        BlockTableRecord btr =
                            (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite, false);
                        foreach (ObjectId id in btr)
                        {
                            Entity ent = (Entity)tr.GetObject(id, OpenMode.ForRead);
                            if (ent is MultiViewBlockReference)
                            {
                                MultiViewBlockReference mvbr = ent as MultiViewBlockReference;

                                if (mvbr.StyleId == idOld)
                                {
                                    mvbr.UpgradeOpen();
                                    mvbr.StyleId = idNew;
                                }
                            }
                        }
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Handles multi-view references whose definition's AlternateName equals some item's
        /// MVStyleNameNew. Every block the definition references has its annotative state turned
        /// off and, for rotatable items, paper orientation set. The reference's view instances,
        /// attributes and annotative data are then refreshed.
        /// </summary>
        private static void MakeMvRefsAnnotative(Dictionary<string, MappingItem> mapping)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord btr =
                    (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead);
                foreach (ObjectId id in btr)
                {
                    Entity ent = (Entity)tr.GetObject(id, OpenMode.ForRead);
                    if (ent is MultiViewBlockReference)
                    {
                        MultiViewBlockReference mvbr = (MultiViewBlockReference)ent;
                        MultiViewBlockDefinition mvDef =
                            tr.GetObject(mvbr.BlockDefId, OpenMode.ForRead) as MultiViewBlockDefinition;
                        MappingItem item =
                            mapping.Values.FirstOrDefault(x => x.MVStyleNameNew == mvDef.AlternateName);
                        if (item != null)
                        {
                            var allblocksReferenced = mvDef.GetAllBlocksReferenced();
                            foreach (ObjectId mvRef in allblocksReferenced)
                            {
                                BlockTableRecord blk =
                                    tr.GetObject(mvRef, OpenMode.ForWrite) as BlockTableRecord;
                                if (blk != null)
                                {
                                    if (blk.Annotative != AnnotativeStates.False)
                                    {
                                        blk.Annotative = AnnotativeStates.False;
                                    }
                                    if (item.IsRotatable())
                                    {
                                        blk.SetPaperOrientation(true);
                                    }
                                }
                            }
                            allblocksReferenced.Clear();
                            // Exceptions from the upgrade or the view-instance refresh are
                            // ignored, so the attribute and annotative updates below still run.
                            try
                            {
                                mvbr.UpgradeOpen();
                                mvbr.UpdateViewInstances();
                            }
                            catch (System.Exception)
                            {                                
                            }
                            if (mvbr.HasAttributes)
                            {
                                mvbr.UpdateViewInstancesAttributesIncludeWidth(true);
                            }
                            mvbr.UpdateAnnotative();
                            LegendTools.AddAnnotativeStyles(mvbr);
                        }
                    }
                }
                // All changes to block definitions and references made above are written by this
                // one commit.
                tr.Commit();
            }
        }
    }
}
