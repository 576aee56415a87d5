/*
 * Groups Revit category checks used while the user picks elements. Two category arrays feed the
 * element filters and the three ISelectionFilter classes, which accept or reject each element
 * under the cursor. The pipe and fabrication-pipe filters compare the element's category id
 * directly against a list. The complete duct filter builds a multicategory filter and a
 * single-category filter for each element and asks PassesFilter. All three reject references such
 * as faces or edges, so only whole elements can be picked.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace JalriTix.Cad.Rme.MEP
{
    /// <summary>
    /// Selection filters for the prefabrication and privaRo jobs: pipework for prefabricated pipes, ductwork for privaRo.
    /// </summary>
    public static class SelectionMEP
    {
        private static readonly BuiltInCategory[] m_pipeCategories =
        {
            BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_PipeFitting, BuiltInCategory.OST_PipeAccessory,
            BuiltInCategory.OST_FlexPipeCurves, BuiltInCategory.OST_FabricationPipework
        };

        private static readonly BuiltInCategory[] m_privaRoRMECategories =
        {
            BuiltInCategory.OST_DuctCurves, BuiltInCategory.OST_DuctFitting, BuiltInCategory.OST_DuctAccessory, BuiltInCategory.OST_FlexDuctCurves
        };

        /// <summary>
        /// The ductwork modelled with Revit MEP ducts, fittings and accessories.
        /// </summary>
        public static ElementFilter GetPrivaRoRMEFilter()
        {
            return new ElementMulticategoryFilter(m_privaRoRMECategories);
        }

        /// <summary>
        /// The ductwork modelled with fabrication parts.
        /// </summary>
        public static ElementFilter GetPrivaRoFABFilter()
        {
            return new ElementCategoryFilter(BuiltInCategory.OST_FabricationDuctwork);
        }

        /// <summary>
        /// Matches by comparing the category's integer id with the enum value cast to int; an
        /// element whose Category is null never matches.
        /// </summary>
        private static bool IsOfCategory(Element elem, IEnumerable<BuiltInCategory> categories)
        {
            if (elem.Category == null)
                return false;
            foreach (BuiltInCategory category in categories)
            {
                if (elem.Category.Id.IntegerValue == (int)category)
                    return true;
            }
            return false;
        }

        public class PrefabPipeSelectionFilter : ISelectionFilter
        {
            public bool AllowElement(Element elem)
            {
                return IsOfCategory(elem, m_pipeCategories);
            }

            public bool AllowReference(Reference reference, XYZ position)
            {
                return false;
            }
        }

        public class PrivaRoCompleteSelectionFilter : ISelectionFilter
        {
            public bool AllowElement(Element elem)
            {
                // Accepts ductwork of either kind, Revit MEP duct categories or fabrication
                // ductwork, and builds both filters anew on every call.
                return GetPrivaRoRMEFilter().PassesFilter(elem) || GetPrivaRoFABFilter().PassesFilter(elem);
            }

            public bool AllowReference(Reference reference, XYZ position)
            {
                return false;
            }
        }

        public class FabricationPipeworkFilter : ISelectionFilter
        {
            public bool AllowElement(Element elem)
            {
                // Accepts fabrication pipework only, unlike the prefab filter, which also takes
                // pipes, fittings, accessories and flex pipes.
                return IsOfCategory(elem, new[] { BuiltInCategory.OST_FabricationPipework });
            }

            public bool AllowReference(Reference reference, XYZ position)
            {
                return false;
            }
        }
    }
}
