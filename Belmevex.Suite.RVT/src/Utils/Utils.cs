/*
 * Revit query helpers for prefabrication and calculation. They collect pipes, ducts and their
 * fittings, find elements tagged with a prefabrication job through the shared parameter
 * SharedParams.m_prefabJobGuid, check worksharing ownership, and list BuiltInCategory names.
 * getPipes and GetPrefabJobsFromElements both filter on that shared parameter: the first by the
 * job selected in PrefabricationJobs, the second by any non-empty value. Each query builds a fresh
 * FilteredElementCollector and returns a materialized list, reflecting the document at the time of
 * the call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using JalriTix.Calc.UI.Models;
using JalriTix.Cad.Rme.MEP.Vob.Prefabrication;
using JalriTix.Cad.Rme.Params;
using static JalriTix.Cad.Rme.MEP.SelectionMEP;

namespace Belmevex.Suite.RVT.Utils
{
    static class Utils
    {
        internal static IList<Element> getPipes(Document doc, bool isVOBLengthCalculation)
        {
            IList<Element> pipes = new List<Element>();
            // VOB length calculation takes every pipe instance in the document, whether or not it
            // belongs to a job.
            if (isVOBLengthCalculation)
            {
                ElementCategoryFilter pipeCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_PipeCurves);
                pipes = new FilteredElementCollector(doc).WherePasses(pipeCategoryFilter).WhereElementIsNotElementType().ToElements();
            }
            else
            {
                // The parameter is fetched from an element only to get its Id for the filter rule;
                // if no element carries it, the list stays empty.
                Parameter prefabJobParameter = FindPrefabJobParameter(doc);
                if (prefabJobParameter == null)
                {
                    return pipes;
                }

                ParameterValueProvider provider = new ParameterValueProvider(prefabJobParameter.Id);
                FilterStringRuleEvaluator evaluator = new FilterStringEquals();
                // Case-sensitive exact match against the selected job name. The collector has no
                // category or type restriction, so fittings and any other element with the same
                // value are included.
                ElementParameterFilter elementParameterFilter = new ElementParameterFilter(new FilterStringRule(provider, evaluator, PrefabricationJobs.Instance.SelectedPrefabJob, true));

                pipes = new FilteredElementCollector(doc).WherePasses(elementParameterFilter).ToElements();
            }

            return pipes;
        }
        public static bool IsElementEditable(Document doc, Element element)
        {
            // Outside worksharing every element counts as editable.
            if (doc.IsWorkshared)
            {
                CheckoutStatus status = WorksharingUtils.GetCheckoutStatus(doc, element.Id);

                // Only elements owned by another user are rejected.
                return status == CheckoutStatus.OwnedByCurrentUser || status == CheckoutStatus.NotOwned;
            }
            return true;
        }

        private static Parameter FindPrefabJobParameter(Document doc)
        {
            Parameter prefabJobParameter = null;
            ElementCategoryFilter pipeCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_PipeCurves);
            ElementCategoryFilter pipeFittingCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_PipeFitting);

            FilteredElementCollector pipeCollector = new FilteredElementCollector(doc);
            FilteredElementCollector pipeFittingCollector = new FilteredElementCollector(doc);

            List<Element> pipes = pipeCollector.WherePasses(pipeCategoryFilter).WhereElementIsNotElementType().ToElements().ToList();
            // Pipes are searched before pipe fittings; the first element carrying the shared
            // parameter decides the result.
            pipes.AddRange(pipeFittingCollector.WherePasses(pipeFittingCategoryFilter).WhereElementIsNotElementType().ToElements().ToList());
            
            foreach (var el in pipes)
            {
                prefabJobParameter = el.get_Parameter(SharedParams.m_prefabJobGuid);
                if (prefabJobParameter != null)
                {
                    break;
                }
            }

            return prefabJobParameter;
        }

        internal static IList<Element> getDucts(Document doc)
        {
            IList<Element> ducts = new List<Element>();

            ElementCategoryFilter pipeCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_DuctCurves);
            ducts = new FilteredElementCollector(doc).WherePasses(pipeCategoryFilter).WhereElementIsNotElementType().ToElements();
            return ducts;
        }

        public static TAttribute GetAttribute<TAttribute>(this Enum enumValue) where TAttribute : Attribute
        {
            // Reflects on the enum member's field and returns null when the attribute is missing.
            // A combined flags value such as "A, B" has no member, so First throws
            // InvalidOperationException.
            return enumValue.GetType()
                            .GetMember(enumValue.ToString())
                            .First()
                            .GetCustomAttribute<TAttribute>();
        }

        internal static System.Collections.ObjectModel.ObservableCollection<PrefabJobModel> GetPrefabJobsFromElements(Document document)
        {
            System.Collections.ObjectModel.ObservableCollection<PrefabJobModel> jobs = new System.Collections.ObjectModel.ObservableCollection<PrefabJobModel>();
            SharedParameterElement sharedParameterElement = SharedParameterElement.Lookup(document, SharedParams.m_prefabJobGuid);
            if (sharedParameterElement == null)
            {
                return jobs;
            }
            ParameterValueProvider provider = new ParameterValueProvider(sharedParameterElement.Id);
            FilterStringRuleEvaluator evaluator = new FilterStringEquals();
            // The final true inverts the rule, keeping elements whose job value is not the empty
            // string.
            ElementParameterFilter elementParameterFilter = new ElementParameterFilter(new FilterStringRule(provider, evaluator, "", true), true);
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(document).WherePasses(elementParameterFilter).WhereElementIsNotElementType();
            foreach (Element item in filteredElementCollector.ToElements())
            {
                Parameter prefabJobParameter = item.get_Parameter(SharedParams.m_prefabJobGuid);
                PrefabPipeSelectionFilter pipeFilter = new PrefabPipeSelectionFilter();
                // Whitespace-only values are skipped, and names are compared ordinally, so "J1"
                // and "j1" become two jobs. Each job's type comes from the first element seen with
                // that name.
                if (!string.IsNullOrWhiteSpace(prefabJobParameter.AsString()) && !jobs.Any(x => string.Equals(x.PrefabJobName, prefabJobParameter.AsString())))
                {
                    // Example: elements in order J1 pipe, J1 duct, J2 duct give J1 as Pipes and J2
                    // as Ducts; any element the pipe selection filter rejects counts as Ducts.
                    jobs.Add(new PrefabJobModel
                    {
                        PrefabJobName = prefabJobParameter.AsString(),
                        PrefabJobConfigType = pipeFilter.AllowElement(item) ? PrefabJobType.Pipes : PrefabJobType.Ducts
                    });
                }
            }
            return jobs;
        }

        internal static IList<Element> getDuctFittings(Document doc)
        {
            IList<Element> ducts = new List<Element>();

            ElementCategoryFilter pipeCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_DuctFitting);
            ducts = new FilteredElementCollector(doc).WherePasses(pipeCategoryFilter).WhereElementIsNotElementType().ToElements();
            return ducts;
        }

        public static List<BuiltInCategoryModel> GetBuiltInCategories(Document doc, List<BuiltInCategoryModel> builtinCategories)
        {
            var cats = doc.Settings.Categories;

            // Adds one entry per BuiltInCategory enum value to the list passed in, with an empty
            // display name, and returns that same list instance.
            foreach (BuiltInCategory bic in Enum.GetValues(typeof(BuiltInCategory)))
            {
                try
                {
                    builtinCategories.Add(new BuiltInCategoryModel()
                    {
                        BuiltInCategory = bic.ToString(),
                        CategoryDisplayName = ""
                    });
                }
                catch (Exception) { }

            }

            return builtinCategories;
        }

    }
}
