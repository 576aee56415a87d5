using System;




using Autodesk.AutoCAD.ApplicationServices.Core;

using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.AutoCAD.Geometry;

using DB = Autodesk.AutoCAD.DatabaseServices;

using AEC = Autodesk.Aec.Building.DatabaseServices;



namespace JalriTix.Cad.Ame

{
    public static class Tools

    {



        /// <summary>
        /// Fills height, width and shape from the connection's profile definition; returns false
        /// and leaves them unchanged when there is no profile.
        /// </summary>
        public static bool getDimOfConComMem(AEC.ConnectionComponentMember connection, ref Double height,

       ref Double width, ref AEC.BuiltInShape shape)

        {

           

            TransactionManager transMgr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager;



        using (Transaction myT = transMgr.StartTransaction())

            {



                if (connection.ProfileId.IsNull == true)

                    return false;



                // Pick up the profile definition of this connection

                AEC.ProfileDefinition pd = (AEC.ProfileDefinition)transMgr.GetObject(connection.ProfileId, OpenMode.ForRead, false);



                // Get the dimensions of the connection object

                if (pd != null)

                {

                    shape = pd.ProfileShape;

                    // The value is converted directly, so the result does not depend on the
                    // current culture's separator.
                    height = Convert.ToDouble(pd.NominalHeight);     // to double

                    width = Convert.ToDouble(pd.NominalWidth);

                }

                else

                {

                    return false;

                }

                // The early returns inside the using skip this commit; the transaction is then
                // disposed, which aborts it.
                myT.Commit();      

            }



        return true;

        }

    }

}
