/*
 * Declares a public class with no members, state or behavior.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;

using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.AutoCAD.Geometry;

using Autodesk.AutoCAD.Runtime;

using Autodesk.Aec.Building.DatabaseServices;

using Autodesk.Aec.Building.ApplicationServices;

using Autodesk.AutoCAD.GraphicsInterface;

using System.Windows.Forms;



using DM = Autodesk.AutoCAD.DatabaseServices;



namespace JalriTix.Cad.Ame

{
    public class MEPTooltips

    {



    }

}
