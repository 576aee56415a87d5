/*
 * Resets entities in a user selection of the active drawing to ByLayer color, linetype, material,
 * lineweight and transparency. It can also skip entities whose color index and linetype pair is
 * listed in configuration, and move entities to layers chosen by their type name. The constructor
 * loads both lists from application settings once. RunCleanUp asks two Y/N questions, collects a
 * selection and opens one transaction. ParseEntities then walks the ids, recursing into the
 * definitions of non-xref block references, while ResetEntity does the property reset, so every
 * change is committed or aborted together.
 */
using System;
using System.Configuration;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Windows;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace JalriTix.Cad.Acd.Utilities
{
    public class CleanupDWG
    {
        #region Fields

        JalriTix.ConfigManager.Manager mConfigMan;
        Configuration mConf;
        /// <summary>
        /// Entries have the form colorIndex,linetype, for example 1,Continuous, and are compared as
        /// whole strings against each entity's color index and linetype.
        /// </summary>
        System.Collections.Specialized.StringCollection _collIgnore;
        /// <summary>
        /// Entries have the form typeNameFragment,layerName; ParseEntities ignores any entry that
        /// does not split into exactly two parts.
        /// </summary>
        System.Collections.Specialized.StringCollection _collMoveObjectToLayer;

        #endregion

        #region Constructors

        public CleanupDWG()
        {
            mConfigMan = new JalriTix.ConfigManager.Manager(this.GetType().Assembly, true);
            mConf = mConfigMan.MyConfiguration;

            _collIgnore = new System.Collections.Specialized.StringCollection();
            // Both settings keys must exist, because a missing key yields null and reading Value
            // then throws, so the constructor fails.
            _collIgnore.AddRange(mConf.AppSettings.Settings["IgnoreObjectsColorLinetype"].Value.Split(';'));

            // load settings to memory
            _collMoveObjectToLayer = new System.Collections.Specialized.StringCollection();
            _collMoveObjectToLayer.AddRange(mConf.AppSettings.Settings["MoveObjectsToLayer"].Value.Split(';'));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Main Command
        /// </summary>
        public void RunCleanUp()
        {
            Database mCurrentDatabase = HostApplicationServices.WorkingDatabase;
            Editor mEditor = Application.DocumentManager.MdiActiveDocument.Editor;

            #region Ignore Layer

            // Ask to Ignore Layer and create Layer 0 entries
            bool mUseIgnoreList = false;
            PromptKeywordOptions pkoIgnorelist = new PromptKeywordOptions("Use Ignorelist for CleanUp?");
            pkoIgnorelist.Keywords.Add("Y");
            pkoIgnorelist.Keywords.Add("N");
            pkoIgnorelist.AppendKeywordsToMessage = true;
            pkoIgnorelist.AllowNone = false;
            pkoIgnorelist.AllowArbitraryInput = false;
            PromptResult prIgnorelist = mEditor.GetKeywords(pkoIgnorelist);
            // Only an OK status with Y or y sets the flag; cancelling the prompt leaves it false.
            if (prIgnorelist.Status == PromptStatus.OK)
            {
                if (prIgnorelist.StringResult.ToUpper() == "Y")
                {
                    mUseIgnoreList = true;

                }
            }

            #endregion

            #region Move objects to layer

            bool mMoveObjectsToLayer = false;
            PromptKeywordOptions pkoMoveObjectsToLayer = new PromptKeywordOptions("Use Object to layer mapping for CleanUp?");
            pkoMoveObjectsToLayer.Keywords.Add("Y");
            pkoMoveObjectsToLayer.Keywords.Add("N");
            pkoMoveObjectsToLayer.AppendKeywordsToMessage = true;
            pkoMoveObjectsToLayer.AllowNone = false;
            pkoMoveObjectsToLayer.AllowArbitraryInput = false;
            PromptResult prMoveObjectsToLayer = mEditor.GetKeywords(pkoMoveObjectsToLayer);
            if (prMoveObjectsToLayer.Status == PromptStatus.OK)
            {
                if (prMoveObjectsToLayer.StringResult.ToUpper() == "Y")
                {
                    mMoveObjectsToLayer = true;
                }
            }

            #endregion

            // Start Transaction    
            Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = mCurrentDatabase.TransactionManager;
            // One transaction spans the whole walk, including the recursion into block
            // definitions; an exception that escapes ParseEntities aborts it and discards every
            // change made so far.
            Transaction mTrans = tm.StartTransaction();

            try
            {
                Selection sel = new Selection();
                sel.AddMessage = "Select entities :";
                sel.AllowedClasses.Add(typeof(Entity), false);
                sel.RemoveMessage = "Remove entities :";
                sel.CollectObjectIDs(false);

                // Recurisive Parse Entities
                ParseEntities(mUseIgnoreList, mMoveObjectsToLayer, mTrans, sel, false, null);

                // Save Changes of Transaction
                mTrans.Commit();
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
                // Abort Transaction
                mTrans.Abort();
            }
        }

        /// <summary>
        /// Recurisive Parsing of nested Entities
        /// </summary>
        /// <param name="mUseIgnoreList">Ignorelist used?</param>
        /// <param name="mMoveObjectsToLayer">Move Objects To Layer used?</param>
        /// <param name="trans">Current Transaction</param>
        /// <param name="sel">Current Selection</param>
        /// <param name="blockmode">Flag for block or modelspace parsing</param>
        /// <param name="blocklayer">Current layer in block</param>
        private void ParseEntities(bool mUseIgnoreList, bool mMoveObjectsToLayer, Transaction trans, Selection sel, bool blockmode, string blocklayer)
        {
            foreach (ObjectId idEnt in sel.ObjectIDs)
            {
                Entity myEnt = trans.GetObject(idEnt, OpenMode.ForRead) as Entity;

                // Skip Entites in Ignorelist
                if (mUseIgnoreList == true && _collIgnore.Contains(string.Format("{0},{1}" , myEnt.ColorIndex,myEnt.Linetype)) == true)
                {
                    // A skipped entity is neither moved nor reset, and if it is a block reference
                    // its definition is not entered either.
                    continue;
                }

                // Move Entites to spezial layer
                if (mMoveObjectsToLayer == true)
                {
                    LayerTools tool = new LayerTools();
                    string[] values;
                    foreach (string toLayer in _collMoveObjectToLayer)
                    {
                        values = toLayer.Split(',');
                        // Matching is a substring test on the full type name, so the entry
                        // MText,TEXT matches Autodesk.AutoCAD.DatabaseServices.MText; when several
                        // entries match, each one assigns in turn and the last one wins.
                        if (values.Length==2 && myEnt.GetType().ToString().Contains(values[0])) 
                        {
                            try
                            {
                                if (myEnt.IsWriteEnabled == false)
                                {
                                    // The entity was opened for read, so it is switched to write
                                    // before its layer is changed.
                                    myEnt.UpgradeOpen();
                                }
                                if (blockmode==true) // Move block entities to layer with blockname as prefix
                                {
                                    // Inside a block the target layer is prefixed by the name of
                                    // the innermost enclosing reference, so the entry MText,TEXT
                                    // inside block Door gives Door_TEXT.
                                    myEnt.LayerId = tool.getLayer(blocklayer + "_" + values[1], 7, "Continuous", null, true);
                                }
                                else // move normal entities to target layer
                                {
                                    myEnt.LayerId = tool.getLayer(values[1], 7, "Continuous", null, true);
                                }
                            }
                            catch (Exception e)
                            {
                                // A failed layer change is reported but does not stop the walk.
                                System.Windows.Forms.MessageBox.Show(e.Message);
                            }

                        }
                    }
                }       
                
                // Normal Entity
                if (myEnt.GetType() == typeof(MText))
                {
                    MTextTools tool = new MTextTools();
                    ResetEntity(myEnt, trans);
                    // Formatting is stripped after the ByLayer reset, on the MText that
                    // ResetEntity already opened for write.
                    tool.StripMTextFormatting((MText)myEnt);
                }

                 // Dimension Entity
                else if (myEnt.GetType() == typeof(Dimension))
                {
                    ResetEntity(myEnt, trans);
                }

                // Block Entity
                else if (myEnt.GetType() == typeof(BlockReference))
                {
                    // Test if Block is not external reference
                    BlockReference br = myEnt as BlockReference;
                    BlockTableRecord br2 = trans.GetObject(br.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;

                    if (br2.IsFromExternalReference == false)
                    {
                        // Create Selction into Block
                        Selection blocksel = new Selection();

                        // Every id in the definition is walked, so a definition used by several
                        // references is processed once per reference; nested references recurse
                        // again with their own name as the prefix.
                        foreach (ObjectId idEnt2 in br2)
                        {
                            blocksel.ObjectIDs.Add(idEnt2);
                        }

                        // Recurisive Parse Entities
                        ParseEntities(mUseIgnoreList, mMoveObjectsToLayer, trans, blocksel, true, br.Name);
                    }
                    // The reference itself is reset after its contents, and this also happens for
                    // xrefs, whose contents are not entered.
                    ResetEntity(myEnt, trans);
                }
                else
                {
                    ResetEntity(myEnt, trans);
                }
            }
        }

        /// <summary>
        /// Reset Entity to ByLayer Property
        /// </summary>
        /// <param name="myEnt">Current Entitiy</param>
        /// <param name="trans">Current Transaction</param>
        private static void ResetEntity(Entity myEnt, Transaction trans)
        {
            try
            {
                if (myEnt.IsWriteEnabled == false)
                {
                    myEnt.UpgradeOpen();
                }
                Autodesk.AutoCAD.Colors.ColorConverter converter = new Autodesk.AutoCAD.Colors.ColorConverter();

                // Check for Dimensions
                if (myEnt is Dimension)
                {
                    Dimension dim = myEnt as Dimension;
                    // The dimension style record is changed in place, so the ByLayer colors for
                    // dimension lines, extension lines and text apply to every dimension using
                    // that style; SetDimstyleData then copies the style onto this dimension.
                    DimStyleTableRecord dimrec= trans.GetObject(dim.DimensionStyle , OpenMode.ForWrite) as  DimStyleTableRecord;
                    dimrec.Dimclrd = (Autodesk.AutoCAD.Colors.Color)converter.ConvertFromString("BYLAYER");
                    dimrec.Dimclre = (Autodesk.AutoCAD.Colors.Color)converter.ConvertFromString("BYLAYER");
                    dimrec.Dimclrt = (Autodesk.AutoCAD.Colors.Color)converter.ConvertFromString("BYLAYER");
                    // The text fill color is set only when Dimtfill equals 1.
                    if (dimrec.Dimtfill == 1)
                    {
                        dimrec.Dimtfillclr = (Autodesk.AutoCAD.Colors.Color)converter.ConvertFromString("BYLAYER");
                    }
                    dim.SetDimstyleData(dimrec);
                }

                // Reset all Entities to ByLayer
                myEnt.Color = (Autodesk.AutoCAD.Colors.Color)converter.ConvertFromString("BYLAYER");
                myEnt.Linetype = "BYLAYER";
                myEnt.Material = "BYLAYER";
                myEnt.LineWeight = LineWeight.ByLayer;
                myEnt.Transparency = new Autodesk.AutoCAD.Colors.Transparency(Autodesk.AutoCAD.Colors.TransparencyMethod.ByLayer);
            }
            catch (Exception exe)
            {
                // Errors are shown per entity and then swallowed, so ParseEntities continues with
                // the next id.
                System.Windows.Forms.MessageBox.Show(exe.Message);
            }
        }
        #endregion
    }
}
