/*
 * Batch-edits the electrical device styles and devices in the active AutoCAD MEP drawing. Most
 * public methods open the device style dictionary of the active document's database, start one
 * transaction, change every style record and commit once at the end. Per-style casts and edits are
 * wrapped so that one failing style is printed to the console and the loop moves on to the next.
 * SetDeviceScale clones a style under a size-suffixed name built by GetSizeName and repoints
 * selected devices to the clone. ReplaceBlockWithDevice reads a block-to-style mapping file,
 * places devices over matching model-space block references, and collects failures in a log dialog
 * whose zoom button jumps to the logged handle.
 */
using JalriTix.Cad.Ame.ContentEditor.MepUtilities;
using System;
using System.Windows.Forms;
using Acd = Autodesk.AutoCAD.DatabaseServices;
using Aec = Autodesk.Aec.Building.Elec;
using AecBldEl = Autodesk.Aec.Building.DatabaseServices;
using AmeUtility = JalriTix.Cad.Ame.ContentEditor.MepUtilities.ContentUtils;
using AcdUtility = JalriTix.Cad.Acd.Utilities;
using JalriTix.Mathematics.GeoLib;
using Autodesk.AutoCAD.DatabaseServices;
using JalriTix.Windows.Forms.Replacement;
using JalriTix.Cad.Ame.ContentEditor.StyleIO;
using Autodesk.Aec.ApplicationServices.Utility;
using JalriTix.Cad.Ame.ContentEditor.StyleIO.AmeIO;
using JalriTix.Cad.Acd.Utilities;
using AMEStyles;
using JalriTix.Cad.Aca.Utils;

namespace JalriTix.Cad.Ame.ContentEditor
{
  public class AMEDevices
  {
    /// <summary>
    /// Log dialog shared by every call on this instance; ReplaceBlockWithDevice fills it and the
    /// zoom handler reads its current handle.
    /// </summary>
    private LogManager.LogDLG _log;
    public AMEDevices()
    {
      // The dialog is created once here so that the zoom handler can be attached a single time,
      // however often the log is shown.
      _log = new LogManager.LogDLG();
      _log.ZoomButton.Click += new EventHandler(ZoomButton_Click);
    }
    #region methods
    /// <summary>
    /// Normalises every device style in three steps: it propagates annotation scaling, ensures a
    /// "Model" view exists, then converts unit factors and turns on AllViews for each view.
    /// </summary>
    public void CleanUpAllDevicesFromImperialScales()
    {
      Autodesk.AutoCAD.EditorInput.Editor edt = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
      Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
      Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;
      Autodesk.Aec.Building.Elec.DatabaseServices.DictionaryDeviceStyle deviceStyles = new Aec.DatabaseServices.DictionaryDeviceStyle(db);
      using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = tm.StartTransaction())
      {
        foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId deviceStyle in deviceStyles.Records)
        {
          Acd.DBObject obj = trans.GetObject(deviceStyle, Acd.OpenMode.ForWrite);
          try
          {
            Aec.DatabaseServices.DeviceStyle ds = ((Aec.DatabaseServices.DeviceStyle)(obj));
            Boolean annotationscaldataon = false;
            AecBldEl.MultiViewPartViewDefinitionCollection views = ds.MultiViewPartViewDefinitions;

            // First pass: if any one view of the style has annotation scaling on, the flag is set
            // and later switched on for every view of that style.
            foreach (AecBldEl.MultiViewPartViewDefinition view in views)
            {
              if (view.AnnotationScaleOn)
              {
                annotationscaldataon = true;
                break;
              }
            }
            Boolean modelpresent = false;
            Acd.ObjectId planId = new Acd.ObjectId();
            // Second pass finds out whether a "Model" view exists and remembers the block of the
            // "Plan" view, so that a new Model view can reuse the plan graphics.
            foreach (AecBldEl.MultiViewPartViewDefinition view in views)
            {
              if (view.Name == "Model")
              {
                modelpresent = true;
              }
              else if (view.Name == "Plan")
              {
                planId = view.BlockId;
              }
            }
            // The added view is switched on for the Model view direction and shares the Plan
            // view's block, so the style gets a 3D representation without a separate block.
            if (!modelpresent)
            {
              AecBldEl.MultiViewPartViewDefinition modelview = new AecBldEl.MultiViewPartViewDefinition();
              modelview.SetToStandard(db);
              modelview.Name = "Model";
              modelview.BlockId = planId;
              modelview.SetViewOn(Autodesk.Aec.DatabaseServices.ViewDirection.Model, true);
              views.Add(modelview);
            }


            foreach (AecBldEl.MultiViewPartViewDefinition view in ((Aec.DatabaseServices.DeviceStyle)(obj)).MultiViewPartViewDefinitions)
            {
              // Only views with a factor of exactly 1.0 are rescaled to 25.4, the number of
              // millimetres per inch; views already carrying another factor keep it, so running
              // this again leaves converted views unchanged.
              if (view.UnitConversionFactor == 1.0f)
              {
                view.UnitConversionFactor = 25.4;
              }
              if (annotationscaldataon)
              {
                view.AnnotationScaleOn = true;
              }
              view.AllViews = true;
            }
          }
          catch (Exception ex)
          {
            Console.WriteLine(ex.ToString());
          }
        }

        trans.Commit();
      }
    }
    /// <summary>
    /// Resets every connector whose system type is Other to the standard connector settings, style
    /// by style, in one transaction; connectors of any other system type are left as they are.
    /// </summary>
    public void CleanUpAllDevicesConnectors()
    {
      Autodesk.AutoCAD.EditorInput.Editor edt = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
      Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
      Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;
      Autodesk.Aec.Building.Elec.DatabaseServices.DictionaryDeviceStyle deviceStyles = new Aec.DatabaseServices.DictionaryDeviceStyle(db);
      using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = tm.StartTransaction())
      {
        foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId deviceStyle in deviceStyles.Records)
        {
          Acd.DBObject obj = trans.GetObject(deviceStyle, Acd.OpenMode.ForWrite);
          try
          {
            Aec.DatabaseServices.DeviceStyle ds = ((Aec.DatabaseServices.DeviceStyle)(obj));
            foreach (AecBldEl.MultiViewPartConnector conn in ds.MultiViewPartConnectors)
            {
              if (conn.SystemType == Autodesk.Aec.Building.DatabaseServices.SystemType.Other)
              {
                conn.SetToStandard(db);
              }
            }
          }
          catch (Exception ex)
          {
            Console.WriteLine(ex.ToString());
          }
        }
        trans.Commit();
      }
    }
    /// <summary>
    /// Sets the masking of every device style to Polygon, whatever it was before; a record that is
    /// not a DeviceStyle fails the cast and is only printed to the console.
    /// </summary>
    public void CleanUpAllDevicesMasking()
    {
      Autodesk.AutoCAD.EditorInput.Editor edt = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
      Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
      Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;
      Autodesk.Aec.Building.Elec.DatabaseServices.DictionaryDeviceStyle deviceStyles = new Aec.DatabaseServices.DictionaryDeviceStyle(db);
      using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = tm.StartTransaction())
      {
        foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId deviceStyle in deviceStyles.Records)
        {
          Acd.DBObject obj = trans.GetObject(deviceStyle, Acd.OpenMode.ForWrite);
          try
          {
            Aec.DatabaseServices.DeviceStyle ds = ((Aec.DatabaseServices.DeviceStyle)(obj));
            ds.Masking = Autodesk.Aec.Building.DatabaseServices.Masking.Polygon;
          }
          catch (Exception ex)
          {
            Console.WriteLine(ex.ToString());
          }
        }
        trans.Commit();
      }
    }

    /// <summary>
    /// Asks once for a scale value and writes it as a uniform scale override into every view of
    /// every device style.
    /// </summary>
    public void SetDeviceAnnotationScalesOverrides()
    {
      Autodesk.AutoCAD.EditorInput.Editor edt = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
      Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

      Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;
      Autodesk.Aec.Building.Elec.DatabaseServices.DictionaryDeviceStyle deviceStyles = new Aec.DatabaseServices.DictionaryDeviceStyle(db);

      Autodesk.AutoCAD.EditorInput.PromptDoubleOptions prmOpt = new Autodesk.AutoCAD.EditorInput.PromptDoubleOptions("which scaleoverride do you want?");
      // Empty input and zero are refused by the prompt; negative values are not excluded by these
      // options.
      prmOpt.AllowNone = false;
      prmOpt.AllowZero = false;
      Autodesk.AutoCAD.EditorInput.PromptDoubleResult pt = edt.GetDouble(prmOpt);
      // Cancelling the prompt returns before the transaction starts, so nothing is changed.
      if (pt.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
      {
        return;
      }
      double size = pt.Value;
      using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = tm.StartTransaction())
      {
        foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId deviceStyle in deviceStyles.Records)
        {
          Acd.DBObject obj = trans.GetObject(deviceStyle, Acd.OpenMode.ForWrite);
          try
          {
            Aec.DatabaseServices.DeviceStyle ds = ((Aec.DatabaseServices.DeviceStyle)(obj));
            foreach (AecBldEl.MultiViewPartViewDefinition view in ((Aec.DatabaseServices.DeviceStyle)(obj)).MultiViewPartViewDefinitions)
            {
              view.ScaleOverrideOn = true;
              // Scale3d with one argument gives the same factor on X, Y and Z, so 2.0 becomes (2,
              // 2, 2).
              view.Scale = new Autodesk.AutoCAD.Geometry.Scale3d(size);
            }
          }
          catch (Exception ex)
          {
            Console.WriteLine(ex.ToString());
          }
        }
        trans.Commit();
      }
    }

    /// <summary>
    /// Lays out one sample of every device style except "Standard" in model space as a catalogue: a
    /// device, its style name as text, and a plain reference to the style's first view block, in
    /// columns from left to right.
    /// </summary>
    public void addAllDevices()
    {
      Autodesk.AutoCAD.EditorInput.Editor edt = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
      Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
      Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;
      Autodesk.AutoCAD.DatabaseServices.Transaction trans;

      double offsetfactor = 0.0;
      Autodesk.AutoCAD.EditorInput.PromptDoubleOptions polydistoption = new Autodesk.AutoCAD.EditorInput.PromptDoubleOptions("\nWhich factor for offset shall be used?");
      Autodesk.AutoCAD.EditorInput.PromptDoubleResult polydist = edt.GetDouble(polydistoption);
      // Any prompt result other than OK, including cancel or empty input, falls back to an offset
      // factor of 100.
      if (polydist.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
      {
        offsetfactor = polydist.Value;
      }
      else
      {
        offsetfactor = 100.0f;
      }
      trans = tm.StartTransaction();
      Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)trans.GetObject(db.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead, false);
      Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)trans.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite, false);
      try
      {
        // The text height from the drawing setup is the base unit; every spacing below is a
        // multiple of offsetfactor times this height.
        double dfactor = JalriTix.Cad.Aca.Utils.GeneralAcaTools.GetDrawingSetupVariables().TextHeight;
        Aec.DatabaseServices.DictionaryDeviceStyle deviceStyles = new Aec.DatabaseServices.DictionaryDeviceStyle(db);
        Point3D startpoint = new Point3D();
        double rotation = 0.0f;
        double textfactor = 2.0f;

        foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId deviceStyle in deviceStyles.Records)
        {
          // Styles are read through the transaction manager rather than the local transaction;
          // both belong to the same database, so the objects are taken from the open top
          // transaction.
          Aec.DatabaseServices.DeviceStyle ds = (Aec.DatabaseServices.DeviceStyle)(tm.GetObject(deviceStyle, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead, false));
          if (ds.Name != "Standard")
          {
            Aec.DatabaseServices.Device dev = new Aec.DatabaseServices.Device();
            dev.SetToStandard(db);
            dev.SetDatabaseDefaults(db);
            dev.StyleId = ds.Id;
            dev.Rotation = rotation;
            // Worked example with offsetfactor 100, text height 2.5 and textfactor 2: the device
            // goes to Y = 0 + 100 * 2.5 * 2 = 500 in the current column.
            Point3D pblockloc = new Point3D(startpoint.X, startpoint.Y + offsetfactor * dfactor * textfactor, startpoint.Z);
            dev.Location = new Autodesk.AutoCAD.Geometry.Point3d(pblockloc.X, pblockloc.Y, pblockloc.Z);
            btr.AppendEntity(dev);
            trans.AddNewlyCreatedDBObject(dev, true);

            Autodesk.AutoCAD.DatabaseServices.DBText bnametext = new Autodesk.AutoCAD.DatabaseServices.DBText();
            // Continuing the example, the name text sits at Y = -125 with height 100 * 2.5 / 4 =
            // 62.5, and after the next step the block reference is placed at Y = -125 - 500 =
            // -625.
            startpoint.Y = startpoint.Y - offsetfactor * dfactor / textfactor;
            bnametext.TextString = ds.Name;
            bnametext.Position = new Autodesk.AutoCAD.Geometry.Point3d(startpoint.X, startpoint.Y, startpoint.Z);
            bnametext.Height = offsetfactor * dfactor / (textfactor * textfactor);
            btr.AppendEntity(bnametext);
            trans.AddNewlyCreatedDBObject(bnametext, true);
            startpoint.Y = startpoint.Y - offsetfactor * dfactor * textfactor;

            // The first view definition of the style supplies the block; a style with no view
            // definitions makes this index throw and ends the loop through the catch below.
            Autodesk.AutoCAD.DatabaseServices.BlockTableRecord pbtr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)trans.GetObject(ds.MultiViewPartViewDefinitions[0].BlockId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead, false);
            Autodesk.AutoCAD.DatabaseServices.BlockReference bref = new Autodesk.AutoCAD.DatabaseServices.BlockReference(new Autodesk.AutoCAD.Geometry.Point3d(startpoint.X, startpoint.Y, startpoint.Z), pbtr.Id);
            btr.AppendEntity(bref);
            trans.AddNewlyCreatedDBObject(bref, true);
            // Each style gets its own column: Y returns to 0 and X moves by 3 * 100 * 2.5 * 2 =
            // 1500 in the example, so columns do not overlap.
            startpoint.Y = 0.0f;
            startpoint.X = startpoint.X + 3.0f * offsetfactor * (dfactor * textfactor);
          }
        }
      }
      catch (Autodesk.Aec.Building.DatabaseServices.BuildingException ex)
      {

      }
      catch (Exception ex)
      {

      }
      finally
      {
        db = null;
      }
      // The commit sits after the try block, so objects appended before an exception are still
      // saved.
      trans.Commit();
    }

    /// <summary>
    /// Gives a picked device, and optionally further devices of the same style, a new scale by
    /// cloning its style under a size-named copy that carries the scale as an override in every
    /// view.
    /// </summary>
    public void SetDeviceScale()
    {
      Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
      Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = db.TransactionManager.StartTransaction())
      {
        Acd.ObjectId id = PromptingUtilites.PromptForDevice("\nSelect Device:");
        // Returning inside the using block disposes the transaction without a commit, so nothing
        // is changed when no device is picked.
        if (id == Acd.ObjectId.Null)
        {
          return;
        }
        Aec.DatabaseServices.Device dev = (Aec.DatabaseServices.Device)trans.GetObject(id, Acd.OpenMode.ForRead);
        Aec.DatabaseServices.DeviceStyle ds = trans.GetObject(dev.StyleId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Aec.DatabaseServices.DeviceStyle;

        // The starting scale is the device's own scale, replaced by the override of each view that
        // has one; when several views carry overrides, the last one in the collection wins.
        Vector3D vec = new Vector3D(dev.Scale.X, dev.Scale.Y, dev.Scale.Z);
        foreach (AecBldEl.MultiViewPartViewDefinition def in ds.MultiViewPartViewDefinitions)
        {
          if (def.ScaleOverrideOn)
          {
            vec.X = def.Scale.X;
            vec.Y = def.Scale.Y;
            vec.Z = def.Scale.Z;
          }
        }
        // The scale before the change is kept so that GetSizeName can strip an existing size
        // suffix built from it.
        Vector3D oldvec = new Vector3D(vec);
        vec = ContentUtils.GetScaleForEL(vec);

        JalriTix.Cad.Acd.Utilities.Selection elementSelection = new JalriTix.Cad.Acd.Utilities.Selection();
        elementSelection.AddMessage = "\nSelect Devices to apply same scale:";
        elementSelection.AllowedClasses.Add(typeof(Autodesk.Aec.Building.Elec.DatabaseServices.Device), false);
        elementSelection.RemoveMessage = "\nRemove Device entities :";
        // The picked device is put into the selection first, so it is repointed even when the user
        // answers N.
        elementSelection.ObjectIDs.Add(dev.ObjectId);

        Autodesk.AutoCAD.EditorInput.PromptKeywordOptions pkwOpts = new Autodesk.AutoCAD.EditorInput.PromptKeywordOptions("\nApply same scale to other devices?");
        pkwOpts.AllowNone = false;
        pkwOpts.AppendKeywordsToMessage = true;
        pkwOpts.Keywords.Add("Y");
        pkwOpts.Keywords.Add("N");
        // Only Y gathers more devices; N keeps the selection to the picked device alone.
        if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.GetKeywords(pkwOpts).StringResult.ToUpper() == "Y")
        {
          elementSelection.CollectObjectIDs(false);
        }

        Autodesk.Aec.DatabaseServices.Dictionary definitionDict = new Aec.DatabaseServices.DictionaryDeviceStyle(db);

        // The clone keeps the original style's content but gets a name like "Outlet_Size_2-2-2";
        // the original style is not modified.
        Autodesk.AutoCAD.DatabaseServices.ObjectId newStyleId = definitionDict.CloneEntry(ds, GetSizeName(ds.Name, vec, oldvec));

        Aec.DatabaseServices.DeviceStyle newElDefinition = trans.GetObject(newStyleId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Aec.DatabaseServices.DeviceStyle;

        // Every view of the clone gets the new scale with the override on, so the clone shows the
        // same size in every view.
        foreach (AecBldEl.MultiViewPartViewDefinition def in newElDefinition.MultiViewPartViewDefinitions)
        {
          def.Scale = new Autodesk.AutoCAD.Geometry.Scale3d(vec.X, vec.Y, vec.Z);
          def.ScaleOverrideOn = true;
        }

        foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId obj in elementSelection.ObjectIDs)
        {
          try
          {
            Aec.DatabaseServices.Device element = (Aec.DatabaseServices.Device)trans.GetObject(obj, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
            // Selected devices that use a different style keep their style; only devices of the
            // picked device's style are moved to the clone.
            if (element.StyleId == ds.ObjectId)
            {
              element.StyleId = newStyleId;
            }
          }
          catch (Exception ex)
          {
            // A selected object that is not a Device fails the cast here; the message is shown and
            // the remaining objects are still processed.
            MessageBox.Show(ex.Message);
          }
        }
        trans.Commit();
      }
    }

    /// <summary>
    /// Builds a style name from the old name and a scale suffix of the form "_Size_X-Y-Z". For
    /// example, "Outlet_Size_1-1-1" with old scale (1, 1, 1) and new scale (2, 2, 2) gives
    /// "Outlet_Size_2-2-2", and "Outlet" gives the same result. The numbers are formatted with the
    /// current culture, so decimals may use a comma.
    /// </summary>
    private String GetSizeName(String oldName, JalriTix.Mathematics.GeoLib.Vector3D _scale, JalriTix.Mathematics.GeoLib.Vector3D _oldscale)
    {
      String ending = String.Format("_Size_{0}-{1}-{2}", _oldscale.X, _oldscale.Y, _oldscale.Z);
      // Removing the previous suffix stops repeated rescaling from stacking suffixes such as
      // "_Size_1-1-1_Size_2-2-2".
      if (oldName.Contains(ending))
      {
        oldName = oldName.Replace(ending, "");
      }
      return oldName + String.Format("_Size_{0}-{1}-{2}", _scale.X, _scale.Y, _scale.Z);
    }
    /// <summary>
    /// Places an AutoCAD MEP device for each model-space block reference whose block name is in the
    /// mapping file, taking over its position and rotation and, depending on the mapping, a
    /// layer-based electrical system. The source block is kept and moved to the
    /// "Replaced_EL-Symbol" layer. Block references without a mapping, and those that fail, are
    /// logged by handle.
    /// </summary>
    public void ReplaceBlockWithDevice()
    {
      ContentReplacementCollection collection = new ContentReplacementCollection();
      #region set Mapping
      // The mapping is always the file used last; without it the process stops with a message
      // before the drawing is touched.
      if (System.IO.File.Exists(MappingFileManager.LastUsedMappingfile()))
      {
        MappingFileManager.LoadMapping(MappingFileManager.LastUsedMappingfile(), ref collection);
      }
      else
      {
        MessageBox.Show("No Mapping File defined! CANCEL Process!");
        return;
      }
      #endregion
      if (collection == null)
      {
        return;
      }
      #region replace
      Autodesk.AutoCAD.DatabaseServices.Database acDB = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
      Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;


      using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = acDB.TransactionManager.StartTransaction())
      {
        Autodesk.AutoCAD.DatabaseServices.BlockTable bt = trans.GetObject(acDB.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTable;
        Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = trans.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
        LayerTools apiLayer = new LayerTools();
        foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId item in btr)
        {
          Autodesk.AutoCAD.DatabaseServices.Entity entity = trans.GetObject(item, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
          // The exact type comparison leaves out classes derived from BlockReference, so only
          // plain block references are considered.
          if (entity.GetType() == typeof(Autodesk.AutoCAD.DatabaseServices.BlockReference))
          {
            Autodesk.AutoCAD.DatabaseServices.BlockReference blockReference = (Autodesk.AutoCAD.DatabaseServices.BlockReference)entity;
            // find mapping
            string name = blockReference.Name;
            ReplacementDescriptionObject AMEDevObj = collection.FindObjectMapping(name, ReplacementObjectType.Block);
            if (AMEDevObj != null)
            {
              try
              {
                // The block reference is opened for write because its layer and scale are changed
                // once the device has been placed.
                blockReference.UpgradeOpen();

                Autodesk.Aec.DatabaseServices.Dictionary deviceStyleDictionary = new Aec.DatabaseServices.DictionaryDeviceStyle(acDB);
                // A target style missing from the drawing is imported from the source file named
                // in the mapping before GetAt looks it up by name.
                if (!deviceStyleDictionary.Has(AMEDevObj.TargetStyleName, trans))
                {
                  AMEStyleUtils.ImportStyle(AMEDevObj.TargetStyleSourceFile, AMEDevObj.TargetStyleName, StyleType.AMEDevice);
                }
                Aec.DatabaseServices.Device device = new Aec.DatabaseServices.Device();
                device.StyleId = deviceStyleDictionary.GetAt(AMEDevObj.TargetStyleName);
                device.SetDatabaseDefaults(acDB);
                Autodesk.AutoCAD.Geometry.Scale3d scale = blockReference.ScaleFactors;
                Autodesk.Aec.DatabaseServices.Dictionary dict = new Aec.DatabaseServices.DictionaryElectricalSystemDefinition(acDB);

                // With layer mapping on, the block's layer name is looked up as a layer mapping
                // and its target electrical system is imported if needed. If the layer has no
                // mapping the system stays unset, and errors here are ignored so that the device
                // is still placed.
                if (AMEDevObj.UseLayerForSystemMapping)
                {
                  try
                  {
                    string layername = blockReference.Layer;

                    ReplacementDescriptionObject AMELineObjDevice = collection.FindObjectMapping(layername, ReplacementObjectType.Layer);
                    if (AMELineObjDevice != null)
                    {
                      if (!dict.Has(AMELineObjDevice.TargetStyleName, trans))
                      {
                        AMEStyleUtils.ImportStyle(AMELineObjDevice.TargetStyleSourceFile, AMELineObjDevice.TargetStyleName, StyleType.AMEELSystem);
                      }
                      device.SystemId = dict.GetAt(AMELineObjDevice.TargetStyleName);
                    }
                  }
                  catch (Exception ex)
                  {

                  }
                }
                else
                {
                  // Without layer mapping the device gets the "Standard" electrical system and its
                  // default layer.
                  device.SystemId = dict.GetAt("Standard");
                  device.SetDefaultLayer();
                }
                device.Location = blockReference.Position;

                // Example of the rotation add-on: the add-on is added to the block rotation,
                // whether it is positive or negative; a block rotation of 0.5 rad and an add-on
                // of -0.2 rad give 0.3 rad.
                if (AMEDevObj.AddOnForRotation != 0.0f)
                {
                  double red = blockReference.Rotation;
                  double rad = Mathematics.GeoLib.Angel.DegreeToRad(AMEDevObj.AddOnForRotation);
                  red = red + rad;
                  device.Rotation = red;
                }
                else
                {
                  device.Rotation = blockReference.Rotation;
                }

                // Model space is opened for read for the scan and upgraded only once, when the
                // first device is appended.
                if (!btr.IsWriteEnabled)
                {
                  btr.UpgradeOpen();
                }
                btr.AppendEntity(device);
                trans.AddNewlyCreatedDBObject(device, true);


                // The original block moves to the "Replaced_EL-Symbol" layer; the scale taken
                // before the edits is written back to it.
                blockReference.SetLayerId(apiLayer.getLayer("Replaced_EL-Symbol"), true);
                blockReference.ScaleFactors = scale;

              }
              catch (Exception ex)
              {
                // The block's handle is stored with the entry so the zoom button can find this
                // block later.
                _log.AddLogEntry(String.Format("Replacement failed for BlockRef : {0} ({1})", blockReference.Name, ex.Message), LogManager.LogLevel.ERROR, blockReference.Handle.ToString());
              }
            }
            else
            {
              _log.AddLogEntry(String.Format("No Mapping found for BlockRef : {0}", blockReference.Name), LogManager.LogLevel.ERROR, blockReference.Handle.ToString());
            }
          }
        }
        trans.Commit();
      }
      // The log dialog only appears when at least one block could not be mapped or replaced. The entries are
      // added before the commit, but the dialog is shown after it.
      if (_log.HasLogEntries())
      {
        _log.ShowDialog();
      }
      #endregion
    }
    #endregion
    /// <summary>
    /// Zooms the drawing to the handle selected in the log dialog; any error during the zoom is
    /// ignored and the dialog stays open.
    /// </summary>
    private void ZoomButton_Click(Object sender, EventArgs e)
    {
      try
      {
        if (this._log != null)
        {
          AcdUtility.ZoomTools zoomTools = new AcdUtility.ZoomTools();
          zoomTools.ZoomToHandle(this._log.GetCurrentHandle());
        }
      }
      catch (Exception ex)
      {

      }
    }
  }
}
