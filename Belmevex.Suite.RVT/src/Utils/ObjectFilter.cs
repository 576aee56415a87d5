/*
 * Static helpers that turn BuiltInCategory names into Revit categories, gather element instances,
 * and read parameters and their numeric values.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Belmevex.Suite.RVT.Utils
{
    public static class ObjectFilter
    {
        public static FilteredElementCollector GetElementsByCategory(Document doc, string category)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc).WhereElementIsNotElementType();
            
            // The name must be an exact, case-sensitive BuiltInCategory member such as
            // "OST_PipeCurves"; anything else throws ArgumentException.
            BuiltInCategory cat = (BuiltInCategory)System.Enum.Parse(typeof(BuiltInCategory), category);
            collector = collector.OfCategory(cat);
            
            return collector;
        }

        public static ICollection<BuiltInCategory> GetCategoriesInConfiguration(Document doc, List<string> categories)
        {
            ICollection<BuiltInCategory> result = new List<BuiltInCategory>();

            foreach (string cat in categories)
            {
                // Same parsing rule as GetElementsByCategory; one bad name throws, and no list is
                // returned.
                BuiltInCategory bic = (BuiltInCategory)System.Enum.Parse(typeof(BuiltInCategory), cat);
                result.Add(bic);
            }

            return result;
        }


        public static IList<Parameter> GetParameters(Document doc, FilteredElementCollector collector)
        {
            IList<Parameter> parameters = new List<Parameter>();

             // Uses only the first element's ordered parameters; an empty collector keeps the
             // empty list.
             parameters = collector.ToElements().FirstOrDefault()?.GetOrderedParameters() ?? parameters;
            
            return parameters;
        }

        public static Parameter GetParameter(Document doc, FilteredElementCollector collector, string displayName)
        {
            IList<Element> elements = collector.ToElements();
            Parameter parameter = null;

            // Returns the first match in collector order, or null when no element has a parameter
            // with that name.
            foreach (Element el in elements)
            {
               parameter = el.LookupParameter( displayName);
                if (parameter != null)
                {
                    break;
                }
            }

            return parameter;
        }
        public static Parameter GetParameter(Document doc, Element el, string displayName)
        {
             return el.LookupParameter(displayName);
        }

        public static double GetParameterValueDouble(Parameter parameter)
        {
            // Captures the leading number of a formatted value, with optional sign, decimals and
            // exponent.
            Regex rx = new Regex(@"-?(?:[0-9]+)?(?:\.[0-9]+)?(?:E-?[0-9]+)?(?=\b)",
                       RegexOptions.Compiled);
            
            // Example: "1,25 m" becomes "1.25 m", the first match is "1.25" and the result is
            // 1.25. The Unicode pop-directional-formatting mark is trimmed from both ends.
            string valueString = parameter.AsValueString().Replace(',','.');
            valueString = valueString.Trim('\u202C');

            // If the text starts with a letter, the first match is empty and double.Parse throws
            // FormatException.
            return double.Parse(rx.Match(valueString).ToString(), CultureInfo.InvariantCulture);
        }
    }
} 
