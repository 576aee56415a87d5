/*
 * Creates a section view that frames a dummy box along its location line and names the view after
 * the given assembly. The view box's local X runs along the line and local Y is world up. Local Z,
 * the cross product of X and Y, is the viewing direction, and the origin sits at the line's
 * midpoint. The view is created, scaled and styled in one transaction, then the same transaction
 * object is started again to set the crop region offset.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using JalriTix.Cad.Rme.AEC;
using JalriTix.Localizator;
using System;
using System.Linq;
using View = Autodesk.Revit.DB.View;

namespace JalriTix.Cad.Rme.Hangers
{
    public class SectionHandler
    {
        public ViewSection CreateSectionView(Document doc, UIDocument docui, Element element, AssemblyInstance assemblyInstance)

        {
            // fetch the location line of the element
            Line axis = new MepTools(null).GetDummyBoxLocationLine(element, doc);

            // fetch section type
            ViewFamilyType viewType = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType))
                .Cast<ViewFamilyType>().FirstOrDefault(x => ViewFamily.Section == x.ViewFamily);

            // vector difference for the new line formed by the bounding box
            XYZ startPT = axis.GetEndPoint(0);
            XYZ vecV = axis.GetEndPoint(1) - startPT;

            // bounding box values
            BoundingBoxXYZ bb = element.get_BoundingBox(null);
            // maxZ holds the box's lowest Z and minZ its highest; both are taken relative to the
            // midpoint height below.
            double maxZ = bb.Min.Z;
            double minZ = bb.Max.Z;
            double length = vecV.GetLength();
            double tol = 0.1 * length;

            // With a line length of 10, tol is 1, so the box spans -7.5 to 7.5 along the line,
            // reaches 1 beyond the element's Z range and covers depth -0.5 to 0.
            XYZ min = new XYZ(-length * 0.75, maxZ - (startPT.Z + 0.5 * vecV.Z) - tol, -tol * 0.5);
            XYZ max = new XYZ(length * 0.75, minZ - (startPT.Z + 0.5 * vecV.Z) + tol, 0);

            // section transformation
            XYZ center = startPT + 0.5 * vecV;
            XYZ newX = vecV.Normalize();
            XYZ newY = XYZ.BasisZ;
            XYZ newZ = newX.CrossProduct(newY);

            Transform t = Transform.Identity;
            t.Origin = center;
            t.BasisX = newX;
            t.BasisY = newY;
            t.BasisZ = newZ;

            BoundingBoxXYZ viewBox = new BoundingBoxXYZ();
            viewBox.Transform = t;
            viewBox.Min = min;
            viewBox.Max = max;

            ViewSection vs;
            using (Transaction t1 = new Transaction(doc))
            {
                t1.Start("Create Section View");

                vs = ViewSection.CreateSection(doc, viewType.Id, viewBox);
                vs.Name = assemblyInstance.Name;

                // set scale and visual style
                vs.Scale = 20;
                vs.DisplayStyle = DisplayStyle.Wireframe;

                t1.Commit();

                if (t1.GetStatus() == TransactionStatus.Committed)
                {
                    t1.Start();
                    vs.get_Parameter(BuiltInParameter.VIEWER__CROP_REGION_OFFSET).SetValueString("200");
                    t1.Commit();
                }
            }

            return vs;
        }
    }
}
