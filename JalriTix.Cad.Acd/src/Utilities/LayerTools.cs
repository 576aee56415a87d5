/*
 * Provides layer commands for the active drawing: adding a user-entered prefix to layer names,
 * freezing the layer of an entity picked inside a block, and making current a layer derived from a
 * picked nested entity. The last command calls getLayer, which opens its own transaction to find,
 * create or update a layer by name and hands the property assignment to CreateOrUpdateLayer. Each
 * command prompts through the active document's editor and works in a transaction on that
 * document's database, so its changes are kept only when that transaction commits.
 */
using System;
using System.Collections;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using JalriTix.Cad.Acd.Properties;

namespace JalriTix.Cad.Acd.Utilities
{
    public class LayerTools
    {
        /// <summary>
        /// Prompts for a prefix, with spaces allowed, and prepends it to each layer name except
        /// layer 0 and names containing '|' or '$'. For example, prefix "A-" turns layer "WALL"
        /// into "A-WALL". If the prompt is cancelled, no transaction is started and nothing
        /// changes.
        /// </summary>
        public void Layerprefix()
        {
            // Get the current document and database, and start a transaction
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Editor ed = acDoc.Editor;
            var po = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("Enter Prefix for all Layers");
            po.AllowSpaces = true;
            var rStr = ed.GetString(po);
            if (rStr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                Database acCurDb = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
                Autodesk.AutoCAD.DatabaseServices.TransactionManager acTransMan = acCurDb.TransactionManager;
                Transaction m_acTrans = null;
                m_acTrans = acTransMan.StartTransaction();
                try
                {
                    // Open the Layer table for write
                    var layerTable = (LayerTable)acTransMan.GetObject(acCurDb.LayerTableId, OpenMode.ForWrite, false);
                    foreach (var layer in layerTable)
                    {
                        var acLyrTblRec = (LayerTableRecord)acTransMan.GetObject(layer, OpenMode.ForWrite, false);
                        var curName = acLyrTblRec.Name;
                        // A rename that throws, for instance because the prefixed name already
                        // exists, is reported on the command line and the loop goes on, so the
                        // commit still keeps the other renames.
                        try
                        {
                            // Layer 0 cannot be renamed, and names with '|' are dependent on
                            // external references, so these layers are left as they are.
                            if (curName != "0" && !curName.Contains("|") && !curName.Contains("$"))
                            {
                                var newName = rStr.StringResult + curName;
                                acLyrTblRec.Name = newName;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            ed.WriteMessage(ex.ToString());
                        }
                    }
                    //// Commit the changes and dispose of the transaction
                    m_acTrans.Commit();
                }
                catch (System.Exception)
                {
                    // Rollback transaction if anything goes wrong
                    m_acTrans.Abort();
                }
            }
        }

        internal void LayerRemap()
        {
        }

        /// <summary>
        /// Lets the user pick an entity, including one nested in a block reference, and freezes the
        /// layer that entity is on. This changes the layer table record itself, so every entity on
        /// that layer is frozen, not only the picked one.
        /// </summary>
        public void LayerFreezeInBlock()
        {
            // Get the current document and database, and start a transaction
            var acCurDb = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            var acDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            var ed = acDoc.Editor;
            var prEntOpt = new PromptNestedEntityOptions(Environment.NewLine + Resources.sSelectObjectToFreeze);
            prEntOpt.AllowNone = false;
            var prEntRes = ed.GetNestedEntity(prEntOpt);
            if (prEntRes.Status != PromptStatus.OK)
                return;
            var objId = prEntRes.ObjectId;
            var db = objId.Database;

            var trans = acCurDb.TransactionManager.StartTransaction();
            using (trans)
            {
                var obj = trans.GetObject(objId, OpenMode.ForRead);
                // Returning inside the using block disposes the transaction without a commit, so
                // nothing changes.
                if (obj == null)
                    return;
                var ent = obj as Entity;
                if (ent == null)
                    return;
                var ltr = trans.GetObject(ent.LayerId, OpenMode.ForWrite) as LayerTableRecord;
                if (ltr != null)
                {
                    // The current layer cannot be frozen, so it is reported instead, and the
                    // commit that follows changes nothing.
                    if (ltr.ObjectId == acCurDb.Clayer)
                        ed.WriteMessage(Environment.NewLine + "The current layer cannot be frozen.");
                    else
                        ltr.IsFrozen = true;
                }

                trans.Commit();
            }
        }



        /// <summary>
        /// With no separator list, the picked entity's own layer becomes current. Otherwise the
        /// first separator found in the entity's layer name splits that name, and the second piece
        /// names the target layer, which getLayer creates or updates with the entity's color and
        /// linetype. For example, separator "|" and layer "PLAN|WALL" give the layer "WALL".
        /// </summary>
        public void LayerSetActualInBlock(ArrayList lstLayerSeperator)
        {
            // Get the current document and database, and start a transaction
            var acCurDb = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            var acDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            var ed = acDoc.Editor;
            var prEntOpt = new PromptNestedEntityOptions(Environment.NewLine + Resources.sSelectObjectToSetLayer);
            prEntOpt.AllowNone = false;
            var prEntRes = ed.GetNestedEntity(prEntOpt);
            if (prEntRes.Status != PromptStatus.OK)
                return;
            var objId = prEntRes.ObjectId;
            var db = objId.Database;

            var trans = acCurDb.TransactionManager.StartTransaction();
            using (trans)
            {
                try
                {

                    var obj = trans.GetObject(objId, OpenMode.ForRead);
                    if (obj == null)
                        return;
                    var ent = obj as Entity;
                    if (ent == null)
                        return;
                    if (lstLayerSeperator != null)
                    {
                        // This stays the default (null) id, and is still assigned to Clayer, if no
                        // separator occurs in the layer name or if the split leaves fewer than two
                        // pieces.
                        ObjectId lstrLayerId = new ObjectId();
                        var strLay = ent.Layer;
                        foreach (string lstrSep in lstLayerSeperator)
                        {
                            if (strLay.Contains(lstrSep))
                            {
                                // Split treats each character of the separator as a delimiter of
                                // its own, so strLayers[1] is the text between the first and the
                                // second occurrence of any of those characters.
                                string[] strLayers = strLay.Split(lstrSep.ToCharArray());
                                if(strLayers.Length <= 1)
                                    break;

                                // Copies the entity's color index and linetype name onto the
                                // target layer, overwriting any existing settings of that layer;
                                // ByLayer values are taken from the entity's own layer.
                                var srcLayer = (LayerTableRecord)trans.GetObject(ent.LayerId, OpenMode.ForRead);
                                // Color index 256 means ByLayer, so the color of the entity's
                                // current layer is used instead, giving the target layer a
                                // concrete index.
                                int iColor = ent.ColorIndex == 256 ? srcLayer.Color.ColorIndex : ent.ColorIndex;
                                string strLinetype = ent.Linetype;
                                if (string.Equals(strLinetype, "ByLayer", StringComparison.OrdinalIgnoreCase))
                                    strLinetype = ((LinetypeTableRecord)trans.GetObject(srcLayer.LinetypeObjectId, OpenMode.ForRead)).Name;
                                // getLayer starts its own transaction nested inside trans, so the
                                // layer it creates or updates is kept only if trans also commits;
                                // the catch below rolls back both.
                                lstrLayerId = getLayer(strLayers[1], iColor, strLinetype, null, true);
                                break;
                            }
                        }
                        acCurDb.Clayer = lstrLayerId;
                    }
                    else
                    {
                        acCurDb.Clayer = ent.LayerId;
                    }
                    trans.Commit();
                }
                catch (System.Exception)
                {
                    trans.Abort();
                }
            }
        }
        

        /// <summary>
        /// An existing layer's id is returned, and when bCreateOrUpdate is true its color,
        /// lineweight and linetype are overwritten. A missing layer is created with these settings
        /// and left thawed when bCreateOrUpdate is true; otherwise ObjectId.Null is returned.
        /// </summary>
        public ObjectId getLayer(string LayerName, int iColor, string Linetype, string Lineweight, bool bCreateOrUpdate)
        {
            var DB = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            ObjectId newLayerId;
            using (var tr = DB.TransactionManager.StartTransaction())  // starts the transaction
            {
                var deftable = (LayerTable)tr.GetObject(DB.LayerTableId, OpenMode.ForRead);
                if (deftable.Has(LayerName))
                {
                    newLayerId = deftable[LayerName];
                    if (bCreateOrUpdate)
                    {
                        var tblrec = (LayerTableRecord)tr.GetObject(newLayerId, OpenMode.ForWrite);
                        CreateOrUpdateLayer(LayerName, iColor, Linetype,Lineweight, DB, tr, tblrec);
                    }
                }
                else
                {// else part once the odel layer is erased
                 // for adding new custom layer to the drawing
                    if (bCreateOrUpdate)
                    {
                        using (var newlayer = new LayerTableRecord())  // new layer
                        {
                            CreateOrUpdateLayer(LayerName, iColor, Linetype, Lineweight, DB, tr, newlayer);
                            // The table was opened for read, so it must be upgraded before Add can
                            // be called.
                            deftable.UpgradeOpen();
                            newLayerId = deftable.Add(newlayer); // adding the layer in the Layer Table Record
                            // Registers the new record with the transaction, so that it is
                            // committed or rolled back together with it.
                            tr.AddNewlyCreatedDBObject(newlayer, true);
                            newlayer.IsFrozen = false;
                        }
                    }
                    else
                    {
                        newLayerId = ObjectId.Null;
                    }
                }
                // Committing changes of the troject
                tr.Commit();
            }
            return newLayerId;
        }

        /// <summary>
        /// Convert.ToInt16 throws for color values outside the Int16 range. A null Lineweight
        /// selects the default lineweight; any other text is parsed as a LineWeight member name or
        /// number, and an unmatched value throws. A linetype that is not loaded leaves the record's
        /// linetype unchanged.
        /// </summary>
        private static void CreateOrUpdateLayer(string LayerName, int iColor, string Linetype, string Lineweight, Database DB, Transaction tr,
                                                LayerTableRecord tLtbRec)
        {
            tLtbRec.Name = LayerName;
            tLtbRec.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, Convert.ToInt16(iColor));
            if (Lineweight == null)
                tLtbRec.LineWeight = LineWeight.ByLineWeightDefault;
            else
            {
                tLtbRec.LineWeight = (LineWeight)Enum.Parse(typeof(LineWeight), Lineweight);
            }
            {
                var ltr = (LinetypeTable)tr.GetObject(DB.LinetypeTableId, OpenMode.ForRead);
                if (ltr.Has(Linetype))
                    tLtbRec.LinetypeObjectId = ltr[Linetype];
                }
        }
    }
}
