/*
 * Gathers an element's built-in parameters into property records and groups them per object type.
 * ParameterUtils reads the element's own parameters and, for a family instance, those of its type.
 * It keeps only parameters with an internal definition and a valid BuiltInParameter. BIMObjectType
 * skips records whose Code it already holds, and both record classes print as five
 * semicolon-separated fields so type and property rows line up.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Belmevex.Suite.RVT.Modules.AIA.Parameters
{
    class ParameterUtils
    {
        /// <summary>
        /// The same Code can appear twice when a parameter exists on both the instance and its
        /// type; BIMObjectType.AddProperties drops such repeats.
        /// </summary>
        internal static List<BIMObjectProperties> GetBuiltInParametersForElement(Element elem)
        {
            var parameterList = new List<BIMObjectProperties>();

            foreach (Parameter para in elem.Parameters)
            {
                //only process built-in parameter data types.
                AddParameter(parameterList, para);
            }

            if (elem is FamilyInstance)
            {
                foreach (Parameter para in (elem as FamilyInstance).Symbol.Parameters)
                {
                    //only process built-in parameter data types.
                    AddParameter(parameterList, para);
                }
            }

            return parameterList;
        }


        private static void AddParameter(List<BIMObjectProperties> lst, Parameter para)
        {
            // Shared and project parameters have non-internal definitions and are skipped. Code is
            // the enum name from BuiltInParameter.ToString, e.g. CURVE_ELEM_LENGTH.
            if (para.Definition is InternalDefinition && (para.Definition as InternalDefinition).BuiltInParameter != BuiltInParameter.INVALID)
            {
                var def = (para.Definition as InternalDefinition);

                lst.Add(new BIMObjectProperties()
                {
                    Code = def.BuiltInParameter.ToString(),
                    PropertyName = para.Definition.Name,
                    RvtType = def.ParameterType.ToString(),
                    Translation = "",
                    StorageType = para.StorageType.ToString(),
                    DisplayUnit = GetDisplayUnit(para)
                });
            }
        }

        private static string GetDisplayUnit(Parameter para)
        {
            var result = "";

            try
            {
                var unityTypeId = para.GetUnitTypeId();
                var unitId = unityTypeId.ToString();
            }
            catch (Exception e)
            {
                var msg = e.Message;// Hide error caused when the parameter does not have unit
            }

            return result;
        }
    }


    public class BIMObjectType : ObjectBase
    {
        public BIMObjectType() { MyProps = new List<BIMObjectProperties>(); }

        public List<BIMObjectProperties> MyProps { get; set; }

        public string Name { get; set; }

        public void AddProperties(List<BIMObjectProperties> props)
        {
            foreach (var p in props)
            {
                if (!ContainsProperty(p))
                    MyProps.Add(p);
            }
        }

        /// <summary>
        /// Linear scan by Code only, so records with equal Code but different names count as the
        /// same; adding m records to n existing ones costs about n×m comparisons.
        /// </summary>
        bool ContainsProperty(BIMObjectProperties item)
        {
            var itemExist = false;
            foreach (var i in MyProps)
            {
                if (i.Code == item.Code)
                {
                    itemExist = true; ;
                    break;
                }
            }
            return itemExist;
        }

        public override string ToString()
        {
            // Name fills the first field and the second stays empty; property rows do the reverse.
            return string.Format("{0};{1};{2};{3};{4}", Name, "", Code, RvtType, Translation);
        }
    }

    public class BIMObjectProperties : ObjectBase
    {
        public string PropertyName { get; set; }
        public string StorageType { get; set; }
        public string DisplayUnit { get; set; }

        public override string ToString()
        {
            // Example: PropertyName Length, Code CURVE_ELEM_LENGTH, RvtType Length and empty
            // Translation give ;Length;CURVE_ELEM_LENGTH;Length;
            return string.Format("{0};{1};{2};{3};{4}", "", PropertyName, Code, RvtType, Translation);
        }
    }

    /// <summary>
    /// Fields shared by type and property records; Code is the key for duplicate checks.
    /// </summary>
    public class ObjectBase
    {
        public string Translation { get; set; }
        public string Code { get; set; }
        public string RvtType { get; set; }
    }
}
