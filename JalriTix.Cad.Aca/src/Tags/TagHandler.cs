/*
 * Creates a dot-matrix image and a QR image for a code read from a picked location object, and
 * places both into the current layout. GenerateCodes drives the whole path: GetCodeForActualLayout
 * asks the user to pick inside an external reference and reads the code from a property set on a
 * matching multi-view block. Each image is then written as a PNG next to the drawing file.
 * ExtractPointForCodeAndSetAttrib finds where that image belongs in a title block and writes the
 * code into one of its attributes, and AttachImageToActualLayout inserts the PNG there as a raster
 * image. Each helper opens and ends its own transaction on the active document, so the steps run
 * strictly one after another.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using JalriTix.Cad.Acd.Utilities;
using JalriTix.Cad.Aca.PropertyManager;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using QRCoder;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.Aec.DatabaseServices;

namespace JalriTix.Cad.Aca.Tags
{
    public partial class TagHandler
    {
        /// <summary>
        /// The member names matter: ToString() yields "DOTMATRIX" or "QRCODE", which ends up both
        /// in the image file name and in the xdata match that locates the slot.
        /// </summary>
        public enum CodeType
        {
            DOTMATRIX,
            QRCODE
        }
        /// <summary>
        /// Nothing is created unless a code was found. For each code type the order is fixed: write
        /// the file, find the slot and set the attribute, then attach. The attach step loads the
        /// file written just before it.
        /// </summary>
        public void GenerateCodes()
        {

            Autodesk.AutoCAD.ApplicationServices.Document Adoc = Application.DocumentManager.MdiActiveDocument;
            string code = GetCodeForActualLayout();
            if (!string.IsNullOrEmpty(code))
            {
                // With a drawing "C:\d\plan.dwg" and code "A12", the file is
                // "C:\d\plan.A12.DOTMATRIX.png".
                CreateDotMatrixFileForActualLayout(GetCodeFilename(Adoc.Name, code, CodeType.DOTMATRIX), code);
                Point3d location = ExtractPointForCodeAndSetAttrib(code, CodeType.DOTMATRIX);
                // The 36 by 36 size is used only for drawings whose measurement is not English;
                // see AttachImageToActualLayout.
                AttachImageToActualLayout(GetCodeFilename(Adoc.Name, code, CodeType.DOTMATRIX), 36.0, 36.0, location);

                CreateQRTagFileForActualLayout(GetCodeFilename(Adoc.Name, code, CodeType.QRCODE), code);
                location = ExtractPointForCodeAndSetAttrib(code, CodeType.QRCODE);
                AttachImageToActualLayout(GetCodeFilename(Adoc.Name, code, CodeType.QRCODE), 36.0, 36.0, location);
            }

        }

        /// <summary>
        /// Inserts referenceName as a raster image into the block table record of the current
        /// layout, with its lower-left corner at location. It reuses an image definition already
        /// stored under the same key, or else creates and loads a new one.
        /// </summary>
        private void AttachImageToActualLayout(string referenceName, double widthImage, double heightImage, Point3d location)
        {
            Database database = Application.DocumentManager.MdiActiveDocument.Database;

            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                // The image dictionary key is the file name without extension, for example
                // "plan.A12.QRCODE", so each drawing, code and type combination gets its own key.
                string referenceNameW = Path.GetFileNameWithoutExtension(referenceName);
                string referencePath = referenceName;

                RasterImageDef imageDefinition;
                bool newDef = false;
                ObjectId imageDefId;
                ObjectId dictionaryId = RasterImageDef.GetImageDictionary(database);

                // A drawing that has never held an image has no image dictionary, so one is
                // created on first use.
                if (dictionaryId.IsNull)
                {
                    dictionaryId = RasterImageDef.CreateImageDictionary(database);
                }

                DBDictionary objectDictionary = transaction.GetObject(dictionaryId,OpenMode.ForRead) as DBDictionary;

                // An existing definition is reused as it is, and the file is not loaded again
                // here. Running the command twice for the same code only adds another image that
                // refers to the first definition.
                if (objectDictionary.Contains(referenceNameW))
                {
                    imageDefId = objectDictionary.GetAt(referenceNameW);
                    imageDefinition = transaction.GetObject(imageDefId, OpenMode.ForWrite) as RasterImageDef;
                }
                else
                {
                    RasterImageDef myImageDef = new RasterImageDef();
                    myImageDef.SourceFileName = referencePath;
                    myImageDef.Load();
                    // The dictionary was opened for read, so it has to be upgraded before SetAt
                    // can add the new definition.
                    objectDictionary.UpgradeOpen();
                    imageDefId = objectDictionary.SetAt(referenceNameW, myImageDef);
                    transaction.AddNewlyCreatedDBObject(myImageDef, true);
                    imageDefinition = myImageDef;
                    newDef = true;
                }
                //Layout manager instance for the active document
                LayoutManager lMgr = LayoutManager.Current;

                Layout mLayout = transaction.GetObject(lMgr.GetLayoutId(lMgr.CurrentLayout), OpenMode.ForRead) as Layout;

                    BlockTableRecord currentSpace = transaction.GetObject(mLayout.BlockTableRecordId, OpenMode.ForWrite) as BlockTableRecord;

                    using (RasterImage rasterImage = new RasterImage())
                    {
                        rasterImage.ImageDefId = imageDefId;
                        Autodesk.AutoCAD.Geometry.Vector3d scaleVectorX;
                        Autodesk.AutoCAD.Geometry.Vector3d scaleVectorY;

                        // In English drawings the size comes from the image itself, and widthImage
                        // and heightImage are ignored. Pixel count times millimetres per pixel,
                        // divided by 25.4, gives inches. For example, 740 pixels at 0.1 mm per
                        // pixel gives 74 mm, which is about 2.91 units.
                        if (database.Measurement == MeasurementValue.English)
                        {
                            scaleVectorX = new Autodesk.AutoCAD.Geometry.Vector3d(imageDefinition.ResolutionMMPerPixel.X * rasterImage.ImageWidth / 25.4, 0, 0);
                            scaleVectorY = new Autodesk.AutoCAD.Geometry.Vector3d(0, imageDefinition.ResolutionMMPerPixel.Y * rasterImage.ImageHeight / 25.4, 0);
                        }
                        else
                        {
                            // In other drawings the caller's width and height are taken directly
                            // as drawing units.
                            scaleVectorX = new Autodesk.AutoCAD.Geometry.Vector3d(widthImage, 0, 0);
                            scaleVectorY = new Autodesk.AutoCAD.Geometry.Vector3d(0, heightImage, 0);
                        }

                    Point3d targetInsertPoint = location;
                        // The coordinate system's origin is the insertion point, and its two axis
                        // vectors carry the image's width and height, so this one value sets both
                        // placement and size.
                        var valueTransform = new Autodesk.AutoCAD.Geometry.CoordinateSystem3d(targetInsertPoint, scaleVectorX, scaleVectorY);
                        rasterImage.Orientation = valueTransform;
                        rasterImage.Rotation = 0.0;


                        currentSpace.AppendEntity(rasterImage);
                        transaction.AddNewlyCreatedDBObject(rasterImage, true);

                        // Reactors are enabled before the image is tied to its definition, so the
                        // two objects are linked once the image is in the database.
                        RasterImage.EnableReactors(true);
                        rasterImage.AssociateRasterDef(imageDefinition);

                        if (newDef)
                            imageDefinition.Dispose();
                    }
                transaction.Commit();
            }
        }
        /// <summary>
        /// Returns the point where the image of type ct should go. It also writes code into the
        /// block's "READOUT_FMS_NUMMER" attribute. If no block named "SAVE_ZKOPF" or no matching
        /// point is found, (0,0,0) is returned.
        /// </summary>
        private Point3d ExtractPointForCodeAndSetAttrib(string code, CodeType ct)
        {
            Point3d location = new Point3d(0, 0, 0);
            string blockname = "SAVE_ZKOPF";
            Autodesk.AutoCAD.ApplicationServices.Document Adoc = Application.DocumentManager.MdiActiveDocument;
            Database db = Adoc.Database;
            using (Transaction acadTrans = db.TransactionManager.StartTransaction())
            {
                //Find current viewbock
                LayoutManager lMgr = LayoutManager.Current;
                DBObject obj = acadTrans.GetObject(lMgr.GetLayoutId(lMgr.CurrentLayout), OpenMode.ForRead);
                Layout mLayout = obj as Layout;

                BlockTableRecord currentSpace = acadTrans.GetObject(mLayout.BlockTableRecordId, OpenMode.ForRead) as BlockTableRecord;

                //Find BlockReference corresponing to above BlockName
                foreach (ObjectId oid in currentSpace)
                {
                    BlockReference blockReference = acadTrans.GetObject(oid, OpenMode.ForRead) as BlockReference;
                    if (blockReference != null)
                    {
                        if (blockReference.Name == blockname)
                        {
                            BlockTableRecord btr = acadTrans.GetObject(blockReference.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                            if (btr != null)
                            {
                                foreach (ObjectId baoid in btr)
                                {
                                    DBPoint entAtt = acadTrans.GetObject(baoid, OpenMode.ForRead) as DBPoint;
                                    if (entAtt != null)
                                    {
                                        // A DBPoint inside the block marks a slot; it is picked
                                        // when its TELRATEC xdata holds the enum name, for example
                                        // "QRCODE".
                                        StringCollection values = XDataTools.GetXData("TELRATEC", true, entAtt.Id);
                                        if (values!=null && values.Contains(ct.ToString()))
                                        {
                                            // The point's coordinates inside the block definition
                                            // are added to the reference's insertion point as a
                                            // plain offset. A block at (100,50,0) with a point at
                                            // (10,5,0) gives (110,55,0).
                                            location = blockReference.Position.Add(entAtt.Position.GetAsVector());
                                            break;
                                        }
                                    }
                                }
                            }
                            // The attribute is set on every call, so for one code it is written
                            // once per code type, with the same value both times.
                            foreach (ObjectId arId in blockReference.AttributeCollection)
                            {
                                AttributeReference attRef = acadTrans.GetObject(arId, OpenMode.ForRead) as AttributeReference;
                                if (attRef.Tag == "READOUT_FMS_NUMMER")
                                {
                                    // The attribute was opened for read while searching, so only
                                    // the matching attribute is upgraded to write.
                                    attRef.UpgradeOpen();
                                    attRef.TextString = code;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }

                acadTrans.Commit();
            }
            return location;
        }
        /// <summary>
        /// Prompts for a block reference and returns the code stored on a multi-view block inside
        /// it. An empty string comes back on cancel, a wrong object, a name mismatch, a missing
        /// property set or a null value.
        /// </summary>
        private string GetCodeForActualLayout()
        {
            string code = "";
            Autodesk.AutoCAD.ApplicationServices.Document Adoc = Application.DocumentManager.MdiActiveDocument;
            Database db = Adoc.Database;
            using (Transaction acadTrans = db.TransactionManager.StartTransaction())
            {
                //Find current viewbock
                LayoutManager lMgr = LayoutManager.Current;
                DBObject obj = acadTrans.GetObject(lMgr.GetLayoutId(lMgr.CurrentLayout), OpenMode.ForRead);


                PromptEntityOptions peo = new PromptEntityOptions("Please select the location point");
                Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
                PromptEntityResult per = ed.GetEntity(peo);

                if (per.Status == PromptStatus.OK)
                {
                    BlockReference br = acadTrans.GetObject(per.ObjectId, OpenMode.ForRead) as BlockReference;
                    if (br != null)
                    {
                        var blockRecordId = br.BlockTableRecord;
                        var blockTableRecord = acadTrans.GetObject(blockRecordId, OpenMode.ForRead) as BlockTableRecord;
                        if (blockTableRecord != null)
                        {
                            // Only references to external drawings go further. The nested prompt
                            // reuses the original pick point without asking again, so it returns
                            // the object inside the reference under that point.
                            if (blockTableRecord.IsFromExternalReference)
                            {
                                PromptNestedEntityOptions pneop = new PromptNestedEntityOptions("");
                                pneop.NonInteractivePickPoint = per.PickedPoint;
                                pneop.UseNonInteractivePickPoint = true;

                                PromptNestedEntityResult pner = ed.GetNestedEntity(pneop);

                                if (pner.Status == PromptStatus.OK)
                                {
                                    try
                                    {
                                        ObjectId objId = pner.ObjectId;
                                        DBObject objRef = acadTrans.GetObject(objId, OpenMode.ForRead);

                                        if (objRef is MultiViewBlockReference)
                                        {
                                            // multiviewblockreference
                                            MultiViewBlockReference mvbRef = objRef as MultiViewBlockReference;
                                            MultiViewBlockDefinition mvbDef =acadTrans.GetObject(mvbRef.StyleId, OpenMode.ForRead) as MultiViewBlockDefinition;
                                            if (mvbDef != null)
                                            {
                                                // The style's alternate name must equal the
                                                // "LocationMvBlock" app setting exactly.
                                                if (mvbDef.AlternateName == ACAConfiguration.ConfigMan.GetValueForAppsetting("LocationMvBlock"))
                                                {
                                                    //found MVB with proper name -> extract COde from PSET
                                                    string[] top = ACAConfiguration.ConfigMan.GetValueForAppsetting("LocationBlockPset").Split(':');

                                                    MyPropertyManager myPM = new MyPropertyManager();
                                                    if (myPM.CheckForPsetAtEntity(top[0], mvbRef.Id,false))
                                                    {
                                                        object val = myPM.GetPropertyValue(mvbRef, top[0], top[1]);
                                                        if (val != null)
                                                        {
                                                            code = val.ToString();
                                                        }

                                                    }
                                                }
                                            }

                                        }
                                        else
                                        {
                                            // The code stays empty in this case, so GenerateCodes
                                            // stops after the message.
                                            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(String.Format("Object wasn't a MultiviewBlock! You have selected a {0}" +
                                                "\nAborting command!", objRef.GetType().Name));
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Errors while reading the object or property are shown in
                                        // a dialog and not rethrown, so the method still returns
                                        // whatever code it had.
                                        System.Windows.Forms.MessageBox.Show(ex.Message);
                                    }
                                }
                            }
                        }
                    }
                }

                // The transaction only reads, so it is aborted instead of committed.
                acadTrans.Abort();
            }
            return code;
        }




        /// <summary>
        /// The image file lives beside the drawing as "&lt;drawing
        /// name&gt;.&lt;code&gt;.&lt;type&gt;.png", for example "plan.A12.QRCODE.png".
        /// </summary>
        private string GetCodeFilename(string filename, string code,CodeType ctype)
        {
            return Path.Combine(Path.GetDirectoryName(filename),Path.GetFileNameWithoutExtension(filename) + "." + code+"." + ctype.ToString() +".png"); //get the same named image to the current file
        }
        /// <summary>
        /// Encodes the text from GetQRTagCode as a QR symbol and saves it as a PNG at fileNameCode,
        /// overwriting any file with that name.
        /// </summary>
        private void CreateQRTagFileForActualLayout(string fileNameCode, string code)
        {
            try
            {
                var tagCode = GetQRTagCode(code);
                QRCodeGenerator qrGenerator = new QRCodeGenerator();
                // Error correction level Q lets a QR reader recover roughly a quarter of damaged
                // symbol data.
                QRCodeData qrCodeData = qrGenerator.CreateQrCode(tagCode, QRCodeGenerator.ECCLevel.Q, false, false);
                QRCode qrCode = new QRCode(qrCodeData);
                // Each QR module is drawn as a 20-pixel square, so the bitmap's size depends on
                // how many modules the encoded text needs.
                Bitmap qrCodeImage = qrCode.GetGraphic(20);
                // Any failure is reported and passed on, so no image is attached afterwards.
                qrCodeImage.Save(fileNameCode, System.Drawing.Imaging.ImageFormat.Png);
            }
            catch (Exception ex)
            {
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nCould not write code image: " + ex.Message);
                throw;
            }
        }
        /// <summary>
        /// The QR symbol holds a fixed address prefix with the code appended, not the bare code.
        /// </summary>
        private string GetQRTagCode(string code)
        {
            return "http://campus.example/equipment/" + code;
        }

        /// <summary>
        /// Returns the keys of the layout dictionary except "Model", in dictionary order. The
        /// transaction only reads and is aborted.
        /// </summary>
        private static List<string> GetLayoutNames()
        {
            const string ModelLayoutName = "Model";
            List<string> layoutNames =new List<string>();

            Database database = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction transaction =database.TransactionManager.StartTransaction())
            {
                DBDictionary layoutDictionary = (DBDictionary)transaction.GetObject(database.LayoutDictionaryId,OpenMode.ForRead);
                foreach (DBDictionaryEntry dictionaryEntry in layoutDictionary)
                {
                    if (dictionaryEntry.Key != ModelLayoutName)
                    {
                        layoutNames.Add(dictionaryEntry.Key);
                    }
                }
                transaction.Abort();
            }
            return layoutNames;
        }

    }
}
