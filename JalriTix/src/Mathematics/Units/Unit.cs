namespace JalriTix.Mathematics.Units
{
    /// <summary>
    /// A length unit. Values are converted through millimetres: each unit knows how many
    /// millimetres one of it holds.
    /// </summary>
    public abstract class Unit
    {
        /// <summary>
        /// The length units a drawing or a trade can be set to.
        /// </summary>
        public enum UnitType
        {
            Millimeter,
            Centimeter,
            Decimeter,
            Meter,
            Inch,
            Foot
        }

        /// <summary>
        /// Millimetres in one of this unit
        /// </summary>
        public abstract double MillimetersPerUnit { get; }

        public abstract UnitType Type { get; }

        public static Unit Millimeters => new UnitMillimeter();

        public static Unit Centimeters => new UnitCentimeter();

        public static Unit Meters => new UnitMeter();

        public static Unit Feet => new UnitFoot();

        /// <summary>
        /// Converts a value given in this unit into the target unit
        /// </summary>
        public double Convert(double value, Unit target)
        {
            return value * MillimetersPerUnit / target.MillimetersPerUnit;
        }

        public double ToMillimeters(double value)
        {
            return value * MillimetersPerUnit;
        }
    }

    public class UnitMillimeter : Unit
    {
        public override double MillimetersPerUnit => 1d;
        public override UnitType Type => UnitType.Millimeter;
    }

    public class UnitCentimeter : Unit
    {
        public override double MillimetersPerUnit => 10d;
        public override UnitType Type => UnitType.Centimeter;
    }

    public class UnitDecimeter : Unit
    {
        public override double MillimetersPerUnit => 100d;
        public override UnitType Type => UnitType.Decimeter;
    }

    public class UnitMeter : Unit
    {
        public override double MillimetersPerUnit => 1000d;
        public override UnitType Type => UnitType.Meter;
    }

    public class UnitInch : Unit
    {
        public override double MillimetersPerUnit => 25.4d;
        public override UnitType Type => UnitType.Inch;
    }

    public class UnitFoot : Unit
    {
        public override double MillimetersPerUnit => 304.8d;
        public override UnitType Type => UnitType.Foot;
    }
}
