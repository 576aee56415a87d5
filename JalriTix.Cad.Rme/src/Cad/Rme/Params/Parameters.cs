/*
 * Reads and writes Revit parameter values according to each parameter's storage type.
 * GetParameterInformation records a value into an MEPMemberCollectionObject and also returns a
 * "name : value" summary string; the recorded value can be converted to degrees or millimetres.
 * SetParameterValue hands off to SetParameterValueByStorageType, which picks between
 * SetValueString and a raw Set. The choice depends on whether the value contains any character
 * from the nondigits table, and metric doubles get a unit label appended. GetParameterValue uses
 * the same character test and unit-label rules when reading. Each public reader and writer
 * swallows exceptions, so a failed read returns whatever value was built before the failure.
 */
using Autodesk.Revit.DB;
using JalriTix.Cad.Mep.Manufacturer.Export;
using JalriTix.Cad.Rme.Utils;
using JalriTix.Mathematics.Units;
using System;
using System.Linq;

namespace JalriTix.Cad.Rme.Params
{
    public static class Parameters
    {
        /// <summary>
        /// Any of these characters marks a value as text, such as units or words, rather than a
        /// bare number. Matching runs on lowercased text, so "12 mm" counts as text because of 'm',
        /// while "12.5" and "-3" count as numbers because '.', '-' and spaces are not listed.
        /// </summary>
        private static readonly char[] nondigits = "abcdefghijklmnopqrstuvwxyz²³\\!\"§$%&/()=?#".ToCharArray();

        /// <summary>
        /// The field is added to obj, while the summary is returned, and the two can differ. The
        /// returned text always uses Revit's display string, whereas the stored field may be
        /// converted.
        /// </summary>
        public static String GetParameterInformation(Parameter para, Document document, ref MEPMemberCollectionObject obj, Boolean convertToMetric)
        {
            String information = para.Definition.Name;

            try
            {

                switch (para.StorageType)
                {
                    case StorageType.Double:

                        if (convertToMetric)
                        {

                            if (para.Definition.ParameterType == ParameterType.Angle)
                            {
                                // The angle is converted with RadToDegree and rounded to two
                                // decimals before storing.
                                obj.AddMEPDataField(information, Math.Round(para.AsDouble().RadToDegree(), 2).ToString());
                            }
                            else
                            {
                                // Every non-angle double is passed raw to UnitFoot for millimetre
                                // conversion, whatever its actual unit type.
                                obj.AddMEPDataField(information, new UnitFoot().ToMillimeters(para.AsDouble()).ToString());
                            }
                        }
                        else
                        {

                            obj.AddMEPDataField(information, para.AsValueString());
                        }

                        // The summary ignores convertToMetric and always shows the
                        // display-formatted value.
                        information = information + " : " + para.AsValueString();
                        break;
                    case StorageType.ElementId:

                        ElementId id = para.AsElementId();

                        // Only non-negative ids are resolved to an element name; the element is
                        // looked up twice, once for the field and once for the summary. Negative
                        // ids store their integer instead.
                        if (id.IntegerValue >= 0)
                        {

                            obj.AddMEPDataField(information, document.GetElement(id).Name);
                            information = information + " : " + document.GetElement(id).Name;
                        }
                        else
                        {

                            obj.AddMEPDataField(information, id.IntegerValue.ToString());
                            information = information + " : " + id.IntegerValue.ToString();
                        }

                        break;
                    case StorageType.Integer:

                        // Yes/No parameters hold an integer: 0 becomes "False", and any other
                        // value becomes "True".
                        if (ParameterType.YesNo == para.Definition.ParameterType)
                        {

                            if (para.AsInteger() == 0)
                            {
                                obj.AddMEPDataField(information, "False");
                                information += " : False";
                            }
                            else
                            {
                                obj.AddMEPDataField(information, "True");
                                information += " : True";
                            }
                        }
                        else
                        {

                            if (convertToMetric)
                            {
                                // When converting, plain integers also go through the
                                // foot-to-millimetre conversion, but the summary still shows the
                                // raw integer.
                                obj.AddMEPDataField(information, new UnitFoot().ToMillimeters((float)para.AsInteger()).ToString());
                            }
                            else
                            {
                                obj.AddMEPDataField(information, para.AsInteger().ToString());
                            }
                            information = information + " : " + para.AsInteger().ToString();
                        }

                        break;
                    case StorageType.String:

                        obj.AddMEPDataField(information, para.AsString());
                        information = information + " : " + para.AsString();
                        break;

                    case StorageType.None:

                        obj.AddMEPDataField(information, "Unexposed parameter.");
                        // Here the summary replaces the parameter name entirely instead of
                        // appending to it.
                        information = "Unexposed parameter.";
                        break;
                }
            }
            catch (Exception)
            {
            }

            return information;
        }

        /// <summary>
        /// Exceptions from the write are swallowed, so the caller gets no signal that the value was
        /// not applied. isImperial decides whether a numeric double is written raw or with a unit
        /// label.
        /// </summary>
        public static void SetParameterValue(Parameter p, object value, Boolean isImperial)
        {
            try
            {
                if (IsBuiltinParameter(p))
                {
                    SetParameterValueByStorageType(p, value, isImperial);
                }
                else
                {
                    SetParameterValueByStorageType(p, value, isImperial);
                }
            }
            catch (Exception)
            {

            }

        }

        private static void SetParameterValueByStorageType(Parameter p, object value, Boolean isImperial)
        {
            try
            {
                switch (p.StorageType)
                {

                    case StorageType.Double:

                        // Text containing letters or symbols, such as "250 mm", is parsed by Revit
                        // as if the user had typed it.
                        if (ValueContainsString(value))
                        {
                            p.SetValueString(value as string);
                        }
                        else if (isImperial)
                        {
                            // In imperial mode a bare number is written directly as the internal
                            // value.
                            p.Set(Convert.ToDouble(value));
                        }

                        else
                        {
                            // If the display unit offers fewer than two symbols, there is no unit
                            // label to append. Pure numbers are then set raw, and anything else
                            // goes through SetValueString.
                            var symbolTypes = FormatOptions.GetValidUnitSymbols(p.DisplayUnitType);
                            if (symbolTypes.Count < 2)
                            {
                                if (p.Definition.UnitType == UnitType.UT_Number)
                                {
                                    p.Set(Convert.ToDouble(value));
                                }
                                else
                                {
                                    p.SetValueString(value as string);
                                }
                            }
                            else
                            {
                                // The first real symbol is appended so Revit reads the number in
                                // that unit. For example, the value 250 becomes "250" followed by
                                // the label for that symbol.
                                var symbolType = symbolTypes.FirstOrDefault(x => x != UnitSymbolType.UST_NONE);
                                p.SetValueString($"{value} {LabelUtils.GetLabelFor(symbolType)}");
                            }
                        }
                        break;

                    case StorageType.Integer:

                        if (ParameterType.YesNo == p.Definition.ParameterType)
                        {
                            // Yes/No values are normalised to 0 or 1 by GetBooleanValue.
                            p.Set(GetBooleanValue(value));

                        }
                        else if (ValueContainsString(value))
                        {
                            p.SetValueString(value as string);
                        }
                        else if (!ValueContainsString(value))
                        {
                            p.Set(Convert.ToInt32(value));
                        }
                        break;

                    case StorageType.String:

                        p.Set(value.ToString());
                        break;

                    // Parameters with storage type None or ElementId are left untouched.
                    case StorageType.None:
                        break;

                    case StorageType.ElementId:
                        break;
                }
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Matching is case-insensitive: "true" and "1" give 1. Every other input, including "yes"
        /// or "2", gives 0.
        /// </summary>
        private static int GetBooleanValue(object value)
        {
            int val = 0;
            string boolean = value.ToString().ToLower();

            if (boolean == "true")
            {
                val = 1;
            }
            else if (boolean == "false")
            {
                val = 0;
            }
            else if (boolean == "1")
            {
                val = 1;
            }
            else if (boolean == "0")
            {
                val = 0;
            }
            return val;
        }

        /// <summary>
        /// A parameter counts as built-in only when its definition is an InternalDefinition whose
        /// BuiltInParameter is not INVALID.
        /// </summary>
        public static Boolean IsBuiltinParameter(Parameter p)
        {
            Boolean value = false;

            if (p.Definition is InternalDefinition)
            {
                InternalDefinition def = p.Definition as InternalDefinition;

                if (def.BuiltInParameter != BuiltInParameter.INVALID)
                {
                    value = true;
                }
            }

            return value;
        }

        /// <summary>
        /// Returns true when the lowercased text of value contains any character from the nondigits
        /// table.
        /// </summary>
        private static Boolean ValueContainsString(object value)
        {

            if (StringContainsNoDigits(value.ToString().ToLower()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A null string gives false. Otherwise the result is true whenever a listed letter or
        /// symbol appears. For example, "3 m" gives true, while "3.5" and "" give false.
        /// </summary>
        private static Boolean StringContainsNoDigits(String text)
        {
            if (text == null)
            {
                return false;
            }

            return (text.ToLower().IndexOfAny(Parameters.nondigits) >= 0);

        }

        /// <summary>
        /// The return value is a boxed int, a string, or null if reading failed. It follows the
        /// same text-versus-number rules that the setter uses for deciding between SetValueString
        /// and Set.
        /// </summary>
        public static object GetParameterValue(Parameter p)
        {
            object val = null;

            try
            {
                if (p.StorageType == StorageType.Integer)
                {
                    if (ParameterType.YesNo == p.Definition.ParameterType)
                    {
                        val = p.AsInteger();
                    }
                    else if (StringContainsNoDigits(GetParameterValueAsString(p)))
                    {
                        // An integer whose display text contains letters or symbols is returned as
                        // that text instead of the raw number.
                        val = GetParameterValueAsString(p);
                    }
                    else
                    {
                        val = p.AsInteger();
                    }


                }
                else if (p.StorageType == StorageType.Double)
                {

                    if (StringContainsNoDigits(GetParameterValueAsString(p)))
                    {
                        val = GetParameterValueAsString(p);
                    }
                    else
                    {
                        // If the display unit has at least two symbols, the first real symbol's
                        // label is appended to the display string, mirroring the setter's
                        // unit-label rule.
                        var symbolTypes = FormatOptions.GetValidUnitSymbols(p.DisplayUnitType);
                        if (symbolTypes.Count < 2)
                        {
                            val = GetParameterValueAsString(p);
                        }
                        else
                        {
                            var symbolType = symbolTypes.FirstOrDefault(x => x != UnitSymbolType.UST_NONE);
                            var label = LabelUtils.GetLabelFor(symbolType);
                            val = (GetParameterValueAsString(p) + " " + label);
                        }
                    }

                }
                else if (p.StorageType == StorageType.String)
                {
                    val = p.AsString();
                }
                else if (p.StorageType == StorageType.ElementId)
                {
                    val = GetParameterValueAsString(p);
                    // When there is no display string, the element id's integer value is returned
                    // instead.
                    if (String.IsNullOrEmpty(val as string))
                    {
                        val = p.AsElementId().IntegerValue;
                    }
                }
                else if (p.StorageType == StorageType.None)
                {
                    // Parameters with storage type None return the marker "N/A" instead of a
                    // value.
                    val = "N/A";
                }

            }
            catch (Exception)
            {

            }
            return val;
        }

        private static string GetParameterValueAsString(Parameter p)
        {
            return p.AsValueString();
        }

        /// <summary>
        /// Returns "" if reading throws, and "N/A" for parameters with storage type None.
        /// </summary>
        public static String GetParameterValueString(Parameter p)
        {
            String val = "";

            try
            {
                if (p.StorageType != StorageType.None)
                {
                    val = GetParameterValueAsString(p);
                }
                else
                {
                    val = "N/A";
                }

            }
            catch (Exception)
            {
            }

            return val;
        }

        /// <summary>
        /// This extension method returns the first parameter on the element with that name, or null
        /// when none matches.
        /// </summary>
        public static Parameter GetParameter(this Element el, String parameterName)
        {
            return el.GetParameters(parameterName).FirstOrDefault();
        }

    }
}
