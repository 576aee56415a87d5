/*
 * Declares the Doors class, which has no members, fields or behavior.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using JalriTix.Cad.Rme.Utils;

namespace JalriTix.Cad.Rme.AEC {
    public class Doors {
    }
}
