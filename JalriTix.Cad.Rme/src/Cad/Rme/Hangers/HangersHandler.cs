/*
 * Places hangers, and where needed a profile bar, under MEP elements that cross user-selected
 * dummy boxes, then groups what it placed into one assembly per box. SelectDummyBoxes must run
 * first, since StartPlacements loops over the list it fills and does nothing while that list is
 * empty. For each box, ClashDetector finds the crossing elements. One crossing gets a single
 * hanger with the fixed height value "1". Two or more get a profile bar at the box origin, and the
 * hangers take their height from that bar. The ids of all placed instances go to AssemblyHandler
 * together with the box.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JalriTix.Cad.Rme.AEC;
using JalriTix.Cad.Rme.MEP.Vob.Prefabrication;
using JalriTix.Cad.Rme.Params;
using JalriTix.Cad.Rme.Utils;
using JalriTix.Localizator;
using g3;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalriTix.Cad.Rme.Hangers
{
    public class HangersHandler
    {
        public Document RevitDocument { get; set; }
        public UIDocument RevitUIDocument { get; set; }
        public ClashDetector ClashDetector { get; set; }
        public List<Element> SelectedDummyBoxes { get; set; }

        private const string _dummyBoxLengthParameter = "ALG_DIM_Länge";
        /// <summary>
        /// mepTools only serves the pipe, fabrication part and duct checks that decide which
        /// clashing elements receive a hanger.
        /// </summary>
        private MepTools mepTools = new MepTools(null);

        public HangersHandler(UIDocument uiDoc)
        {
            RevitUIDocument = uiDoc;
            RevitDocument = uiDoc.Document;
            ClashDetector = new ClashDetector(uiDoc.Document);
            SelectedDummyBoxes = new List<Element>();
        }

        public void StartPlacements()
        {
            foreach (var sel in SelectedDummyBoxes)
            {
                // collect all placed elements, to generate assembly on them later
                List<ElementId> placedElements = new List<ElementId>();

                // collect clash elements
                List<Element> clashElements = ClashDetector.DetectClashes(sel);
                // A box with no crossing elements gets no placement and no assembly.
                if (clashElements.Count <= 0)
                {
                    continue;
                }

                Intersection intersection = new Intersection();

                // dummy box location and length
                XYZ origin = intersection.MEPTools.GetElementOrigin(sel);
                // The length stays display text; ProfileBarPlacement parses it later to pick a bar
                // length.
                string length = GetDummyBoxLength(sel);
                Vector3d xVec = intersection.MEPTools.GetElementXVector(sel);
                Vector3d flipVec = intersection.MEPTools.SignConversion(xVec);

                // Place single hanger below all intersected elements
                if (clashElements.Count == 1)
                {
                    var singularHanger = new HangerPlacement(RevitDocument, "1");
                    // Hangers are positioned against the upper corner of the box's bounding box in
                    // the active view.
                    BoundingBoxXYZ boundingBoxXYZ = sel.get_BoundingBox(RevitDocument.ActiveView);
                    foreach (var clashingElement in clashElements)
                    {
                        // Only pipes, fabrication parts and ducts get hangers, but every clashing
                        // element counts toward choosing the single or the multiple branch.
                        if (mepTools.IsPipe(clashingElement) || mepTools.IsFabricationPart(clashingElement) || mepTools.IsDuct(clashingElement))
                        {
                            var instance = singularHanger.PlaceHangerOnElement(clashingElement, sel, boundingBoxXYZ.Max, HangerPlacementType.Singular);
                            if (instance != null)
                                placedElements.Add(instance.Id);
                        }

                    }
                }
                else
                {
                    // Place the profile bar
                    ProfileBarPlacement profileBar = new ProfileBarPlacement(RevitDocument, length);
                    FamilyInstance profileBarInstance = profileBar.PlaceProfileBar(origin, flipVec);
                    if (profileBarInstance != null)
                        placedElements.Add(profileBarInstance.Id);

                    // Place the hanger(s) relatively to the profile bar and leverage the profile bar height computation
                    HangerPlacement multipleHanger = new HangerPlacement(RevitDocument, profileBar.ProfileBarHeight);
                    BoundingBoxXYZ box = sel.get_BoundingBox(RevitDocument.ActiveView);
                    foreach (var clashedElement in clashElements)
                    {
                        if (mepTools.IsPipe(clashedElement) || mepTools.IsFabricationPart(clashedElement) || mepTools.IsDuct(clashedElement))
                        {
                            var placedHanger = multipleHanger.PlaceHangerOnElement(clashedElement, sel, box.Max, HangerPlacementType.Multiple);
                            if (placedHanger != null)
                                placedElements.Add(placedHanger.Id);
                        }

                    }
                }

                // Create assembly with all placed elements
                AssemblyHandler handler = new AssemblyHandler(RevitDocument, RevitUIDocument);
                // placedElements can be empty here when every placement returned null.
                handler.CreateAssembly(placedElements, sel);
            }
        }

        public bool SelectDummyBoxes()
        {
            // Instruction prompt task dialog
            TaskDialog mainDialog = new TaskDialog("Dummy Box Selection");
            mainDialog.MainContent = "Please select one or multiple generic dummy box/-es.";
            mainDialog.CommonButtons = TaskDialogCommonButtons.Ok;
            TaskDialogResult result = mainDialog.Show();
            // If the dialog is not confirmed with Ok, the earlier SelectedDummyBoxes list is kept
            // and decides the result.
            if (result == TaskDialogResult.Ok)
            {
                SelectedDummyBoxes =
                    RevitDocument.ConvertReferencesToElements(
                        PrefabricationHandler.GetSelectedGenericDummyBox(RevitUIDocument));
            }

            return SelectedDummyBoxes.Count() > 0;
        }

        /// <summary>
        /// Returns the formatted text of the first parameter with the length name, or null when
        /// there is none; AsValueString gives project-formatted text, not a raw number.
        /// </summary>
        private string GetDummyBoxLength(Element el)
        {
            IList<Parameter> parameters = el.GetParameters(_dummyBoxLengthParameter);
            if (parameters == null)
            {
                return null;
            }

            Parameter param = parameters.FirstOrDefault();
            return param?.AsValueString();
        }
    }
}
