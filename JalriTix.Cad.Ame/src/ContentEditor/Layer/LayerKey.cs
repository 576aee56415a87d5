/*
 * Pushes layer key style settings onto existing layers and onto members in the active drawing.
 * CompareLayerWithLayerKey resolves a style by name, either from its argument or by prompting. It
 * then copies each key definition's color, linetype, lineweight and plot flag onto the layer of
 * that name. ReSetLayerForMember takes the style named by the drawing setup's LayerStandard, found
 * by GetActualLayerKeyStyle, and picks the member's layer through its system definition's layer
 * key. Each public method does its work in its own transaction and aborts it when an exception is
 * thrown.
 */
using System;
using System.Text;
using JalriTix.Cad.Acd.Utilities;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.Building.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;


namespace JalriTix.Cad.Ame.ContentEditor.Layer
{
    public class LayerKey
    {

        #region Methods

        /// <summary>
        /// A null or empty name makes the user type one at the command line. The transaction is
        /// aborted, so no layer changes, if the prompt is cancelled, the name is not in the layer
        /// key style dictionary, or any exception is thrown.
        /// </summary>
        public void CompareLayerWithLayerKey(string layername)
        {
            Database database = Application.DocumentManager.MdiActiveDocument.Database;
            Transaction transaction = database.TransactionManager.StartTransaction();

            try
            {
                string layerKeyStyleName = "";

                if (string.IsNullOrEmpty(layername))
                {

                    Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
                    PromptStringOptions pso = new PromptStringOptions("Which layerkeystyle shall be compared?");
                    PromptResult pr = ed.GetString(pso);
                    // Escape or any other non-OK status ends the command before any layer is
                    // touched.
                    if (pr.Status != PromptStatus.OK)
                    {
                        transaction.Abort();
                        return;
                    }
                    layerKeyStyleName = pr.StringResult;
                }
                else
                {
                    layerKeyStyleName = layername;
                }


                DictionaryLayerKeyStyle layerKeyStyleDic = new DictionaryLayerKeyStyle(database);
                if (!layerKeyStyleDic.Has(layerKeyStyleName, transaction))
                {
                    transaction.Abort();
                    return;
                }

                LayerKeyStyle layerKeyStyle = null;
                if (layerKeyStyleDic.Has(layerKeyStyleName, transaction))
                {

                    ObjectId layerKeyStyleId = layerKeyStyleDic.GetAt(layerKeyStyleName);
                    layerKeyStyle = transaction.GetObject(layerKeyStyleId, OpenMode.ForWrite) as LayerKeyStyle;

                }

                LayerTools layerTools = new LayerTools();

                foreach (LayerKeyDefinition layerKeyDef in layerKeyStyle.KeyDefinitions)
                {
                    // ObjectId.Null means getLayer found no layer for this definition, which is
                    // then skipped.
                    ObjectId layerId = layerTools.getLayer(layerKeyDef.LayerName, 0, null, null, false);
                    if (layerId != ObjectId.Null)
                    {
                        LayerTableRecord layerTable = transaction.GetObject(layerId, OpenMode.ForRead) as LayerTableRecord;
                        if (layerTable != null)
                        {
                            // The record is opened for read first and upgraded only once it is
                            // known to be a LayerTableRecord.
                            layerTable.UpgradeOpen();
                            layerTable.Color = layerKeyDef.Color;
                            // When no linetype id is found for the name, the layer keeps its
                            // current linetype, but color, lineweight and plot flag are still set.
                            ObjectId linetypeId = Linetypetools.GetLinetypeIdForLinetypename(layerKeyDef.Linetype);
                            if (linetypeId != ObjectId.Null)
                                layerTable.LinetypeObjectId = linetypeId;
                            layerTable.LineWeight = layerKeyDef.Lineweight;
                            layerTable.IsPlottable = layerKeyDef.IsPlottable;
                        }
                    }

                }

                // One commit writes all layer changes together; an exception on any layer aborts
                // every change.
                transaction.Commit();
            }
            catch (Exception ex)
            {
                transaction.Abort();
            }
        }

        /// <summary>
        /// The key definition whose Key equals the system definition's LayerKey supplies the layer
        /// name, color index and linetype passed to getLayer. The loop does not stop on a match, so
        /// if several definitions share a key, the last one sets LayerId.
        /// </summary>
        public void ReSetLayerForMember(Member mem)
        {
            using (Transaction transaction = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                try
                {
                    LayerKeyStyle layerKeyStyleAct = GetActualLayerKeyStyle();
                    SystemDefinition sysDef = transaction.GetObject(mem.SystemId, OpenMode.ForRead) as SystemDefinition;
                    foreach (LayerKeyDefinition layerKeyStyleDef in layerKeyStyleAct.KeyDefinitions)
                    {
                        if (layerKeyStyleDef.Key == sysDef.LayerKey)
                        {
                            LayerTools layertools = new LayerTools();
                            mem.LayerId = layertools.getLayer(layerKeyStyleDef.LayerName, layerKeyStyleDef.Color.ColorIndex, layerKeyStyleDef.Linetype, null, true);

                        }
                    }

                    // Any exception during the lookup reaches the catch and aborts instead of
                    // committing.
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Abort();
                }
            }

        }

        /// <summary>
        /// Returns the style named by the drawing setup variables' LayerStandard, or null when the
        /// dictionary lacks it or any exception is thrown. Its own transaction is committed before
        /// the method returns.
        /// </summary>
        LayerKeyStyle GetActualLayerKeyStyle()
        {
            LayerKeyStyle layerKeyStyle = null;
            Database database = Application.DocumentManager.MdiActiveDocument.Database;
            try
            {
                ObjectId drawingSetupVariablesId = Autodesk.Aec.ApplicationServices.DrawingSetupVariables.GetInstance(database, false);
                Autodesk.Aec.ApplicationServices.DrawingSetupVariables dsv;
                using (Transaction transaction = database.TransactionManager.StartTransaction())
                {

                    using (dsv = (Autodesk.Aec.ApplicationServices.DrawingSetupVariables)transaction.GetObject(drawingSetupVariablesId, OpenMode.ForRead))
                    {
                        DictionaryLayerKeyStyle layerKeyStyleDic = new DictionaryLayerKeyStyle(database);
                        if (layerKeyStyleDic.Has(dsv.LayerStandard, transaction))
                        {
                            ObjectId layerKeyStyleId = layerKeyStyleDic.GetAt(dsv.LayerStandard);
                            layerKeyStyle = transaction.GetObject(layerKeyStyleId, OpenMode.ForRead) as LayerKeyStyle;
                        }
                    }
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            { }
            return layerKeyStyle;
        }
        #endregion

    }
}
