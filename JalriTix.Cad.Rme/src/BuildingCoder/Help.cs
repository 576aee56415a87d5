/*
 * Provides two Revit helpers: a selection filter that admits only elements of a given .NET class,
 * and a dictionary filled in its constructor with parameter strings for chosen built-in
 * categories, keyed by category description and then by element unique id.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace BuildingCoder
{
  /// <summary>
  /// Selection filter allowing only elements of the given class.
  /// </summary>
  internal class JtElementsOfClassSelectionFilter<T> : ISelectionFilter where T : Element
  {
    /// <summary>
    /// Matching is by runtime type, so subclasses of T pass as well.
    /// </summary>
    public bool AllowElement(Element e)
    {
      return e is T;
    }

    /// <summary>
    /// Every reference is accepted, so picking is restricted only at the element level.
    /// </summary>
    public bool AllowReference(Reference r, XYZ p)
    {
      return true;
    }

    /// <summary>
    /// Returns true only when the element has a category whose integer id equals that of structural
    /// columns, structural framing or walls; an element without a category yields false.
    /// </summary>
    private bool CompareCategoryToTargetList(Element e)
    {
      bool rc = null != e.Category;
      if (rc)
      {
        int[] targets = new int[]
        {
          (int) BuiltInCategory.OST_StructuralColumns,
          (int) BuiltInCategory.OST_StructuralFraming,
          (int) BuiltInCategory.OST_Walls
        };
        int icat = e.Category.Id.IntegerValue;
        rc = targets.Any(i => i.Equals(icat));
      }
      return rc;
    }
  }

  /// <summary>
  /// Map category name to element unique id to parameter values.
  /// </summary>
  internal class JtParamValuesForCats : Dictionary<string, Dictionary<string, List<string>>>
  {
    private static List<string> GetParamValues(Element e)
    {
      IList<Parameter> ps = e.GetOrderedParameters();
      List<string> param_values = new List<string>(ps.Count);
      foreach (Parameter p in ps)
      {
        // Each entry reads like "Width = 300", using the parameter's display string from
        // AsValueString.
        param_values.Add(string.Format("{0} = {1}", p.Definition.Name, p.AsValueString()));
      }
      return param_values;
    }

    private static void GetParamValuesForCats(
      Dictionary<string, Dictionary<string, List<string>>> map_cat_to_uid_to_param_values,
      Document doc,
      BuiltInCategory[] cats)
    {
      // Inner maps are created up front because the loop below indexes into them; a category
      // listed twice makes Add throw.
      foreach (BuiltInCategory cat in cats)
      {
        map_cat_to_uid_to_param_values.Add(
          JtBuiltInCategoryExtensionMethods.Description(cat),
          new Dictionary<string, List<string>>());
      }

      IList<ElementFilter> filters = new List<ElementFilter>(cats.Length);
      foreach (BuiltInCategory cat in cats)
      {
        filters.Add(new ElementCategoryFilter(cat));
      }
      LogicalOrFilter filter = new LogicalOrFilter(filters);

      FilteredElementCollector collector = new FilteredElementCollector(doc)
        .WhereElementIsNotElementType()
        .WhereElementIsViewIndependent()
        .WherePasses(filter);

      foreach (Element e in collector)
      {
        Category cat = e.Category;
        if (null != cat)
        {
          List<string> param_values = GetParamValues(e);
          string catName = JtBuiltInCategoryExtensionMethods.Description((BuiltInCategory) e.Category.Id.IntegerValue);
          string uid = e.UniqueId;
          map_cat_to_uid_to_param_values[catName].Add(uid, param_values);
        }
      }
    }

    public JtParamValuesForCats(Document doc, BuiltInCategory[] categories)
    {
      GetParamValuesForCats(this, doc, categories);
    }
  }
}
