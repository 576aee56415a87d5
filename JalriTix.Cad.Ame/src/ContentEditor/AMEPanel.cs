/*
 * Converts plain blocks and multi-view blocks in model space into electrical Panel objects
 * according to a replacement mapping, and lets the user copy one panel's adjusted scale to other
 * panels. Each replace method loads the last used mapping file and looks up a mapping by the block
 * name or by the multi-view block definition name. It imports missing panel styles and electrical
 * systems, builds a new Panel from the source's position, rotation and scale, and moves the source
 * onto a Replaced_EL-Symbol layer. Sources that have no mapping or fail are written to the shared
 * log dialog with their handles. The dialog's zoom button zooms to the handle of the current
 * entry, and the dialog is shown after commit only when it holds entries.
 */
using System;
using System.IO;
using System.Windows.Forms;

using JalriTix.Cad.Aca.TypeSearch;
using JalriTix.Cad.Aca;
using JalriTix.Cad.Ame;
using JalriTix.Cad.Ame.ContentEditor.MepUtilities;


using JalriTix.Cad.Ame.Utilities;
using JalriTix.Cad.Acd.Utilities;
using JalriTix.Cad.Aca.PropertyManager;
using JalriTix.LogManager;
using JalriTix.Genericdata.Mapping;

using JalriTix.Mathematics.GeoLib;


using JalriTix.Windows.Forms.Replacement;
using JalriTix.Windows.Forms.ContentCAD;


using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

using Autodesk.Aec.ApplicationServices;
using Autodesk.Aec.ApplicationServices.Utility;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;


namespace JalriTix.Cad.Ame.ContentEditor
{
  public class AMEPanel
  {
    #region Properties

    /// <summary>
    /// Created once per instance and used by both replace methods to collect warnings and errors
    /// together with entity handles.
    /// </summary>
    private LogDLG _log;
		#endregion

    #region Constructor
    public AMEPanel()
    {
      _log = new LogDLG();
      // The handler is attached once here, so every later ShowDialog of this dialog zooms through
      // ZoomButton_Click.
      _log.ZoomButton.Click += new EventHandler(ZoomButton_Click);
    }
    #endregion

    #region Control Events

    private void ZoomButton_Click(object sender, EventArgs e)
    {
      try
      {
        if (_log != null)
        {
          ZoomTools z = new ZoomTools();
          // Any exception while zooming is caught and ignored, so it does not propagate out of the
          // click handler.
          z.ZoomToHandle(_log.GetCurrentHandle());
        }
      }
      catch (System.Exception ex)
      {
      }
    }
		#endregion

    #region Object Methods

    public void SetPanelScale()
    {
      Document curDocument = Application.DocumentManager.MdiActiveDocument;
      Database curDatabase = Application.DocumentManager.MdiActiveDocument.Database;

      using (Transaction tr = curDatabase.TransactionManager.StartTransaction())
      {
        // The transaction is already open during the prompt; returning on a null id disposes it
        // uncommitted and leaves the drawing unchanged.
        ObjectId id = PromptingUtilites.PromptForPanel("Select Panel");

        if (id == ObjectId.Null)
        {
          return;
        }

        Autodesk.Aec.Building.Elec.DatabaseServices.Panel p = tr.GetObject(id, OpenMode.ForWrite) as Autodesk.Aec.Building.Elec.DatabaseServices.Panel;
        // The scale is copied into a Vector3D because ContentUtils.GetScaleForEL takes and returns
        // that type; the returned values become the panel's new scale.
        Vector3D scale = new Vector3D(p.Scale.X, p.Scale.Y, p.Scale.Z);
        scale = ContentUtils.GetScaleForEL(scale);
        p.Scale = new Scale3d(scale.X, scale.Y, scale.Z);

        PromptKeywordOptions keyopt = new PromptKeywordOptions("Apply scales to other panels?");
        // An empty reply is not accepted, and the answer is upper-cased so y and Y both count as
        // yes.
        keyopt.AllowNone = false;
        keyopt.AppendKeywordsToMessage = true;
        keyopt.Keywords.Add("Y");
        keyopt.Keywords.Add("N");

        if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.GetKeywords(keyopt).StringResult.ToUpper() == "Y")
        {
          Selection sel = new Selection();
          sel.AddMessage = "Select panel entities to apply same scale:";
          // Only Panel objects are allowed in this selection.
          sel.AllowedClasses.Add(typeof(Autodesk.Aec.Building.Elec.DatabaseServices.Panel), false);
          sel.RemoveMessage = "Remove panel entities :";
          sel.CollectObjectIDs(false);

          foreach (ObjectId itemId in sel.ObjectIDs)
          {
            // The first panel already has the new scale, so it is skipped if it is picked again.
            if (itemId != id)
            {
              Autodesk.Aec.Building.Elec.DatabaseServices.Panel ip = tr.GetObject(itemId, OpenMode.ForWrite) as Autodesk.Aec.Building.Elec.DatabaseServices.Panel;
              ip.Scale = new Scale3d(scale.X, scale.Y, scale.Z);
            }
          }
        }
        // A single commit saves the first panel and every other selected panel together.
        tr.Commit();
      }
    }

    public void ReplaceBlockWithPanel()
    {
      ContentReplacementCollection MappingObj = new ContentReplacementCollection();

      // Without an existing last used mapping file, the user is told and the command stops before
      // any transaction starts.
      if (File.Exists(MappingFileManager.LastUsedMappingfile()))
      {
        MappingFileManager.LoadMapping(MappingFileManager.LastUsedMappingfile(), ref MappingObj);
      }
      else
      {
        MessageBox.Show("No Mapping File defined! CANCEL Process!");
        return;
      }
      // LoadMapping receives the collection by ref and may replace it, so null is checked again
      // after loading.
      if (MappingObj == null) { return; }

      Document curDocument = Application.DocumentManager.MdiActiveDocument;
      Database curDatabase = Application.DocumentManager.MdiActiveDocument.Database;

      using (Transaction tr = curDatabase.TransactionManager.StartTransaction())
      {
        BlockTable myBT = (BlockTable)tr.GetObject(curDatabase.BlockTableId, OpenMode.ForRead);
        // Model space is opened for read and upgraded only when the first panel is appended.
        BlockTableRecord myBTR = (BlockTableRecord)tr.GetObject(myBT[BlockTableRecord.ModelSpace], OpenMode.ForRead);
        LayerTools AMEReplacementLayer = new LayerTools();

        foreach (ObjectId id in myBTR)
        {
          Entity ent = (Entity)tr.GetObject(id, OpenMode.ForRead);
          // The exact type comparison means only plain BlockReference objects match; classes
          // derived from BlockReference are skipped.
          if (ent.GetType() == typeof(BlockReference))
          {
            //BlockRef 

            BlockReference bRef = (BlockReference)ent;

            string sBezeichnung = bRef.Name;
            // The block name is the lookup key. A null result is logged below as a warning with
            // the block's handle, which the zoom button can use.
            ReplacementDescriptionObject obj = MappingObj.FindObjectMapping(sBezeichnung, ReplacementObjectType.BlockRef);
            if (obj != null)
            {
              try
              {
                // The source is upgraded to write because its layer is changed at the end of this
                // block.
                bRef.UpgradeOpen();

                Autodesk.Aec.Building.Elec.DatabaseServices.DictionaryPanelStyle dicStyles = new Autodesk.Aec.Building.Elec.DatabaseServices.DictionaryPanelStyle(curDatabase);

                // A panel style missing from the drawing is imported from the mapping's source
                // file before GetAt looks it up by name.
                if (!dicStyles.Has(obj.TargetStyleName, tr))
                {
                  AMEStyles.AMEStyleUtils.ImportStyle(obj.TargetStyleSourceFile, obj.TargetStyleName, AMEStyles.StyleType.AMEPanel, DictionaryRecordMergeBehavior.ReplaceAll);
                }

                Autodesk.Aec.Building.Elec.DatabaseServices.Panel newPanel = new Autodesk.Aec.Building.Elec.DatabaseServices.Panel();
                newPanel.StyleId = dicStyles.GetAt(obj.TargetStyleName);
                newPanel.SetDatabaseDefaults(curDatabase);

                // The scale factors are read before the source is changed and are applied to the
                // new panel further down.
                Scale3d sc = bRef.ScaleFactors;

                Autodesk.Aec.DatabaseServices.Dictionary dicSystems = new Autodesk.Aec.Building.Elec.DatabaseServices.DictionaryElectricalSystemDefinition(curDatabase);
                // With layer mapping, the source's layer name is looked up as a Layer mapping that
                // names the electrical system; if there is none, SystemId is not set here.
                // Exceptions in this lookup are ignored, so the panel is still created.
                if (obj.UseLayerForSystemMapping)
                {
                  try
                  {
                    string Layer = bRef.Layer;
                    ReplacementDescriptionObject sysMap = MappingObj.FindObjectMapping(Layer, ReplacementObjectType.Layer);
                    if (sysMap != null)
                    {
                      if (!dicSystems.Has(sysMap.TargetStyleName, tr))
                      {
                        AMEStyles.AMEStyleUtils.ImportStyle(sysMap.TargetStyleSourceFile, sysMap.TargetStyleName, AMEStyles.StyleType.AMEELSystem, DictionaryRecordMergeBehavior.ReplaceAll);
                      }
                      newPanel.SystemId = dicSystems.GetAt(sysMap.TargetStyleName);
                    }
                  }
                  catch (System.Exception ex)
                  {
                  }
                }
                else
                {
                  // Without layer mapping the panel gets the system named Standard and its default
                  // layer; SetDefaultLayer is called only in this branch.
                  newPanel.SystemId = dicSystems.GetAt("Standard");
                  newPanel.SetDefaultLayer();
                }

                MyPropertyManager mpm = new MyPropertyManager();
                // Searches the Property mappings, whose SourceName has the form set.property:
                // PanelData.Label splits into set PanelData and property Label. Names without a
                // dot are skipped, and any parts after the second are ignored. The first entry
                // whose property set is attached to the block supplies the panel name and ends the
                // loop; a value that is not a string leaves the name null.
                foreach (ReplacementDescriptionObject item in MappingObj.ReplacementObjects)
                {
                  if (item.SourceType == ReplacementObjectType.Property)
                  {
                    // An exception for one entry is ignored and the next entry is tried.
                    try
                    {
                      string[] psetName = item.SourceName.Split('.');

                      if (psetName != null && psetName.Length > 1)
                      {
                        if (mpm.CheckForPsetAtEntity(psetName[0].ToString(), bRef.Id, false))
                        {
                          newPanel.Name = mpm.GetPropertyValue(bRef, psetName[0].ToString(), psetName[1].ToString()) as string;
                          break;
                        }
                      }
                    }
                    catch (System.Exception ex)
                    {
                    }
                  }
                }

                // The panel is placed at the block's insertion point.
                newPanel.Location = bRef.Position;
                // The add-on is added to the block rotation, whether it is positive or negative;
                // for example r = 0.5 rad and a = -0.2 rad gives 0.3.
                if (obj.AddOnForRotation != 0)
                {
                  double newRot = bRef.Rotation;
                  // AddOnForRotation passes through Angel.DegreeToRad before it is added; a zero
                  // add-on takes the else branch and copies the block rotation unchanged.
                  double addRot = Angel.DegreeToRad(obj.AddOnForRotation);
                  newRot += addRot;
                  newPanel.Rotation = newRot;
                }
                else
                {
                  newPanel.Rotation = bRef.Rotation;
                }
                newPanel.Scale = sc;

                // The check keeps a record that was already upgraded for an earlier panel from
                // being upgraded again.
                if (!myBTR.IsWriteEnabled)
                {
                  myBTR.UpgradeOpen();
                }
                // AppendEntity puts the panel into model space, and AddNewlyCreatedDBObject hands
                // it to the transaction so it is saved on commit.
                myBTR.AppendEntity(newPanel);
                tr.AddNewlyCreatedDBObject(newPanel, true);

                // The source is not erased; it is moved to the layer returned by getLayer, so the
                // replaced symbols stay in the drawing.
                bRef.SetLayerId(AMEReplacementLayer.getLayer("Replaced_EL-Symbol", 8, "Continuous", null, true), true);
              }
              catch (System.Exception ex)
              {
                // A failure for one block is logged as an error with its handle, and the loop goes
                // on with the next entity.
                _log.AddLogEntry(string.Format("Replacement failed for BlockRef : {0} ({1})", bRef.Name, ex.Message), LogLevel.Error, bRef.Handle.ToString());
              }
            }
            else
            {
              _log.AddLogEntry(string.Format("No Mapping found for BlockRef : {0}", bRef.Name), LogLevel.Warning, bRef.Handle.ToString());
            }
          }
        }
        // Committed once after the whole model space walk, so all panels and layer changes of the
        // run are saved together.
        tr.Commit();
      }
      // The log dialog opens only when this or an earlier step added entries.
      if (_log.HasLogEntries())
      { _log.ShowDialog(); }
    }


    /// <summary>
    /// Follows the same flow as ReplaceBlockWithPanel, but for multi-view block references, which
    /// are looked up with the MultiViewBlock mapping type.
    /// </summary>
    public void ReplaceMVBlockWithPanel()
    {
      ContentReplacementCollection MappingObj = new ContentReplacementCollection();

      if (File.Exists(MappingFileManager.LastUsedMappingfile()))
      {
        MappingFileManager.LoadMapping(MappingFileManager.LastUsedMappingfile(), ref MappingObj);
      }
      else
      {
        MessageBox.Show("No Mapping File defined! CANCEL Process!");
        return;
      }
      if (MappingObj == null) { return; }

      Document curDocument = Application.DocumentManager.MdiActiveDocument;
      Database curDatabase = Application.DocumentManager.MdiActiveDocument.Database;

      using (Transaction tr = curDatabase.TransactionManager.StartTransaction())
      {
        BlockTable myBT = (BlockTable)tr.GetObject(curDatabase.BlockTableId, OpenMode.ForRead);
        BlockTableRecord myBTR = (BlockTableRecord)tr.GetObject(myBT[BlockTableRecord.ModelSpace], OpenMode.ForRead);
        LayerTools AMEReplacementLayer = new LayerTools();

        foreach (ObjectId id in myBTR)
        {
          Entity ent = (Entity)tr.GetObject(id, OpenMode.ForRead);
          // Exact type match, so only MultiViewBlockReference objects themselves are handled.
          if (ent.GetType() == typeof(Autodesk.Aec.DatabaseServices.MultiViewBlockReference))
          {
            //BlockRef 

            Autodesk.Aec.DatabaseServices.MultiViewBlockReference bRef = (Autodesk.Aec.DatabaseServices.MultiViewBlockReference)ent;

            // The mapping key is the name of the multi-view block definition, reached through
            // StyleId, not a name on the reference itself.
            string sBezeichnung = (tr.GetObject(bRef.StyleId, OpenMode.ForRead) as Autodesk.Aec.DatabaseServices.MultiViewBlockDefinition).Name;
            ReplacementDescriptionObject obj = MappingObj.FindObjectMapping(sBezeichnung, ReplacementObjectType.MultiViewBlock);
            if (obj != null)
            {
              try
              {
                bRef.UpgradeOpen();

                Autodesk.Aec.Building.Elec.DatabaseServices.DictionaryPanelStyle dicStyles = new Autodesk.Aec.Building.Elec.DatabaseServices.DictionaryPanelStyle(curDatabase);

                if (!dicStyles.Has(obj.TargetStyleName, tr))
                {
                  AMEStyles.AMEStyleUtils.ImportStyle(obj.TargetStyleSourceFile, obj.TargetStyleName, AMEStyles.StyleType.AMEPanel, DictionaryRecordMergeBehavior.ReplaceAll);
                }

                Autodesk.Aec.Building.Elec.DatabaseServices.Panel newPanel = new Autodesk.Aec.Building.Elec.DatabaseServices.Panel();
                newPanel.StyleId = dicStyles.GetAt(obj.TargetStyleName);
                newPanel.SetDatabaseDefaults(curDatabase);

                // Multi-view references expose Scale rather than ScaleFactors; the value is
                // captured before the source is changed.
                Scale3d sc = bRef.Scale;

                Autodesk.Aec.DatabaseServices.Dictionary dicSystems = new Autodesk.Aec.Building.Elec.DatabaseServices.DictionaryElectricalSystemDefinition(curDatabase);
                if (obj.UseLayerForSystemMapping)
                {
                  try
                  {
                    string Layer = bRef.Layer;
                    ReplacementDescriptionObject sysMap = MappingObj.FindObjectMapping(Layer, ReplacementObjectType.Layer);
                    if (sysMap != null)
                    {
                      if (!dicSystems.Has(sysMap.TargetStyleName, tr))
                      {
                        AMEStyles.AMEStyleUtils.ImportStyle(sysMap.TargetStyleSourceFile, sysMap.TargetStyleName, AMEStyles.StyleType.AMEELSystem, DictionaryRecordMergeBehavior.ReplaceAll);
                      }
                      newPanel.SystemId = dicSystems.GetAt(sysMap.TargetStyleName);
                    }
                  }
                  catch (System.Exception ex)
                  {
                  }
                }
                else
                {
                  newPanel.SystemId = dicSystems.GetAt("Standard");
                  newPanel.SetDefaultLayer();
                }

                MyPropertyManager mpm = new MyPropertyManager();
                // Unlike the block version, the loop ends at the first Property entry whose set is
                // attached, whatever its target. The panel name is set only when that entry's
                // TargetStyleName is Name.
                foreach (ReplacementDescriptionObject item in MappingObj.ReplacementObjects)
                {
                  if (item.SourceType == ReplacementObjectType.Property)
                  {
                    try
                    {
                      string[] psetName = item.SourceName.Split('.');

                      if (psetName != null && psetName.Length > 1)
                      {
                        if (mpm.CheckForPsetAtEntity(psetName[0].ToString(), bRef.Id, false))
                        {
                          if (item.TargetStyleName == "Name")
                          {
                            newPanel.Name = mpm.GetPropertyValue(bRef, psetName[0].ToString(), psetName[1].ToString()) as string;
                          }
                          break;
                        }
                      }
                    }
                    catch (System.Exception ex)
                    {
                    }
                  }
                }

                // The panel takes the reference's Location as its position.
                newPanel.Location = bRef.Location;
                if (obj.AddOnForRotation != 0)
                {
                  double newRot = bRef.Rotation;
                  double addRot = Angel.DegreeToRad(obj.AddOnForRotation);
                  newRot += addRot;
                  newPanel.Rotation = newRot;
                }
                else
                {
                  newPanel.Rotation = bRef.Rotation;
                }
                newPanel.Scale = sc;

                if (!myBTR.IsWriteEnabled)
                {
                  myBTR.UpgradeOpen();
                }
                myBTR.AppendEntity(newPanel);
                tr.AddNewlyCreatedDBObject(newPanel, true);

                bRef.SetLayerId(AMEReplacementLayer.getLayer("Replaced_EL-Symbol", 8, "Continuous", null, true), true);

                // The captured scale is written back onto the source after its layer change, a
                // step the block version does not have.
                bRef.Scale = sc;
              }
              catch (System.Exception ex)
              {
                // Logged under the reference's DisplayName with its handle, so the zoom button can
                // locate it.
                _log.AddLogEntry(string.Format("Replacement failed for BlockRef : {0} ({1})", bRef.DisplayName, ex.Message), LogLevel.Error, bRef.Handle.ToString());
              }
            }
            else
            {
              _log.AddLogEntry(string.Format("No Mapping found for BlockRef : {0}", bRef.DisplayName), LogLevel.Warning, bRef.Handle.ToString());
            }
          }
        }
        tr.Commit();
      }
      if (_log.HasLogEntries())
      { _log.ShowDialog(); }
    }

		#endregion
	}
}
