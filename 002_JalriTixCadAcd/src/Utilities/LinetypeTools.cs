using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;

namespace JalriTix.Cad.Acd.Utilities
{
    /// <summary>
    /// Linetype utilities; this class has no members.
    /// </summary>
    public class Linetypetools
    {
    }
}
