/*
 * Turns a set of elements into a Revit assembly and builds its documentation. The assembly is
 * created in one transaction, and SectionHandler then makes a section view. If the assembly allows
 * views, a sheet and a parts-list schedule are created, and both views are placed on the sheet.
 * One Transaction object is reused, and each later step starts it again only when the previous
 * step left it Committed, so a step that does not commit skips everything after it. The document
 * and UI document passed to the constructor are used for every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace JalriTix.Cad.Rme.Hangers
{
    internal class AssemblyHandler
    {
        private readonly Document _revitDocument;
        private readonly UIDocument _revitUIDocument;
        public AssemblyHandler(Document doc, UIDocument uidoc)
        {
            _revitDocument = doc;
            _revitUIDocument = uidoc;

        }

        /// <summary>
        /// Returns null when the list is empty or the category check fails. Otherwise it returns
        /// the new assembly, even when view creation is not allowed and no sheet is made.
        /// selectedDummyBox is only passed on to the section view creation.
        /// </summary>
        public AssemblyInstance CreateAssembly(List<ElementId> elementIdsForAssembly, Element selectedDummyBox)
        {
            if (elementIdsForAssembly.Count > 0)
            {
                Guid check = new Guid(); 
                check.ToString();
              
                using (Transaction trans  = new Transaction(_revitDocument))
                {
                    //Get category of an arbitrary element for category of assembly instance
                    var firstElementIdInList = elementIdsForAssembly.First();

                    // The assembly's naming category comes from whichever element is first in the
                    // list, so reordering the input can change the category.
                    ElementId assemblyCategory = _revitDocument.GetElement(firstElementIdInList).Category.Id;

                    //Check if elements are valid for AssemblyInstance
                    if (AssemblyInstance.IsValidNamingCategory(_revitDocument, assemblyCategory, elementIdsForAssembly))
                    {
                        // The transaction starts only after the category check, so an invalid set
                        // leaves the model untouched and falls through to return null.
                        trans.Start("Create Assembly Instance");

                        AssemblyInstance assemblyInstance = AssemblyInstance.Create(_revitDocument, elementIdsForAssembly, assemblyCategory);

                        // Committed before the section view is made, so the assembly exists in the
                        // document when SectionHandler uses it. The Committed status also gates
                        // the sheet steps below.
                        trans.Commit();

                        //Create section view of assembly

                        SectionHandler sectionHandler = new SectionHandler();
                       
                        ViewSection sectionView = sectionHandler.CreateSectionView(_revitDocument, _revitUIDocument, selectedDummyBox, assemblyInstance);

                        //Create drawing sheet
                        if (assemblyInstance.AllowsAssemblyViewCreation())
                        {
                            //Find Title Block
                            string titleBlockName = "Auto_A3_quer";
                            // Takes the first FamilySymbol whose Name matches exactly, case
                            // included. If none matches, titleBlockId stays InvalidElementId and
                            // is passed to CreateSheet as is.
                            FilteredElementCollector titleBlockfamilyCollector = new FilteredElementCollector(_revitDocument);
                            IList<Element> familyCollection = titleBlockfamilyCollector.OfClass(typeof(FamilySymbol)).ToElements();
                            ElementId titleBlockId = ElementId.InvalidElementId;
                            foreach (Autodesk.Revit.DB.Element element in familyCollection)
                            {
                                if (element.Name.Equals(titleBlockName))
                                {
                                    titleBlockId = element.Id;
                                    break;
                                }
                            }

                            //Find View Template
                            string viewTemplateName = "Auto_Schedule_ViewTemplete";
                            // Same exact-name search over all View elements. With no match, the
                            // parts list is given InvalidElementId as its view template.
                            FilteredElementCollector viewFamilyCollector = new FilteredElementCollector(_revitDocument);
                            IList<Element> viewcollection = viewFamilyCollector.OfClass(typeof(View)).ToElements();
                            ElementId viewTemplateId = ElementId.InvalidElementId;
                            foreach (Autodesk.Revit.DB.Element element in viewcollection)
                            {
                                if (element.Name.Equals(viewTemplateName))
                                {
                                    viewTemplateId = element.Id;
                                    break;
                                }
                            }


                            // placing section view and 'parts list' view in a new made 'sheet'
                            ViewSheet viewSheet = null;
                            ViewSchedule assemblyPartsList = null;

                            // Restarts the shared transaction only when the previous step ended
                            // Committed. The sheet takes the assembly's name.
                            if(trans.GetStatus() == TransactionStatus.Committed)
                            {
                                trans.Start("Sheet Creation");
                            viewSheet = AssemblyViewUtils.CreateSheet(_revitDocument, assemblyInstance.Id, titleBlockId);
                            viewSheet.Name = assemblyInstance.Name;
                            trans.Commit();
                            }
                            
                            if (trans.GetStatus() == TransactionStatus.Committed)
                            {
                                trans.Start("Parts List");
                            // The parts list also takes the assembly's name, plus the template
                            // found above.
                            assemblyPartsList = AssemblyViewUtils.CreatePartList(_revitDocument, assemblyInstance.Id);
                            assemblyPartsList.ViewTemplateId = viewTemplateId;
                            assemblyPartsList.Name = assemblyInstance.Name;
                            trans.Commit();
                            }
                           

                            // Both points are read from the outline's Max corner. The section
                            // viewport sits at fixed negative offsets from it, e.g. Max (1.5, 1.0)
                            // gives (1.023, 0.81, 0), and the schedule sits at the corner itself.
                            BoundingBoxUV viewSheetUV =  viewSheet.Outline;
                            UV min = viewSheetUV.Max;
                            UV max = viewSheetUV.Max;

                            XYZ section_pt = new XYZ(min.U-0.477, min.V-0.19, 0);
                            XYZ schedule_pt = new XYZ(max.U, max.V, 0);

                            if (trans.GetStatus() == TransactionStatus.Committed)
                            {
                                trans.Start("Place Section View");
                            // Places the section view created earlier onto the new sheet at
                            // section_pt.
                            Viewport viewport = Viewport.Create(_revitDocument,
                                        viewSheet.Id,
                                        sectionView.Id,
                                        section_pt);
                                trans.Commit();
                            }
                            
                            if (trans.GetStatus() == TransactionStatus.Committed)
                            {
                                trans.Start("Place Schedule View");
                            // Places the parts-list schedule on the same sheet at schedule_pt.
                            ScheduleSheetInstance scheduleSheetInstance = ScheduleSheetInstance.Create(_revitDocument,
                                viewSheet.Id,
                                assemblyPartsList.Id,
                                schedule_pt);
                                trans.Commit();
                            }
                            
                        }

                        return assemblyInstance;
                    }
                }
            }
            return null;

            
        }



    }
}
