/*
 * Reads and writes Revit parameter values passed in as loosely typed objects. Writes convert the
 * object to the parameter's storage type: strings are parsed and other values are converted. Any
 * failure surfaces as one generic "Invalid Value Input!" exception. Reads collect an element's
 * parameters, including a family instance's type and family parameters, and return the first one
 * whose name matches. SetFamilyParameterValue does the same through a FamilyManager and reads
 * doubles as metres.
 */
using Autodesk.Revit.DB;
using JalriTix.Mathematics.GeoLib;
using System;

namespace JalriTix.Utils
{
    public class ParameterExtensions
    {
        /// <summary>
        /// Strings are first given to SetValueString, which reads them as display text. The
        /// storage-type switch runs only if that returns false. A null value throws inside the try
        /// and is also reported as "Invalid Value Input!".
        /// </summary>
        public static void SetParameterValue(Parameter p, object value)
        {
            try
            {
                if (value.GetType().Equals(typeof(string)) == true
                    && p.SetValueString((value as string)) == true)
                    return;

                switch (p.StorageType)
                {
                    case StorageType.Double:
                        // A string that SetValueString rejected is parsed as a plain number and
                        // stored unchanged, so "3" stores 3.0 in Revit's internal units.
                        if (value.GetType().Equals(typeof(string)) == true)
                        {
                            p.Set(double.Parse(value as string));
                        }
                        else
                        {
                            p.Set(Convert.ToDouble(value));
                        }
                        break;

                    case StorageType.Integer:
                        if (value.GetType().Equals(typeof(string)) == true)
                        {
                            p.Set(int.Parse(value as string));
                        }
                        else
                        {
                            p.Set(Convert.ToInt32(value));
                        }
                        break;

                    // ElementId parameters accept an ElementId directly, or an integer id given as
                    // a string or a number.
                    case StorageType.ElementId:
                        if (value.GetType().Equals(typeof(ElementId)) == true)
                        {
                            p.Set((value as ElementId));
                        }
                        else if (value.GetType().Equals(typeof(string)) == true)
                        {
                            p.Set(new ElementId(int.Parse((value as string))));
                        }
                        else
                        {
                            p.Set(new ElementId(Convert.ToInt32(value)));
                        }
                        break;

                    case StorageType.String:
                        p.Set(value.ToString());
                        break;

                    // Parameters with no storage are left untouched and raise no error.
                    case StorageType.None:
                        break;
                }
            }
            catch
            {
                // Any parse, conversion or Set failure is replaced by this generic exception, so
                // the original exception type and message are not passed on.
                throw new Exception("Invalid Value Input!");
            }
        }

        /// <summary>
        /// Looks through GetParameters(e) for the first parameter whose definition name equals name
        /// (case-sensitive) and returns its value boxed. Integer gives an int, Double gives a
        /// double in internal units, ElementId and String give AsString, and None gives null.
        /// Returns null if nothing matches or if the element is neither a FamilyInstance nor a
        /// DirectShape.
        /// </summary>
        public static object GetParameterValue(string name, Element e)
        {
            object value = null;

            var pars = GetParameters(e);

            foreach (var par in pars)
            {
                if (par.Definition.Name == name)
                {
                    switch (par.StorageType)
                    {
                        case StorageType.None:
                            value = null;
                            break;

                        case StorageType.Integer:
                            value = par.AsInteger();
                            break;

                        case StorageType.Double:
                            value = par.AsDouble();
                            break;

                        case StorageType.ElementId:
                        case StorageType.String:
                            value = par.AsString();
                            break;

                        default:
                            value = null;
                            break;
                    }
                    // Stops at the first match, so a later parameter with the same name, such as a
                    // type parameter behind an instance one, is ignored.
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// Collects parameters in this order: the instance, then its Symbol, then the family, so
        /// instance parameters win name lookups. A DirectShape gives only its own parameters, and
        /// any other element gives an empty list.
        /// </summary>
        public static System.Collections.Generic.List<Parameter> GetParameters(Element e)
        {
            var pars = new System.Collections.Generic.List<Parameter>();

            if (e is FamilyInstance)
            {
                var inst = e as FamilyInstance;
                if (inst != null)
                {
                    pars.AddRange(inst.GetOrderedParameters());
                    var sym = inst.Symbol;
                    if (sym != null)
                    {
                        pars.AddRange(sym.GetOrderedParameters());
                    }
                    var fam = sym.Family;
                    if (fam != null)
                    {
                        pars.AddRange(fam.GetOrderedParameters());
                    }
                }
            }
            else if (e is DirectShape)
            {
                var ds = e as DirectShape;
                pars.AddRange(ds.GetOrderedParameters());
            }

            return pars;
        }

        /// <summary>
        /// Returns true once a value is passed to the FamilyManager. Returns false if val is null
        /// or the storage type has no case. Failures are rethrown as "Invalid Value Input!".
        /// </summary>
        public static bool SetFamilyParameterValue(FamilyManager famman, FamilyParameter par, object val)
        {
            var ret = false;

            try
            {
                if (val != null)
                {
                    switch (par.StorageType)
                    {
                        case StorageType.Double:
                            if (val.GetType().Equals(typeof(string)) == true)
                            {
                                // The parse only checks that the string is numeric and throws if
                                // it is not. The text is then set with a " m" suffix so Revit
                                // reads it as metres, turning "2.5" into "2.5 m".
                                var d = double.Parse(val as string);
                                famman.SetValueString(par, val.ToString() + " m");
                                ret = true;
                            }
                            else
                            {
                                // Non-string numbers go through ConvertFromMToFeet before Set,
                                // which matches the metre reading given to strings.
                                var dv = JalriTix.Cad.Rme.Utils.UnitConversion.ConvertFromMToFeet(Convert.ToDouble(val));
                                famman.Set(par, dv);
                                ret = true;
                            }
                            break;
                        case StorageType.Integer:
                            if (val.GetType().Equals(typeof(string)) == true)
                            {
                                famman.Set(par, int.Parse(val as string));
                                ret = true;
                            }
                            else
                            {
                                famman.Set(par, Convert.ToInt32(val));
                                ret = true;
                            }
                            break;
                        case StorageType.ElementId:
                            if (val.GetType().Equals(typeof(ElementId)) == true)
                            {
                                famman.Set(par, (val as ElementId));
                                ret = true;
                            }
                            else
                            if (val.GetType().Equals(typeof(string)) == true)
                            {
                                famman.Set(par, new ElementId(int.Parse((val as string))));
                                ret = true;
                            }
                            else
                            {
                                famman.Set(par, new ElementId(Convert.ToInt32(val)));
                                ret = true;
                            }
                            break;
                        case StorageType.String:
                            famman.Set(par, val.ToString());
                            ret = true;
                            break;
                    }
                }
            }
            catch
            {
                throw new Exception("Invalid Value Input!");
            }

            return ret;
        }
    }
}
