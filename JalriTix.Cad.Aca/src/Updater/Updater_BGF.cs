/*
 * Writes a summed area into the description of a space the user picks. UpdateBGFSpace asks for one
 * space. When one of its classifications has a name containing "Geschossumgrenzung", it calls
 * CollectSpaceArea, which prompts for a second selection of spaces and adds up their areas. The
 * sum is turned into text with a point as decimal separator and stored as the picked space's
 * description inside the outer transaction.
 */
using Autodesk.Aec.Arch.DatabaseServices;
using Autodesk.Aec.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using JalriTix.Cad.Acd.Utilities;
using System;
using System.Linq;
using Selection = JalriTix.Cad.Acd.Utilities.Selection;

namespace JalriTix.Cad.Aca.Updater
{
    public class Updater_BGF
	{
        public static void UpdateBGFSpace()
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

            PromptEntityOptions peo =
                    new PromptEntityOptions("\nBitte wählen Sie den BGF Raum aus");
            // Created only so its runtime type can be passed as the allowed class; with exact
            // matching on, subclasses of Space are rejected.
            Space space = new Space();
            peo.SetRejectMessage("\nSie haben keinen Raum gewählt!");
            peo.AddAllowedClass(space.GetType(), true);
            PromptEntityResult per = ed.GetEntity(peo);

            if (per.Status == PromptStatus.OK)
            {

                using (Transaction tr
                    = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    try
                    {
                        Space gewaehlterBereich =
                            (Space)tr.GetObject(per.ObjectId, OpenMode.ForRead);

                        // Each classification whose name contains the text triggers a full
                        // recomputation. A space with two such classifications is therefore
                        // prompted for twice and keeps the last result.
                        foreach (ObjectId idClassification in gewaehlterBereich.Classifications)
                        {
                            var klass = (Classification)tr.GetObject(idClassification, OpenMode.ForRead);
                            if (klass.Name.Contains("Geschossumgrenzung"))
                            {
                                gewaehlterBereich.UpgradeOpen();
                                string bgf = CollectSpaceArea(gewaehlterBereich.Id).ToString();
                                // The default double text uses the current culture's decimal
                                // separator; replacing ',' with '.' turns e.g. "123,45" into
                                // "123.45".
                                gewaehlterBereich.Description = bgf.Replace(',', '.');
                            }

                        }
                        tr.Commit();
                    }
                    catch (Exception ex)
                    {
                        // On any exception the error text goes to the console and the transaction
                        // is aborted, so the description stays unchanged.
                        Console.WriteLine(ex.ToString());
                        tr.Abort();

                    }
                }
            }
        }
        /// <summary>
        /// The user's selection may include the picked space itself, which is skipped by id. Every
        /// other selected space adds its Area unless any of its classifications contains
        /// "Konstruktiver Raum". For example, the picked space plus A with area 20 and no
        /// classification, and B with area 15 carrying that classification, gives 20.
        /// </summary>
        private static double CollectSpaceArea(ObjectId idBGF)
        {
            double result = 0.0;
            Autodesk.AutoCAD.DatabaseServices.TransactionManager tm
                = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager;

            const string msg1 = "\nWählen Sie die Räume aus, die von der Geschossfläche abgezogen werden sollen.";
            const string msg2 =
              "\nWählen Sie die Räume aus, die aus dem Auswahlsatz entfernt werden sollen.";

            Selection selSpace = new Selection();

            selSpace.AllowedClasses.Add(typeof(Space),null);
            selSpace.AddMessage = msg1;
            selSpace.RemoveMessage = msg2;
            selSpace.CollectObjectIDs(false);
            using (Transaction trans = tm.StartTransaction())
            {
                try
                {
                    foreach (ObjectId id in selSpace.ObjectIDs)
                    {
                        if (id != idBGF)
                        {
                            bool constructionSpace = true;
                            // A failure reading one space is ignored, so that space adds nothing
                            // to the sum.
                            try
                            {
                                var s = (Space)trans.GetObject(id, OpenMode.ForRead);
                                foreach (ObjectId idClassification in s.Classifications)
                                {
                                    var klass = (Classification)trans.GetObject(idClassification, OpenMode.ForRead);
                                    if (klass.Name.Contains("Konstruktiver Raum"))
                                    {
                                        constructionSpace = false;
                                        break;
                                    }
                                    else
                                    {
                                        constructionSpace = true;
                                    }
                                }

                                if (constructionSpace)
                                {
                                    result = result + s.Area;
                                }
                            }                            
                            catch (Exception)
                            {
                                                                
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    
                }

                // Nothing was modified, so the transaction is aborted rather than committed.
                trans.Abort();
            }
            return result;
        }
    }
}
