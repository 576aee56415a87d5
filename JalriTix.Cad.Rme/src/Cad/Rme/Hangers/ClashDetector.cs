/*
 * Finds MEP elements that may collide with a given element. Candidates are limited to the active
 * view and exclude the given element. The rest must have bounding boxes that intersect its box in
 * that view, and must be a cable tray, conduit, duct, pipe or fabrication part. The box test
 * compares only axis-aligned boxes, so elements whose boxes overlap without their geometry
 * touching are still returned.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Fabrication;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
namespace JalriTix.Cad.Rme.Hangers
{
    public class ClashDetector
    {
        public Document RevitDoc { get; set; }

        public ClashDetector(Document doc)
        {
            RevitDoc = doc;
        }

        /// <summary>
        /// Returns an empty list when nothing passes. The element's own id is excluded, so it never
        /// reports itself.
        /// </summary>
        public List<Element> DetectClashes(Element el)
        {
            List<Element> intersectingElements = new List<Element>();

            ElementFilter bbFilter = BoundingBoxFilter(el);
            ElementFilter classFilter = ClashingClassesFilter();

            ICollection<ElementId> elementsToExclude = new List<ElementId>(){ el.Id };

            FilteredElementCollector intersectionsCollector = new FilteredElementCollector(RevitDoc, RevitDoc.ActiveView.Id);

            intersectionsCollector.Excluding(elementsToExclude)
                                    .WherePasses(bbFilter)
                                    .WherePasses(classFilter);

            foreach (var item in intersectionsCollector)
            {
                intersectingElements.Add(item);
            }


            return intersectingElements;
        }

        private ElementFilter BoundingBoxFilter(Element el)
        {
            ElementFilter bbFilter;

            // The box is taken as seen in the active view, the same view that scopes the
            // collector.
            BoundingBoxXYZ bb = el.get_BoundingBox(RevitDoc.ActiveView);

            bbFilter = new BoundingBoxIntersectsFilter(new Outline(bb.Min, bb.Max));

            return bbFilter;
        }

        private ElementFilter ClashingClassesFilter()
        {
            ElementFilter classFilter;

            List<ElementFilter> classList = new List<ElementFilter>(6); 

            classList.Add( new ElementClassFilter(typeof(CableTray)) );
            classList.Add( new ElementClassFilter(typeof(Conduit)) );
            classList.Add( new ElementClassFilter(typeof(Duct)) );
            classList.Add( new ElementClassFilter(typeof(Pipe)) );
            classList.Add( new ElementClassFilter(typeof(FabricationPart)) );

            // OR-combines the class filters, so an element passes if it is any one of the listed
            // classes.
            classFilter = new LogicalOrFilter(classList);

            return classFilter;
        }
    }

}
