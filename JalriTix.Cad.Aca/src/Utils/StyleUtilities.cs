/*
 * Declares two enums: the kinds of style handled, property set or multi-view block definition, and
 * where a point lies relative to a curve, or that the curve is open.
 */
using Autodesk.Aec.ApplicationServices;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.Aec.PropertyData;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;

using AeApp = Autodesk.Aec.ApplicationServices;
using AeAPdd = Autodesk.Aec.PropertyData.DatabaseServices;
using AcApp = Autodesk.AutoCAD.ApplicationServices;
using ADBS = Autodesk.AutoCAD.DatabaseServices;

namespace JalriTix.Cad.Aca.Utils
{
    public enum StyleType { PropertySet, MVBlockDef };
    public enum PointResult { PointOnCurve, PointInsideCurve, PointOutsideCurve, CurveNotClosed };
}
