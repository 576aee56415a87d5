/*
 * Holds the tunable values for wall detection in three groups. Public properties marked XmlElement
 * are what XmlSerializer reads and writes, and the ComponentModel attributes set how a property
 * grid lists each one. The wall-width limits are stored raw and widened by an optional tolerance
 * only when read through MaxWallWith and MinWallWith. For that reason, those two are excluded from
 * XML and mirrored by hidden raw-value properties.
 */
namespace JalriTix.Cad.Aca.GeoLib
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable]
    public class Settings
    {
        private Setting_General _myGeneralSettings;
        private Settings_Openings _myOpeningSettings;
        private Settings_Walls _myWallSettings;

        /// <summary>
        /// Fills all three groups with their field defaults, so a new instance carries working
        /// limits before anything is loaded.
        /// </summary>
        public Settings()
        {
            this._myGeneralSettings = new Setting_General();
            this._myOpeningSettings = new Settings_Openings();
            this._myWallSettings = new Settings_Walls();
        }

        public Setting_General SettingsGeneral { get => this._myGeneralSettings; set => this._myGeneralSettings = value; }

        public Settings_Openings SettingsOpenings { get => this._myOpeningSettings; set => this._myOpeningSettings = value; }

        public Settings_Walls SettingsWalls { get => this._myWallSettings; set => this._myWallSettings = value; }
    }

    /// <summary>
    /// Values are plain fields with defaults, and the setters store whatever they are given without
    /// range checks.
    /// </summary>
    [Serializable]
    public class Setting_General
    {
        private bool bCombineColinearNeighbours = true;
        /// <summary>
        /// Passed as the digits argument of Math.Round in GeoUtils, which accepts only 0 to 15; any
        /// other value makes those passes throw.
        /// </summary>
        private int iRoundFactor = 2;
        private bool _bUsePolylinesWithThicknessAsNeighbour = false;
        private double _dUnitConversionFactor = 1;
        private double _dDrawingUnit = 1000;
        private double _dTolerance = 0;
        private double _dMinNeighbourColinearDistance = 100;

        [XmlElement]
        [ReadOnly(false)]
        [DisplayName("Colineare Nachbarn")]
        [Description("Sollen Linien zusammengefasst werden, die colinear sind und nicht über den minimalen Abstand hinaus gehen?")]
        public bool CombineColinearNeighbours
        {
            get { return this.bCombineColinearNeighbours; }
            set { this.bCombineColinearNeighbours = value; }
        }

        [XmlElement]
        [ReadOnly(false)]
        [DisplayName("Rundungsfaktor")]
        [Description("Faktor für das ausgleichen ungenau gezeichneter Grundrisse")]
        public int RoundFactor
        {
            get { return this.iRoundFactor; }
            set { this.iRoundFactor = value; }
        }

        [XmlElement]
        [ReadOnly(false)]
        [DisplayName("Polylinien mit Breite")]
        [Description("Sollen Polylinienobjekte in der Zeichnung als Wand umgewandelt werden? Wenn dieser Wert gesetzt wird, werden keine weiteren Untersuchungen für parallele Wände durchgeführt!")]
        public bool UsePolylinesWithThicknessAsNeighbour
        {
            get { return this._bUsePolylinesWithThicknessAsNeighbour; }
            set { this._bUsePolylinesWithThicknessAsNeighbour = value; }
        }

        [XmlElement]
        [ReadOnly(false)]
        [DisplayName("Zeichnungseinheiten Konvertierungsfaktor")]
        [Description("Umrechnungsfaktor für Zeichnungseinheiten")]
        public double UnitConversionFactor
        {
            get { return this._dUnitConversionFactor; }
            set { this._dUnitConversionFactor = value; }
        }

        [XmlElement]
        [ReadOnly(false)]
        [DisplayName("Zeichnungseinheiten")]
        [Description("Meter = 1, Zentimeter = 100, Millimeter = 1000")]
        public double DrawingUnit
        {
            get { return this._dDrawingUnit; }
            set { this._dDrawingUnit = value; }
        }

        [XmlElement]
        [ReadOnly(false)]
        [DisplayName("Toleranz")]
        [Description("Globaler Toleranzwert")]
        public double Tolerance
        {
            get { return this._dTolerance; }
            set { this._dTolerance = value; }
        }

        [XmlElement]
        [ReadOnly(false)]
        [DisplayName("Minimaler colinearer Abstand Nachbar")]
        [Description("Der minimale Abstand, den colineare Linien zueinander haben dürfen, damit sie als gemeinsamer Nachbar benutzt werden.")]
        public double MinNeighbourColinearDistance
        {
            get { return this._dMinNeighbourColinearDistance; }
            set { this._dMinNeighbourColinearDistance = value; }
        }
    }

    [Serializable]
    [Description("Einstellungen Öffnungen")]
    public class Settings_Openings
    {
        /// <summary>
        /// FindColinearNeighbours groups colinear neighbours only when their GetDistanceTo distance
        /// is at most this value.
        /// </summary>
        private double _dMaxOpeningWidth = 1500;
        private double _dDefaultWindowHeight = 1100;

        [XmlElement]
        [ReadOnly(false)]
        [DisplayName("Maximale Öffnungsbreite")]
        [Description("Die Breite, bis zu welcher Lücken in colinearen Linien als Öffnung interpretiert werden.")]
        public double MaxOpeningWidth
        {
            get { return this._dMaxOpeningWidth; }
            set { this._dMaxOpeningWidth = value; }
        }

        [XmlElement]
        [ReadOnly(false)]
        [DisplayName("Öffnungshöhe")]
        [Description("Die Vorgebehöhe für Öffnungen. Aktuell wird keine Öffnung erzeugt, wird also noch nicht genutzt.")]
        public double DefaultWindowHeight
        {
            get { return this._dDefaultWindowHeight; }
            set { this._dDefaultWindowHeight = value; }
        }
    }

    /// <summary>
    /// The two width limits here bound the spacing that FindNeighboursFromBorders accepts, and they
    /// are the only properties with computed getters.
    /// </summary>
    [Serializable]
    public class Settings_Walls
    {
        private double _dMaxWallWith = 600;
        private bool _bAddMaxWallWidthTolerance = true;
        /// <summary>
        /// Defaults to 0, so even with the flag on, the width limits still read 600 and 100.
        /// </summary>
        private double _dMaxWallWidthTolerance;
        private double _dMinWallWith = 100;
        private double _dWallHeight = 3500;

        [XmlIgnore]
        [ReadOnly(false)]
        [DisplayName("Maximale Wandbreite")]
        [Description("Die Breite, bis zu welcher parallele Linien als Wand interpretiert werden.")]
        public double MaxWallWith
        {
            // With the flag on, the tolerance widens the maximum: 600 with a tolerance of 50 reads
            // as 650.
            get
            {
                if (this._bAddMaxWallWidthTolerance)
                {
                    return this._dMaxWallWith + this._dMaxWallWidthTolerance;
                }

                return this._dMaxWallWith;
            }

            // Stores the raw value, so writing 600 and reading it back gives 650 while the flag is
            // on with a tolerance of 50.
            set { this._dMaxWallWith = value; }
        }

        /// <summary>
        /// Serializes the raw value under the name MaxWallWith and is hidden from the grid. Saving
        /// the computed value instead would add the tolerance again on every reload.
        /// </summary>
        [XmlElement("MaxWallWith")]
        [Browsable(false)]
        public double MaxWallWithValue
        {
            get { return this._dMaxWallWith; }
            set { this._dMaxWallWith = value; }
        }

        [XmlElement]
        [ReadOnly(false)]
        [DisplayName("Wandbreitentoleranz")]
        [Description("Zusätzlich zur Wandbreite kann hier eine Toleranz eingegeben werden. Wird auf die Wandbreite aufsummiert.")]
        public double WallWidthTolerance
        {
            get { return this._dMaxWallWidthTolerance; }
            set { this._dMaxWallWidthTolerance = value; }
        }

        /// <summary>
        /// Read by both width getters, so the tolerance widens the range at both ends.
        /// </summary>
        [XmlElement]
        [ReadOnly(false)]
        [DisplayName("Wandbreitentoleranz benutzen?")]
        [Description("Soll die Tolleranz für Wandbreiten benutzt werden?")]
        public bool AddMaxWallWidthTolerance
        {
            get { return this._bAddMaxWallWidthTolerance; }
            set { this._bAddMaxWallWidthTolerance = value; }
        }

        [XmlIgnore]
        [ReadOnly(false)]
        [DisplayName("Minimale Wandbreite")]
        [Description("Die Breite, bis zu welcher parallele Linien als Wand ignoriert werden werden. Es empfiehlt sich, den Wert kleiner als die schmalste Wand zu setzen.")]
        public double MinWallWith
        {
            // The tolerance lowers the minimum: 100 with a tolerance of 50 reads as 50. With a
            // tolerance of 150 it reads as -50, so the lower bound in FindNeighboursFromBorders
            // then admits every spacing.
            get
            {
                if (this._bAddMaxWallWidthTolerance)
                {
                    return this._dMinWallWith - this._dMaxWallWidthTolerance;
                }

                return this._dMinWallWith;
            }

            // Like MaxWallWith, this stores the raw value, which the getter then reduces.
            set { this._dMinWallWith = value; }
        }

        /// <summary>
        /// Raw counterpart written to XML and kept out of the property grid by Browsable(false).
        /// </summary>
        [XmlElement("MinWallWith")]
        [Browsable(false)]
        public double MinWallWithValue
        {
            get { return this._dMinWallWith; }
            set { this._dMinWallWith = value; }
        }

        [XmlElement]
        [ReadOnly(false)]
        [DisplayName("Wandhöhe")]
        [Description("Die Wandhöhe für die erzeugten Wände.")]
        public double WallHeight
        {
            get { return this._dWallHeight; }
            set { this._dWallHeight = value; }
        }
    }
}
