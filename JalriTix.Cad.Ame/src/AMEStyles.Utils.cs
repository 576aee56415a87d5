/*
 * Copies one named style or definition from another drawing file into the working drawing.
 * ImportStyle opens the file as a side database and picks the dictionary that matches the
 * requested StyleType. It then looks up the name there and clones only that record, using the
 * caller's merge behavior. Errors are written to the command line rather than thrown, and the side
 * database is disposed on every path once it has been created.
 */
using System;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Aec;
using Autodesk.Aec.Arch.DatabaseServices;
using Autodesk.Aec.Building.Elec.DatabaseServices;
using Autodesk.Aec.Building.Hvac.DatabaseServices;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Aec.Geometry;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Aec.ApplicationServices.Utility;
using Autodesk.AutoCAD.GraphicsInterface;
using System.IO;

namespace JalriTix.Cad.Ame
{
    public class AMEStyles
    {
        public enum StyleType
        {
            AMEDevice, //0
            AMEELSystem, //1
            AMEDuctSystem, //2
            AMEPipeSystem, //3
            AMEPanel, //4
            PropertySet, //5   
            ACAWall, //6
            ACADoor, //7
            ACASlab, //8
            ACAWindow, //9
            ACAMvBlock //10
        }

        public static class AMEStyleUtils
        {
            /// <summary>
            /// This is read once, when the class is first initialized, so messages go to the editor
            /// of the document that was active at that moment.
            /// </summary>
            private static Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            public static void ImportStyle(string sPath, string sStyleName, StyleType sType, DictionaryRecordMergeBehavior mergeType)
            {
                Database sourceDb = null;
                try
                {
                    // This is the clone target, so imports land in whichever database is current
                    // when the call is made.
                    Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
                    string sourcePath;

                    // A missing or empty path returns silently, without any message.
                    if (string.IsNullOrEmpty(sPath) || !System.IO.File.Exists(sPath))
                        return;
                    sourcePath = sPath;

                    // Create a Database object based on a file
                    sourceDb = new Database(false, true);
                    // The database is created empty and without a document, then filled from the
                    // file while other processes may still read it.
                    sourceDb.ReadDwgFile(sourcePath, System.IO.FileShare.Read, true, "");

                    // Dictionary to work with
                    Dictionary curDic = null;

                    // Collection to clone
                    ObjectIdCollection ids = new ObjectIdCollection();

                    // Get the desired dictionary for the style type
                    switch (sType)
                    {
                        // Each case binds a dictionary wrapper to sourceDb, so the lookup below
                        // searches the source drawing, not the working one.
                        case StyleType.PropertySet:
                            curDic = new DictionaryPropertySetDefinitions(sourceDb);
                            break;
                       
                        case StyleType.ACAWall:
                            curDic = new DictionaryWallStyle(sourceDb);
                            break;
                        case StyleType.ACADoor:
                            curDic = new DictionaryDoorStyle(sourceDb);
                            break;
                        case StyleType.ACASlab:
                            curDic = new DictionarySlabStyle(sourceDb);
                            break;
                        case StyleType.ACAWindow:
                            curDic = new DictionaryWindowStyle(sourceDb);
                            break;
                        case StyleType.ACAMvBlock:
                            curDic = new DictionaryMultiViewBlockDefinition(sourceDb);
                            break;

                        case StyleType.AMEDevice:
                            curDic = new DictionaryDeviceStyle(sourceDb);
                            break;
                        case StyleType.AMEDuctSystem:
                            curDic = new DictionaryDuctSystemDefinition(sourceDb);
                            break;
                        case StyleType.AMEELSystem:
                            curDic = new DictionaryElectricalSystemDefinition(sourceDb);
                            break;                 
                        case StyleType.AMEPanel:
                            curDic = new DictionaryPanelStyle(sourceDb);
                            break;
                    }

                    // Check to see if the style type had a valid dictionary object
                    if (curDic == null)
                    {
                        // A style type with no matching case leaves curDic null, so nothing is
                        // looked up or cloned.
                        return;
                    }

                    // Failures from the name lookup or the clone are reported here instead of
                    // reaching the outer handler.
                    try
                    {
                        // Add the desired spec to the ID collection                    
                        ids.Add(curDic.GetAt(sStyleName));

                        // The caller's merge behavior governs how a same-named record already in
                        // the working drawing is treated.
                        CloningHelper curClone = new CloningHelper();

                        //  Set the Merge behavior
                        curClone.MergeType = mergeType;

                        // Perform the Clone
                        curClone.Clone(sourceDb, db, ids, curDic.RecordType, true);
                    }
                    catch (System.Exception ex1)
                    {
                        ed.WriteMessage(ex1.Message);                       
                    }
                }
                catch (System.Exception ex)
                {
                    ed.WriteMessage(ex.Message);
                }
                finally
                {
                    // Disposing the side database releases the file opened by ReadDwgFile, and
                    // this also runs after the early returns.
                    if (sourceDb != null)
                        sourceDb.Dispose();
                }
            }
        }
    }
}
