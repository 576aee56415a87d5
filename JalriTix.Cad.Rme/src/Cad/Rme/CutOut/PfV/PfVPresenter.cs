/*
 * Copies a PfV's sizes onto an architect's cutout family placed in a picked wall or slab.
 * ConnectView must be called first, because CreateAECCutout asks the view to confirm a text
 * summary of the PfV before placing anything. The PfV may lie in a linked model. Its Width,
 * Height, Depth and Diameter values, read as doubles, choose the family type and are written onto
 * the new cutout in one transaction.
 */
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Belmevex.Tracker;
using Serilog.Events;

namespace JalriTix.Cad.Rme.CutOut.PfV
{
    /// <summary>
    /// Places the architect's cutout family in a wall or slab for a PfV of the (linked) MEP model, after the view
    /// has shown the PfV's data.
    /// </summary>
    public class PfVPresenter
    {
        private global::Cad.CutOut.PfV.IPfVView view;

        public void ConnectView(global::Cad.CutOut.PfV.IPfVView view)
        {
            this.view = view;
        }

        public void CreateAECCutout(ExternalCommandData commandData, ILogManager log)
        {
            CreateAECCutout(commandData.Application.ActiveUIDocument, log);
        }

        /// <summary>
        /// Picks the PfV (in the document or a link) and the wall or slab it is cut into; returns the cutout, null
        /// when the view declines or the family type is not set.
        /// </summary>
        public FamilyInstance CreateAECCutout(UIDocument uidoc, ILogManager log)
        {
            GlobalSettingsPfV settings = GlobalSettingsPfV.Instance;
            Document doc = uidoc.Document;
            Reference pfvRef = uidoc.Selection.PickObject(ObjectType.Element, "Select PfV");
            Element pfv = doc.GetElement(pfvRef);
            // When the pick lands on a link instance, the element is looked up in that link's
            // document by the reference's LinkedElementId.
            if (pfv is RevitLinkInstance link)
            {
                pfv = link.GetLinkDocument().GetElement(pfvRef.LinkedElementId);
            }
            // No selection filter is used, so any element can be given as the host.
            Element host = doc.GetElement(uidoc.Selection.PickObject(ObjectType.Element, "Select wall or slab"));

            double width = Value(pfv, settings.PfVWidth), height = Value(pfv, settings.PfVHeight);
            double depth = Value(pfv, settings.PfVDepth), diameter = Value(pfv, settings.PfVDiameter);
            // Taken as is, with no link transform applied.
            XYZ point = (pfv.Location as LocationPoint).Point;
            // The invariant culture keeps the decimal point fixed; lengths show in internal units
            // with up to three decimals, e.g. a width of 0.5 shows as 0.5.
            string data = string.Format(CultureInfo.InvariantCulture, "PfV {0}\nWidth: {1:0.###}\nHeight: {2:0.###}\nDepth: {3:0.###}\nDiameter: {4:0.###}\nPoint: {5:0.###}, {6:0.###}, {7:0.###}",
                pfv.Id.IntegerValue, width, height, depth, diameter, point.X, point.Y, point.Z);
            if (!view.ConfirmCutout(data))
            {
                return null;
            }

            // A positive diameter selects the circular type; a PfV without a numeric Diameter
            // reads as 0 and gets the rectangular type.
            int typeId = diameter > 0 ? settings.ArchitectCutoutCircularFamilyTypeId : settings.ArchitectCutoutRectangularFamilyTypeId;
            FamilySymbol symbol = doc.GetElement(new ElementId(typeId)) as FamilySymbol;
            if (symbol == null)
            {
                log.Log($"Architect cutout family type {typeId} not found: set it in the PfV settings.", LogEventLevel.Error);
                return null;
            }
            FamilyInstance cutout;
            using (Transaction t = new Transaction(doc, "Architect cutout"))
            {
                t.Start();
                if (!symbol.IsActive)
                {
                    symbol.Activate();
                }
                cutout = doc.Create.NewFamilyInstance(point, symbol, host, StructuralType.NonStructural);
                // All four values are written whatever the type, so a rectangular cutout with a
                // diameter parameter gets 0 there.
                foreach (var p in new[] { (settings.PfVWidth, width), (settings.PfVHeight, height), (settings.PfVDepth, depth), (settings.PfVDiameter, diameter) })
                {
                    Parameter para = string.IsNullOrEmpty(p.Item1) ? null : cutout.LookupParameter(p.Item1);
                    if (para != null && !para.IsReadOnly)
                    {
                        para.Set(p.Item2);
                    }
                }
                t.Commit();
            }
            log.Log($"Architect cutout {cutout.Id.IntegerValue} placed for PfV {pfv.Id.IntegerValue}.", LogEventLevel.Information);
            return cutout;
        }

        private static double Value(Element element, string name)
        {
            Parameter para = string.IsNullOrEmpty(name) ? null : element.LookupParameter(name);
            // A missing, unnamed or non-double parameter reads as 0.
            return para != null && para.StorageType == StorageType.Double ? para.AsDouble() : 0;
        }
    }
}
