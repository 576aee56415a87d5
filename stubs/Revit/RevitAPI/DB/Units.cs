// Stand-in for Revit's units: internal units are feet (areas ft², volumes ft³, angles radians); a document shows
// values in its display units (metric by default: mm, m², m³, degrees) and parses typed values back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Units
    {
        readonly Dictionary<UnitType, FormatOptions> options = new Dictionary<UnitType, FormatOptions>
        {
            [UnitType.UT_Length] = new FormatOptions(DisplayUnitType.DUT_MILLIMETERS),
            [UnitType.UT_PipeSize] = new FormatOptions(DisplayUnitType.DUT_MILLIMETERS),
            [UnitType.UT_HVAC_DuctSize] = new FormatOptions(DisplayUnitType.DUT_MILLIMETERS),
            [UnitType.UT_Area] = new FormatOptions(DisplayUnitType.DUT_SQUARE_METERS),
            [UnitType.UT_Volume] = new FormatOptions(DisplayUnitType.DUT_CUBIC_METERS),
            [UnitType.UT_Angle] = new FormatOptions(DisplayUnitType.DUT_DECIMAL_DEGREES),
            [UnitType.UT_Number] = new FormatOptions(DisplayUnitType.DUT_GENERAL),
        };
        public Units(UnitSystem system)
        {
            if (system == UnitSystem.Imperial)
            {
                options[UnitType.UT_Length] = new FormatOptions(DisplayUnitType.DUT_DECIMAL_FEET);
                options[UnitType.UT_PipeSize] = options[UnitType.UT_HVAC_DuctSize] = new FormatOptions(DisplayUnitType.DUT_DECIMAL_INCHES);
                options[UnitType.UT_Area] = new FormatOptions(DisplayUnitType.DUT_SQUARE_FEET);
                options[UnitType.UT_Volume] = new FormatOptions(DisplayUnitType.DUT_CUBIC_FEET);
            }
        }
        public FormatOptions GetFormatOptions(UnitType unitType) => options.TryGetValue(unitType, out var o) ? o : options[UnitType.UT_Number];
        public void SetFormatOptions(UnitType unitType, FormatOptions formatOptions) => options[unitType] = formatOptions;

        internal static UnitType UnitTypeOf(ParameterType type)
        {
            switch (type)
            {
                case ParameterType.Length: return UnitType.UT_Length;
                case ParameterType.PipeSize: return UnitType.UT_PipeSize;
                case ParameterType.HVACDuctSize: return UnitType.UT_HVAC_DuctSize;
                case ParameterType.Area: return UnitType.UT_Area;
                case ParameterType.Volume: return UnitType.UT_Volume;
                case ParameterType.Angle: return UnitType.UT_Angle;
                case ParameterType.Number: case ParameterType.Integer: return UnitType.UT_Number;
                default: return UnitType.UT_Undefined;
            }
        }
    }

    public enum UnitSystem { Metric, Imperial }

    public class FormatOptions
    {
        public FormatOptions(DisplayUnitType displayUnits) { DisplayUnits = displayUnits; }
        public DisplayUnitType DisplayUnits { get; set; }
        public UnitSymbolType UnitSymbol { get; set; } = UnitSymbolType.UST_NONE;
        public double Accuracy { get; set; } = 0.01;
        public bool UseDefault { get; set; }

        static readonly Dictionary<DisplayUnitType, UnitSymbolType> symbols = new Dictionary<DisplayUnitType, UnitSymbolType>
        {
            [DisplayUnitType.DUT_METERS] = UnitSymbolType.UST_M, [DisplayUnitType.DUT_CENTIMETERS] = UnitSymbolType.UST_CM,
            [DisplayUnitType.DUT_MILLIMETERS] = UnitSymbolType.UST_MM, [DisplayUnitType.DUT_DECIMAL_FEET] = UnitSymbolType.UST_FOOT_SINGLE_QUOTE,
            [DisplayUnitType.DUT_DECIMAL_INCHES] = UnitSymbolType.UST_INCH_DOUBLE_QUOTE, [DisplayUnitType.DUT_SQUARE_METERS] = UnitSymbolType.UST_M_SUP_2,
            [DisplayUnitType.DUT_SQUARE_FEET] = UnitSymbolType.UST_FT_SUP_2, [DisplayUnitType.DUT_CUBIC_METERS] = UnitSymbolType.UST_M_SUP_3,
            [DisplayUnitType.DUT_CUBIC_FEET] = UnitSymbolType.UST_FT_SUP_3, [DisplayUnitType.DUT_DECIMAL_DEGREES] = UnitSymbolType.UST_DEGREE_SYMBOL,
        };

        /// <summary>The symbols a value in these units may be shown with: none, and the unit's own symbol where it has one.</summary>
        public static IList<UnitSymbolType> GetValidUnitSymbols(DisplayUnitType displayUnitType)
        {
            var list = new List<UnitSymbolType> { UnitSymbolType.UST_NONE };
            if (symbols.TryGetValue(displayUnitType, out var s)) list.Add(s);
            return list;
        }
        internal static UnitSymbolType SymbolOf(DisplayUnitType unit) => symbols.TryGetValue(unit, out var s) ? s : UnitSymbolType.UST_NONE;
    }

    public static class UnitUtils
    {
        /// <summary>Internal units (feet, ft², ft³, radians) in one display unit.</summary>
        static double Factor(DisplayUnitType unit)
        {
            switch (unit)
            {
                case DisplayUnitType.DUT_METERS: return 0.3048;
                case DisplayUnitType.DUT_CENTIMETERS: return 30.48;
                case DisplayUnitType.DUT_MILLIMETERS: return 304.8;
                case DisplayUnitType.DUT_DECIMAL_INCHES: return 12;
                case DisplayUnitType.DUT_SQUARE_METERS: return 0.3048 * 0.3048;
                case DisplayUnitType.DUT_CUBIC_METERS: return 0.3048 * 0.3048 * 0.3048;
                case DisplayUnitType.DUT_DECIMAL_DEGREES: return 180 / Math.PI;
                // A display unit this switch does not list is left as is (factor 1), whereas Revit
                // converts each unit it supports by that unit's own factor.
                default: return 1;
            }
        }
        public static double ConvertFromInternalUnits(double value, DisplayUnitType displayUnit) => value * Factor(displayUnit);
        public static double ConvertToInternalUnits(double value, DisplayUnitType displayUnit) => value / Factor(displayUnit);
        public static double Convert(double value, DisplayUnitType from, DisplayUnitType to) => ConvertFromInternalUnits(ConvertToInternalUnits(value, from), to);
    }

    public static class LabelUtils
    {
        public static string GetLabelFor(UnitSymbolType symbol)
        {
            switch (symbol)
            {
                case UnitSymbolType.UST_M: return "m";
                case UnitSymbolType.UST_CM: return "cm";
                case UnitSymbolType.UST_MM: return "mm";
                case UnitSymbolType.UST_FOOT_SINGLE_QUOTE: return "'";
                case UnitSymbolType.UST_INCH_DOUBLE_QUOTE: return "\"";
                case UnitSymbolType.UST_M_SUP_2: return "m²";
                case UnitSymbolType.UST_FT_SUP_2: return "ft²";
                case UnitSymbolType.UST_M_SUP_3: return "m³";
                case UnitSymbolType.UST_FT_SUP_3: return "ft³";
                case UnitSymbolType.UST_DEGREE_SYMBOL: return "°";
                default: return "";
            }
        }
        public static string GetLabelFor(BuiltInParameter parameter) => BuiltIns.Get(parameter).Name;
        /// <summary>
        /// Labels are built from the enum names, so DUT_DECIMAL_FEET gives "decimal feet" and a
        /// group keeps its upper case; Revit returns its own user-visible names instead.
        /// </summary>
        public static string GetLabelFor(BuiltInParameterGroup group) => group.ToString().Replace("PG_", "").Replace('_', ' ');
        public static string GetLabelFor(DisplayUnitType unit) => unit.ToString().Replace("DUT_", "").Replace('_', ' ').ToLowerInvariant();
        public static string GetLabelFor(ParameterType type) => type.ToString();
    }

    public static class UnitFormatUtils
    {
        public static string Format(Units units, UnitType unitType, double value, bool maxAccuracy, bool forEditing)
        {
            // UseDefault is never read here, whereas Revit then formats with the document's
            // default options.
            var o = units.GetFormatOptions(unitType);
            double v = UnitUtils.ConvertFromInternalUnits(value, o.DisplayUnits);
            if (!maxAccuracy && o.Accuracy > 0) v = Math.Round(v / o.Accuracy) * o.Accuracy;
            // "0.##" keeps at most two decimals and drops trailing zeros, so an accuracy of 0.001
            // still shows two decimals and 1.5 shows as "1.5"; Revit shows as many decimals as the
            // accuracy sets.
            string s = v.ToString(maxAccuracy ? "R" : "0.##", CultureInfo.CurrentCulture);
            return o.UnitSymbol == UnitSymbolType.UST_NONE || forEditing ? s : s + " " + LabelUtils.GetLabelFor(o.UnitSymbol);
        }

        /// <summary>Reads a typed value: a number in the display units, or a number followed by the symbol of any unit of the same kind.</summary>
        public static bool TryParse(Units units, UnitType unitType, string text, out double value)
        {
            value = 0;
            if (text == null) return false;
            text = text.Trim();
            var unit = units.GetFormatOptions(unitType).DisplayUnits;
            // Longest symbols first, so that "mm" is not read as "m".
            foreach (DisplayUnitType u in Enum.GetValues(typeof(DisplayUnitType)).Cast<DisplayUnitType>().OrderByDescending(x => LabelUtils.GetLabelFor(FormatOptions.SymbolOf(x)).Length))
            {
                string label = LabelUtils.GetLabelFor(FormatOptions.SymbolOf(u));
                if (label.Length > 0 && text.EndsWith(label) && SameKind(u, unit))
                {
                    unit = u; text = text.Substring(0, text.Length - label.Length).Trim();
                    break;
                }
            }
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out double v) &&
                !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) return false;
            value = UnitUtils.ConvertToInternalUnits(v, unit);
            return true;
        }

        static bool SameKind(DisplayUnitType a, DisplayUnitType b) => Kind(a) == Kind(b);
        static int Kind(DisplayUnitType u) =>
            u <= DisplayUnitType.DUT_DECIMAL_INCHES ? 1 : u <= DisplayUnitType.DUT_SQUARE_FEET ? 2 : u <= DisplayUnitType.DUT_CUBIC_FEET ? 3 : 4;
    }
}
