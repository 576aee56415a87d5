/*
 * Adjusts the schematic symbol styles in the active drawing and lets the user place their
 * connectors interactively. Four batch methods visit every record of the schematic symbol style
 * dictionary inside one transaction each: clearing connectors, adding a default connector, turning
 * masking off, or keeping only the "Plan" view. AddAllSymbols lays out every non-"Standard" style
 * in model space as a symbol, a name label and a block reference, spaced by drawing scale and text
 * height. EditSchemaSymbol edits connector positions on the style of a picked device or schematic
 * symbol. Running EraseSymbolConnectors before AddSymbolConnectorBasepoint leaves each style with
 * exactly one default connector.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Aec.Building.Elec.DatabaseServices;
using Autodesk.Aec.ApplicationServices;
using Autodesk.Aec.Building.DatabaseServices;
using System.Collections;

namespace JalriTix.Cad.Ame.ContentEditor
{
    /// <summary>
    /// Holds no state; each method reads the active document's database itself and runs its own
    /// transaction, so the methods can be called in any order.
    /// </summary>
    public class AMESymbols
    {
        /// <summary>
        /// Removes every connector from every schematic symbol style, committing all styles in one
        /// transaction.
        /// </summary>
        public void EraseSymbolConnectors()
        {
            Editor oEd = Application.DocumentManager.MdiActiveDocument.Editor;
            Autodesk.AutoCAD.ApplicationServices.Document oDoc = Application.DocumentManager.MdiActiveDocument;
            Database oDb = Application.DocumentManager.MdiActiveDocument.Database;
            TransactionManager tm = oDb.TransactionManager;
            // Each method builds this dictionary wrapper only to enumerate its Records, the
            // ObjectIds of the symbol styles.
            Autodesk.Aec.Building.DatabaseServices.DictionarySchematicSymbolStyle oSdicStyle = new Autodesk.Aec.Building.DatabaseServices.DictionarySchematicSymbolStyle(oDb);
            using (Transaction tr = tm.StartTransaction())
            {
                foreach (ObjectId oId in oSdicStyle.Records)
                {
                    // Opened for write because the style is modified below; the open happens
                    // before the try, so a failure here aborts the whole loop rather than one
                    // record.
                    DBObject symStyle = (DBObject)tr.GetObject(oId, OpenMode.ForWrite);

                    // A record that is not a SchematicSymbolStyle makes the "as" cast yield null,
                    // and the resulting exception is printed so the loop moves on to the next
                    // style.
                    try
                    {
                        (symStyle as Autodesk.Aec.Building.DatabaseServices.SchematicSymbolStyle).MultiViewPartConnectors.Clear();
                    }
                    catch (System.Exception Ex)
                    {
                        Console.WriteLine(Ex.ToString());
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Gives each symbol style without connectors one default connector; styles that already
        /// have any are left alone, so a second run adds nothing.
        /// </summary>
        public void AddSymbolConnectorBasepoint()
        {
            Editor oEd = Application.DocumentManager.MdiActiveDocument.Editor;
            Autodesk.AutoCAD.ApplicationServices.Document oDoc = Application.DocumentManager.MdiActiveDocument;
            Database oDb = Application.DocumentManager.MdiActiveDocument.Database;
            TransactionManager tm = oDb.TransactionManager;
            Autodesk.Aec.Building.DatabaseServices.DictionarySchematicSymbolStyle oSdicStyle = new Autodesk.Aec.Building.DatabaseServices.DictionarySchematicSymbolStyle(oDb);
            using (Transaction tr = tm.StartTransaction())
            {
                foreach (ObjectId oId in oSdicStyle.Records)
                {
                    DBObject symStyle = (DBObject)tr.GetObject(oId, OpenMode.ForWrite);

                    try
                    {
                        // Only a connector count of zero triggers the add.
                        if ((symStyle as Autodesk.Aec.Building.DatabaseServices.SchematicSymbolStyle).MultiViewPartConnectors.Count == 0)
                        {
                            Autodesk.Aec.Building.DatabaseServices.MultiViewPartConnector conTemp = new Autodesk.Aec.Building.DatabaseServices.MultiViewPartConnector();

                            conTemp.SubSetDatabaseDefaults(oDb);
                            conTemp.SetToStandard(oDb);

                            // The connector gets the Other domain rather than a specific system
                            // such as piping or duct.
                            conTemp.Domain = Autodesk.Aec.Building.DatabaseServices.Domain.Other;

                            (symStyle as Autodesk.Aec.Building.DatabaseServices.SchematicSymbolStyle).MultiViewPartConnectors.Add(conTemp);
                        }
                    }
                    catch (System.Exception Ex)
                    {
                        Console.WriteLine(Ex.ToString());
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Switches masking off on every schematic symbol style in one committed transaction.
        /// </summary>
        public void CleanUpAllSymbolMasking()
        {
            Editor oEd = Application.DocumentManager.MdiActiveDocument.Editor;
            Autodesk.AutoCAD.ApplicationServices.Document oDoc = Application.DocumentManager.MdiActiveDocument;
            Database oDb = Application.DocumentManager.MdiActiveDocument.Database;
            TransactionManager tm = oDb.TransactionManager;
            Autodesk.Aec.Building.DatabaseServices.DictionarySchematicSymbolStyle oSdicStyle = new Autodesk.Aec.Building.DatabaseServices.DictionarySchematicSymbolStyle(oDb);

            using (Transaction tr = tm.StartTransaction())
            {
                foreach (ObjectId oId in oSdicStyle.Records)
                {
                    DBObject symStyle = (DBObject)tr.GetObject(oId, OpenMode.ForWrite);

                    try
                    {
                        (symStyle as Autodesk.Aec.Building.DatabaseServices.SchematicSymbolStyle).Masking = Autodesk.Aec.Building.DatabaseServices.Masking.Off;
                    }
                    catch (System.Exception Ex)
                    {
                        Console.WriteLine(Ex.ToString());
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Strips each symbol style down to a single view definition, the one named "Plan", with
        /// annotation scaling switched on.
        /// </summary>
        public void EraseAllSymbolIsometricViews()
        {
            Editor oEd = Application.DocumentManager.MdiActiveDocument.Editor;
            Autodesk.AutoCAD.ApplicationServices.Document oDoc = Application.DocumentManager.MdiActiveDocument;
            Database oDb = Application.DocumentManager.MdiActiveDocument.Database;
            TransactionManager tm = oDb.TransactionManager;
            Autodesk.Aec.Building.DatabaseServices.DictionarySchematicSymbolStyle oSdicStyle = new Autodesk.Aec.Building.DatabaseServices.DictionarySchematicSymbolStyle(oDb);

            using (Transaction tr = tm.StartTransaction())
            {
                ArrayList aKeeperDelete = new ArrayList();

                foreach (ObjectId oId in oSdicStyle.Records)
                {
                    DBObject symStyle = (DBObject)tr.GetObject(oId, OpenMode.ForWrite);

                    try
                    {
                        Autodesk.Aec.Building.DatabaseServices.MultiViewPartViewDefinitionCollection collView = (symStyle as Autodesk.Aec.Building.DatabaseServices.SchematicSymbolStyle).MultiViewPartViewDefinitions;
                        Autodesk.Aec.Building.DatabaseServices.MultiViewPartViewDefinition oPlanView = null;

                        // If several views are named "Plan", the loop keeps overwriting, so the
                        // clone of the last one wins.
                        foreach (Autodesk.Aec.Building.DatabaseServices.MultiViewPartViewDefinition oItem in collView)
                        {
                            if (oItem.Name == "Plan")
                            {
                                // The view is cloned because Clear below removes the original from
                                // the collection before it is added back.
                                oPlanView = oItem.Clone() as Autodesk.Aec.Building.DatabaseServices.MultiViewPartViewDefinition;
                            }
                        }

                        // A style with no "Plan" view is left untouched rather than emptied.
                        if(oPlanView != null)
                        {
                            oPlanView.AnnotationScaleOn = true;

                            collView.Clear();

                            collView.Add(oPlanView);
                        }
                        
                    }
                    catch (System.Exception Ex)
                    {
                        Console.WriteLine(Ex.ToString());
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Places, left to right along model space, one schematic symbol, a text label and a block
        /// reference of its first view for every style not named "Standard".
        /// </summary>
        public void AddAllSymbols()
        {
            Editor oEd = Application.DocumentManager.MdiActiveDocument.Editor;
            Database oDb = Application.DocumentManager.MdiActiveDocument.Database;
            Autodesk.AutoCAD.ApplicationServices.Document oDoc = Application.DocumentManager.MdiActiveDocument;
            TransactionManager tm = oDb.TransactionManager;
            // The transaction is not in a using block; each path, including both catch blocks,
            // ends by committing it.
            Transaction oTr = tm.StartTransaction();
            // DwgScale and TextHeight from the drawing setup drive all spacing and text sizes
            // below.
            DrawingSetupVariables oDwgSetVars = (DrawingSetupVariables)tm.GetObject(DrawingSetupVariables.GetInstance(oDb, true), OpenMode.ForRead, false);
            BlockTable oBt = (BlockTable)tm.GetObject(oDb.BlockTableId, OpenMode.ForRead, false);
            BlockTableRecord oBtr = (BlockTableRecord)tm.GetObject(oBt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false);

            try
            {
                // dPt is a moving cursor: X grows per style, Y steps down within a column and is
                // reset to zero after each one.
                double[] dPt = { 0.0, 0.0, 0.0 };

                Autodesk.Aec.Building.DatabaseServices.DictionarySchematicSymbolStyle oSdicStyle = new Autodesk.Aec.Building.DatabaseServices.DictionarySchematicSymbolStyle(oDb);

                foreach (ObjectId oId in oSdicStyle.Records)
                {
                    // TransactionManager.GetObject opens through the top transaction, which here
                    // is oTr.
                    SchematicSymbolStyle oSymStyle = (SchematicSymbolStyle)tm.GetObject(oId, OpenMode.ForRead, false);

                    // The "Standard" style is skipped, so it gets no column.
                    if(oSymStyle.Name != "Standard")
                    {
                        // X advances before anything is placed, so the first column is not at
                        // zero; with DwgScale 48 and TextHeight 0.125 each step is 3*48*0.25 = 36.
                        dPt[0] = dPt[0] + (3.0 * oDwgSetVars.DwgScale * (oDwgSetVars.TextHeight * 2.0));

                        SchematicSymbol oSymbol = new SchematicSymbol();
                        oSymbol.SetToStandard(oDb);
                        oSymbol.SetDatabaseDefaults(oDb);
                        oSymbol.StyleId = oSymStyle.Id;
                        oSymbol.Rotation = 0.0;
                        // The symbol sits two scaled text heights above the cursor; with the same
                        // values it lands at Y = 12.
                        Point3d oPt = new Point3d(dPt[0], (dPt[1] + (oDwgSetVars.DwgScale * oDwgSetVars.TextHeight * 2.0)), dPt[2]);
                        oSymbol.Location = oPt;
                        oBtr.AppendEntity(oSymbol);
                        oTr.AddNewlyCreatedDBObject(oSymbol, true);
                        // Drops Y by a fifth of a scaled text height, which is also the label
                        // height: with the values above the label sits at Y = -1.2, 1.2 units
                        // tall.
                        dPt[1] = dPt[1] - (oDwgSetVars.DwgScale * oDwgSetVars.TextHeight / 5.0);

                        DBText oTxt = new DBText();
                        oTxt.Position = new Point3d(dPt[0], dPt[1], dPt[2]);
                        oTxt.TextString = oSymStyle.Name;
                        oTxt.Height = (oDwgSetVars.DwgScale * oDwgSetVars.TextHeight / 5.0);
                        oBtr.AppendEntity(oTxt);
                        oTr.AddNewlyCreatedDBObject(oTxt, true);
                        // Drops a further two scaled text heights, so the block reference goes at
                        // Y = -13.2 in the example.
                        dPt[1] = dPt[1] - (oDwgSetVars.DwgScale * oDwgSetVars.TextHeight * 2.0);

                        // Uses the block of the style's first view definition, so a style without
                        // view definitions throws here.
                        BlockTableRecord oSymBtr = (BlockTableRecord)oTr.GetObject((oSymStyle as MultiViewPartBaseDefinition).MultiViewPartViewDefinitions[0].BlockId, OpenMode.ForWrite, false);

                        BlockReference oBlockRef = new BlockReference(new Point3d(dPt[0], dPt[1], dPt[2]), oSymBtr.ObjectId);
                        oBtr.AppendEntity(oBlockRef);
                        oTr.AddNewlyCreatedDBObject(oBlockRef, true);

                        // Resets Y so the next column starts at the same height.
                        dPt[1] = 0.0;
                    }
                }
                oTr.Commit();
            }
            catch (Autodesk.Aec.Building.DatabaseServices.BuildingException)
            {
                oTr.Commit();
            }
            catch (System.Exception)
            {
                oTr.Commit();
            }
            finally
            {
                oDb = null;
            }
        }

        /// <summary>
        /// Lets the user pick a device or schematic symbol and reposition or add connectors on its
        /// style, converting picked points into the style's local coordinates.
        /// </summary>
        public void EditSchemaSymbol()
        {
            Editor oEd = Application.DocumentManager.MdiActiveDocument.Editor;
            Database oDb = Application.DocumentManager.MdiActiveDocument.Database;
            TransactionManager tm = oDb.TransactionManager;
            Transaction oTr = tm.StartTransaction();
            DrawingSetupVariables oDwgSetVars = (DrawingSetupVariables)tm.GetObject(DrawingSetupVariables.GetInstance(oDb, true), OpenMode.ForRead, false);
            try
            {
                Autodesk.Aec.Building.DatabaseServices.DictionarySchematicSymbolStyle oSdicStyle = new Autodesk.Aec.Building.DatabaseServices.DictionarySchematicSymbolStyle(oDb);

                // The member is picked by the ContentUtils helper; the branches below compare
                // exact runtime types, so a subclass of Device or SchematicSymbol matches neither
                // and nothing is edited.
                Autodesk.Aec.Building.DatabaseServices.Member oMemb = ContentUtils.getMemberObject("Select Device/Schematic Symbol");

                if (oMemb.GetType() == typeof(Device))
                {
                    Device oDevice = (Device)oMemb;
                    // The style is opened for write and its connectors are changed, so the edit is
                    // on the style rather than on this one device.
                    Autodesk.Aec.Building.Elec.DatabaseServices.DeviceStyle oDeviceStyle = (Autodesk.Aec.Building.Elec.DatabaseServices.DeviceStyle)tm.GetObject(oDevice.StyleId, OpenMode.ForWrite, false);
                    oDevice.Highlight();
                    // For a device, one point is prompted per connector, and the pick moves that
                    // connector, as "move" does for a schematic symbol.
                    foreach (Autodesk.Aec.Building.DatabaseServices.MultiViewPartConnector oConn in oDeviceStyle.MultiViewPartConnectors)
                    {
                        PromptPointResult ppResult = ContentUtils.getPointOnObject("\nSelect A Connector placement");
                        // A cancelled or failed pick skips that connector, leaving its previous
                        // position.
                        if (ppResult.Status != PromptStatus.OK)
                        {
                            continue;
                        }
                        Autodesk.Aec.Building.DatabaseServices.MultiViewPartViewDefinition oViewStyle = oDeviceStyle.MultiViewPartViewDefinitions[0];
                        double AnddScale = 1.0;
                        double dAnnoScale = 1.0;

                        // Annotation-scaled views are stored at unit scale, so picked offsets must
                        // be divided by DwgScale*TextHeight; otherwise the divisor stays 1.
                        if(oViewStyle.AnnotationScaleOn == true)
                        {
                            dAnnoScale = oDwgSetVars.DwgScale;
                            AnddScale = oDwgSetVars.TextHeight;
                        }

                        // Connector point = (pick - device location) / divisor, per axis, with no
                        // rotation applied; e.g. pick X 30, location X 6, DwgScale 48, TextHeight
                        // 0.125 gives (30-6)/6 = 4.
                        Point3d oPt = new Point3d((ppResult.Value.X / (AnddScale * dAnnoScale) - (oDevice.Location.X / (AnddScale * dAnnoScale))), (ppResult.Value.Y / (AnddScale * dAnnoScale) - (oDevice.Location.Y / (AnddScale * dAnnoScale))), ((ppResult.Value.Z / (AnddScale * dAnnoScale)) - (oDevice.Location.Z / (AnddScale * dAnnoScale))));

                        oConn.ConnectionPoint = oPt;
                    }
                    oDevice.Draw();
                }
                else if (oMemb.GetType() == typeof(SchematicSymbol))
                {
                    SchematicSymbol oSymbol = (SchematicSymbol)oMemb;

                    oSymbol.Highlight();

                    // The first view definition alone decides whether annotation scaling applies
                    // to all connector picks.
                    Autodesk.Aec.Building.DatabaseServices.SchematicSymbolStyle oSymStyle = (Autodesk.Aec.Building.DatabaseServices.SchematicSymbolStyle)tm.GetObject(oSymbol.StyleId, OpenMode.ForWrite, false);
                    Autodesk.Aec.Building.DatabaseServices.MultiViewPartViewDefinition oViewStyle = oSymStyle.MultiViewPartViewDefinitions[0];
                    double AnddScale = 1.0;
                    double dAnnoScale = 1.0;

                    if (oViewStyle.AnnotationScaleOn == true)
                    {
                        dAnnoScale = oDwgSetVars.DwgScale;
                        AnddScale = oDwgSetVars.TextHeight;
                    }

                    PromptKeywordOptions oPo = new PromptKeywordOptions("\nWhat should we do with the connectors?");
                    oPo.Keywords.Add("add");
                    oPo.Keywords.Add("move");
                    oPo.Keywords.Add("end");
                    oPo.AllowNone = false;
                    PromptResult pr;

                    // Prompts again after each action until the result string is empty or "end" is
                    // chosen.
                    for (pr = oEd.GetKeywords(oPo); pr.StringResult != ""; pr = oEd.GetKeywords(oPo))
                    {
                        if (pr.StringResult == "add")
                        {
                            PromptPointResult pPt = ContentUtils.getPointOnObject("\nSelect A Connector placement");

                            if (pPt.Status == PromptStatus.OK)
                            {
                                // A new connector pointing along +Z at the picked point, with the
                                // same Other domain as the batch default.
                                Autodesk.Aec.Building.DatabaseServices.MultiViewPartConnector oCon = new Autodesk.Aec.Building.DatabaseServices.MultiViewPartConnector();
                                oCon.SetToStandard(oDb);
                                oCon.SubSetDatabaseDefaults(oDb);
                                oCon.Domain = Autodesk.Aec.Building.DatabaseServices.Domain.Other;
                                Point3d oPtA = new Point3d((pPt.Value.X / (AnddScale * dAnnoScale) - (oSymbol.Location.X / (AnddScale * dAnnoScale))), (pPt.Value.Y / (AnddScale * dAnnoScale) - (oSymbol.Location.Y / (AnddScale * dAnnoScale))), ((pPt.Value.Z / (AnddScale * dAnnoScale)) - (oSymbol.Location.Z / (AnddScale * dAnnoScale))));
                                oCon.ConnectionPoint = oPtA;
                                oCon.ConnectionDirection = new Vector3d(0.0, 0.0, 1.0);

                                oSymStyle.MultiViewPartConnectors.Add(oCon);
                                // Redraws the symbol so the added connector shows before the next
                                // prompt.
                                oSymbol.Draw();
                            }
                        }
                        else if (pr.StringResult == "move")
                        {
                            // Prompts once per existing connector in collection order; a failed
                            // pick keeps that connector where it was.
                            foreach (Autodesk.Aec.Building.DatabaseServices.MultiViewPartConnector oConn in oSymStyle.MultiViewPartConnectors)
                            {
                                PromptPointResult pPt = ContentUtils.getPointOnObject("\nSelect A Connector placement");
                                if (pPt.Status == PromptStatus.OK)
                                {
                                    Autodesk.Aec.Building.DatabaseServices.MultiViewPartConnector oCon = oConn;
                                    // Same conversion as in the add branch: subtract the symbol
                                    // location, then divide by DwgScale*TextHeight when annotation
                                    // scaling is on.
                                    Point3d oPtA = new Point3d((pPt.Value.X / (AnddScale * dAnnoScale) - (oSymbol.Location.X / (AnddScale * dAnnoScale))), (pPt.Value.Y / (AnddScale * dAnnoScale) - (oSymbol.Location.Y / (AnddScale * dAnnoScale))), ((pPt.Value.Z / (AnddScale * dAnnoScale)) - (oSymbol.Location.Z / (AnddScale * dAnnoScale))));
                                    oCon.ConnectionPoint = oPtA;
                                }
                            }
                        }
                        else if (pr.StringResult == "end")
                        {
                            // Leaves the prompt loop; the highlight is removed and the symbol
                            // redrawn below.
                            break;
                        }
                    }
                    
                    

                    oSymbol.Unhighlight();
                    oSymbol.Draw();
                }

                // Commit is reached only on success. The catch blocks swallow errors without
                // committing, so the transaction is disposed in finally and its changes are not kept.
                oTr.Commit();
            }
            catch (Autodesk.Aec.Building.DatabaseServices.BuildingException)
            {
            }
            catch (System.Exception)
            {
            }
            finally
            {
                oTr.Dispose();
                oEd = null;
                oDb = null;
            }
        }
    }
}
