/*
 * Removes the extended entity data (XData) of one application, whose name the user enters, from
 * every block table record of the active drawing and from every entity inside those records; in
 * list mode it records the name instead of removing anything. CleanEEDs prompts for the name and
 * walks the block table, and ClearBTREEDsForApp handles each record's entities through
 * ClearEntityEEDsForApp before the record itself. The shared flag _bInEEDlistMode decides between
 * deleting the data and adding the name to _myEEDArray. ListEEDs sets that flag and then reuses
 * the same walk.
 */
using System;
using System.Collections;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace JalriTix.Cad.Ame.ContentEditor
{
  public class AMEGeneral
  {
		#region Declare Variables

    /// <summary>
    /// Nothing in this class sets it back to false, so once ListEEDs has run, this instance only
    /// collects names and deletes nothing.
    /// </summary>
    private bool _bInEEDlistMode = false;
    /// <summary>
    /// Holds each application name found in list mode; the Contains checks keep it free of
    /// duplicates.
    /// </summary>
    private ArrayList _myEEDArray;
		
    #endregion

    #region Constructors

    public AMEGeneral()
    {
      _myEEDArray = new ArrayList();
    }
    #endregion
    
    #region Internal Methods

    public void ListRegApps()
    {
      Document acDoc = Application.DocumentManager.MdiActiveDocument;
      Database acCurDb = Application.DocumentManager.MdiActiveDocument.Database;

      // Start a transaction
      using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
      {
        // The transaction is never committed, so disposing it at the end of the using block leaves
        // the database unchanged.
        try
        {
          // Open the RegAppTable table for read
          foreach (ObjectId myBlkRecId in (RegAppTable)acTrans.GetObject(acCurDb.RegAppTableId, OpenMode.ForRead))
          {
            RegAppTableRecord acAppRecord = (RegAppTableRecord)acTrans.GetObject(myBlkRecId, OpenMode.ForWrite);
          }
        }
        catch (System.Exception ex)
        {
          Console.WriteLine(ex.ToString());
        }
      }
    }
		
    public void CleanEEDs()
    {
      Document acDoc = Application.DocumentManager.MdiActiveDocument;
      Database acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
      Editor ED = acDoc.Editor;

      PromptStringOptions opt = new PromptStringOptions("Appname for EEDs");
      PromptResult res = ED.GetString(opt);
      string appName = null;

      // Any status other than OK, such as the user pressing Escape, ends the command before a
      // transaction is started.
      if (res.Status == PromptStatus.OK)
      {
        appName = res.StringResult;

        // Start a transaction
        using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
        {
          try
          {
            // Open the Block table for read
            foreach (ObjectId myBlkRecId in (BlockTable)acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead))
            {
              // The block table holds model space, paper space and block definitions, so entities
              // nested in blocks are reached through their definitions rather than through their
              // references.
              ClearBTREEDsForApp(acTrans, myBlkRecId, appName);
            }
          }
          catch (System.Exception ex)
          {
            Console.WriteLine(ex.ToString());
          }
          // Commit runs after the catch, so deletions made before an exception are still saved.
          acTrans.Commit();
        }
      }
    }

    private void ClearBTREEDsForApp(Transaction myT, ObjectId objID, string sAppname)
    {
      try
      {
        BlockTableRecord myBtr = (BlockTableRecord)myT.GetObject(objID, OpenMode.ForRead);

        foreach (ObjectId entID in myBtr)
        {
          // An exception thrown here, for example by GetObject, is caught by the outer catch
          // below. It skips the remaining entities of this record and the record's own XData.
          ClearEntityEEDsForApp(myT, entID, sAppname);
        }

        // The record was opened for read and is upgraded to write only when it carries XData for
        // the application.
        if (myBtr.GetXDataForApplication(sAppname) != null)
        {
          try
          {

            if (_bInEEDlistMode == false)
            {
              myBtr.UpgradeOpen();
              ResultBuffer rb = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, sAppname));
              // Assigning a buffer that holds only the application name removes that application's
              // XData and leaves other applications' data in place.
              myBtr.XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, sAppname));
              Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(string.Format("EED for {0} deleted!\n", sAppname));
            }
            else
            {
              // In list mode the object is not modified; only the name is recorded, once.
              if (!_myEEDArray.Contains(sAppname))
              {
                _myEEDArray.Add(sAppname);
              }
            }
          }
          catch (System.Exception)
          {
          }
        }
      }
      catch (System.Exception)
      {
      }
    }

    private void ClearEntityEEDsForApp(Transaction myT, ObjectId objID, string sAppname)
    {
      // Opened for read first, so objects without this application's XData are never upgraded to
      // write.
      DBObject myEntity = myT.GetObject(objID, OpenMode.ForRead);

      if (myEntity.GetXDataForApplication(sAppname) != null)
      {
        try
        {
          if (_bInEEDlistMode == false)
          {
            myEntity.UpgradeOpen();
            ResultBuffer rb = new ResultBuffer();
            myEntity.XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, sAppname));
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(string.Format("EED for {0} deleted!\n", sAppname));
          }
          else
          {
            if (!_myEEDArray.Contains(sAppname))
            {
              _myEEDArray.Add(sAppname);
            }
          }
        }
        catch (System.Exception)
        {
        }
      }
    }
		
    public void ListEEDs()
    {
      // CleanEEDs still prompts for an application name, so each call adds at most that one name
      // to the list.
      _bInEEDlistMode = true;
      CleanEEDs();
      PrintEEDs();
    }

    internal void PrintEEDs()
    {
      // ArrayList.Sort uses the default comparer, which orders the collected names by
      // culture-sensitive string comparison.
      _myEEDArray.Sort();
      foreach (string s in _myEEDArray)
      {
      }
    }
		#endregion
  }
}
