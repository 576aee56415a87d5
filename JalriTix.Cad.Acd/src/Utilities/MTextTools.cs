using System;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace JalriTix.Cad.Acd.Utilities
{
    /// <summary>
    /// Strips formatting from multiline text through the built-in text editor API.
    /// </summary>
    public class MTextTools
    {
        /// <summary>
        /// this will strip of all formatting of a mtext
        /// based on http://adndevblog.typepad.com/autocad/2013/02/strip-mtext-formatting.html
        /// since it is not possible to have a foreach statement over a textstring within a mtext 
        /// you have to select all text by the user and than run the already preconfigured text editor of autodesk for the mtexts
        /// </summary>
        /// <param name="myText"></param>
        public void StripMTextFormatting(MText myText)
        {
            var doc = AcadApp.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            var acDocEd = doc.Editor;

            var peOpts = new PromptEntityOptions("\nSelect MText to strip of formatting: ");
            peOpts.SetRejectMessage("\nObject must be MText.");
            peOpts.AddAllowedClass(typeof(MText), false);

            PromptEntityResult Result = null;
            // With no MText passed in, the user picks one; a passed object is used as is.
            if (myText == null)
            { 
                Result = acDocEd.GetEntity(peOpts);
                if (Result.Status != PromptStatus.OK)
                    return;
            }


            var acTrans = doc.TransactionManager.StartTransaction();
            try
            {
                using (acTrans)
                {
                    MText mtext = null;
                    if (myText == null)
                    {
                        mtext = acTrans.GetObject(Result.ObjectId, OpenMode.ForWrite) as MText;
                    }   
                    else
                    {
                        mtext = myText;
                    }
                    if (mtext == null)
                        return;

                    // CreateTextEditor returns null when no editor can be created for this MText;
                    // nothing is changed then.
                    var textEd = TextEditor.CreateTextEditor(mtext);
                    if (textEd == null)
                        return;
                    textEd.SelectAll();
                    textEd.Selection.RemoveAllFormatting();
                    // ExitOK writes the stripped contents back into the MText; Commit then saves
                    // it.
                    textEd.Close(TextEditor.ExitStatus.ExitOK);
                    acTrans.Commit();

                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
    }
}
