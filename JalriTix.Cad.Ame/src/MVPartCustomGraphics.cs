/*
 * Lets the user select multi-view parts and flags the graphics of each one as modified. The
 * constructor creates the Selection helper. EnableGraphicsForMvPart first fills it through
 * SelectMembers, then handles each collected id in its own transaction.
 */
using System;




using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.AutoCAD.ApplicationServices.Core;

using Autodesk.AutoCAD.EditorInput;



using Autodesk.Aec.Building.DatabaseServices;


using Autodesk.Aec.Building.ApplicationServices;



using JalriTix.Cad.Acd.Utilities;



namespace JalriTix.Cad.Ame

{
    public class MVPartCustomGraphics

    {

        private Selection m_selAcad;



        public MVPartCustomGraphics()

        {

            m_selAcad = new Selection();

        }



        public void EnableGraphicsForMvPart()

        {

            SelectMembers();

            foreach (ObjectId idMem in m_selAcad.ObjectIDs)

            {

                this.EnableCustomGraphicsForMVPart(idMem);

            }

        }



        private void EnableCustomGraphicsForMVPart(ObjectId id)

        {

            using (Transaction myT = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())

            {

                try

                {

                    DBObject obj = myT.GetObject(id, OpenMode.ForRead);

                    
                    // The exact type test skips derived classes; such objects are still committed
                    // unchanged. Any exception is swallowed, so one failing id does not stop the
                    // loop.
                    if (obj.GetType() == typeof(MultiViewPart))

                    {



                    MultiViewPart multiViewPart = (MultiViewPart)obj;

                    multiViewPart.UpgradeOpen();



                    ObjectId idstdMVStyle = multiViewPart.StyleId;

                    MultiViewPartStyle mvparts = (MultiViewPartStyle)myT.GetObject(idstdMVStyle, OpenMode.ForRead);



                    // Requires the object to be open for write, which UpgradeOpen provides.
                    multiViewPart.RecordGraphicsModified(true);



                    }



                    myT.Commit();

                }

                catch (Exception)
                {
                }



            }

        } // end of method



        private void SelectMembers()

        {

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            // Each call adds the class filter again before collecting. A false result only writes
            // a message.
            m_selAcad.AllowedClasses.Add(typeof(MultiViewPart), null);



            if (!m_selAcad.CollectObjectIDs(false))

            {

                ed.WriteMessage("No objects selected");

            }

        }

    }

}
