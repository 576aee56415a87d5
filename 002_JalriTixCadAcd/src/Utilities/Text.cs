using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace JalriTix.Cad.Acd.Utilities
{
    /// <summary>
    /// Empty placeholder type with only a default constructor.
    /// </summary>
    public class Text
    {
        public Text() { }
    }
}
