using System.Collections;
using System.Collections.Generic;

namespace JalriTix.Cad.Mep.Manufacturer.Export
{
    /// <summary>
    /// Connector data held in the model before it is written out; the export Connection type
    /// carries the same fields plus a key.
    /// </summary>
    public class MEPConnector
    {
        private bool m_Device;
        public bool Device
        {
            get { return m_Device; }
            set { m_Device = value; }
        }

        private double m_Diameter;
        public double Diameter
        {
            get { return m_Diameter; }
            set { m_Diameter=value; }
        }

        /// <summary>
        /// Spelled Fitlength here and FitLength on the export Connection; any mapping between them
        /// has to match the names by hand.
        /// </summary>
        private bool m_Fitlength;
        public bool Fitlength
        {
            get { return m_Fitlength; }
            set {m_Fitlength = value; }
        }

        private double m_Height;
        public double Height
        {
            get {return m_Height; }
            set { m_Height = value; }
        }

        private int m_Number;
        public int Number
        {
            get{ return m_Number; }
            set { m_Number = value; }
        }

        private double m_Width;
        public double Width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }
    }



    /// <summary>
    /// Members marked XmlIgnore never reach serialized output; only Connectors and Handle are
    /// written.
    /// </summary>
    public class MEPMemberCollectionObject
    {

        /// <summary>
        /// Starts null; nothing here creates the list, so readers must check it or set it first.
        /// </summary>
        private List<MEPConnector> m_Connectors;
        public List<MEPConnector> Connectors
        {
            get { return m_Connectors; }
            set { m_Connectors = value; }
        }

        /// <summary>
        /// MEPDataField information for the XML
        /// </summary>
        private SortedList m_MEPDataFields;
        /// <summary>
        /// Read-only with no setter and never assigned here, so it stays null unless set from
        /// inside this class.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public SortedList MEPDataFields
        {
            get { return m_MEPDataFields; }
        }

        /// <summary>
        /// A unique ID within the current drawing
        /// </summary>
        private string m_Handle;
        public string Handle
        {
            get { return m_Handle; }
            set { m_Handle = value; }
        }

        /// <summary>
        /// Was there a mapping found for this Part
        /// </summary>
        private bool m_Mapped;
        [System.Xml.Serialization.XmlIgnore]
        public bool Mapped
        {
            get { return m_Mapped; }
            set { m_Mapped = value; }
        }

        /// <summary>
        /// The result of the mapping
        /// </summary>
        private string m_Message;
        [System.Xml.Serialization.XmlIgnore]
        public string Message
        {
            get { return m_Message; }
            set { m_Message = value; }
        }

        /// <summary>
        /// Getter only, so it can be filled only from inside this class.
        /// </summary>
        private string m_StyleNameGenerated;
        [System.Xml.Serialization.XmlIgnore]
        public string StyleNameGenerated
        {
            get { return m_StyleNameGenerated; }
        }

        /// <summary>
        /// Getter only, like StyleNameGenerated.
        /// </summary>
        private string m_PartName;
        [System.Xml.Serialization.XmlIgnore]
        public string PartName
        {
            get { return m_PartName; }
        }

        private string m_PartUniqueID;
        [System.Xml.Serialization.XmlIgnore]
        public string PartUniqueID
        {
            get { return m_PartUniqueID; }
            set { m_PartUniqueID = value; }
        }

        private int m_Total;
        [System.Xml.Serialization.XmlIgnore]
        public int Total
        {
            get { return m_Total; }
            set { m_Total = value; }
        }

        private bool m_Combine;
        [System.Xml.Serialization.XmlIgnore]
        public bool Combine
        {
            get { return m_Combine; }
            set { m_Combine = value; }
        }

        /// <summary>
        /// Static, so one value is shared by every instance; changing it affects all parts at once.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public static string InsulationThicknessName;
        [System.Xml.Serialization.XmlIgnore]
        public static string InsulationTypeName;
    }
}
