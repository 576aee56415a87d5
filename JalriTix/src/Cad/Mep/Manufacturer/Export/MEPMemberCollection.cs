using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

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
        /// Created empty with the object.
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
        /// Read-only: fields are added through AddMEPDataField.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public SortedList MEPDataFields
        {
            get { return m_MEPDataFields; }
        }

        public MEPMemberCollectionObject()
        {
            m_Connectors = new List<MEPConnector>();
            m_MEPDataFields = new SortedList();
        }

        /// <summary>
        /// A field added again under the same name takes the later value.
        /// </summary>
        public void AddMEPDataField(object name, object value)
        {
            m_MEPDataFields[name] = value;
        }

        /// <summary>
        /// The mapping row found for this part by the export, null if none.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        internal ManufacturerMapping Mapping { get; set; }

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

    /// <summary>
    /// The members of one export. Equal parts marked Combine are counted in one member's Total.
    /// </summary>
    public class MEPMemberCollection
    {
        /// <summary>
        /// Position number a member brings from the model (Revit type comments).
        /// </summary>
        internal const string PositionField = "Int_PositionNumber";

        /// <summary>
        /// Running number AddPositionNumber gives each member; written as the privaRo LVNr.
        /// </summary>
        internal const string PositionNumberField = "LVNr";

        private List<MEPMemberCollectionObject> m_MyMEPExportObjects = new List<MEPMemberCollectionObject>();
        public List<MEPMemberCollectionObject> MyMEPExportObjects
        {
            get { return m_MyMEPExportObjects; }
        }

        private SourceManufacturerEnum m_SourceManufacturer;
        public SourceManufacturerEnum SourceManufacturer
        {
            get { return m_SourceManufacturer; }
            set { m_SourceManufacturer = value; }
        }

        private TargetManufacturerEnum m_TargetManufacturer;
        public TargetManufacturerEnum TargetManufacturer
        {
            get { return m_TargetManufacturer; }
            set { m_TargetManufacturer = value; }
        }

        public void Add(MEPMemberCollectionObject obj)
        {
            if (obj.Combine)
            {
                foreach (MEPMemberCollectionObject member in m_MyMEPExportObjects)
                {
                    if (member.Combine && IsSamePart(member, obj))
                    {
                        member.Total++;
                        return;
                    }
                }
            }
            obj.Total = 1;
            m_MyMEPExportObjects.Add(obj);
        }

        private static bool IsSamePart(MEPMemberCollectionObject a, MEPMemberCollectionObject b)
        {
            if (a.PartUniqueID != b.PartUniqueID || a.MEPDataFields.Count != b.MEPDataFields.Count)
                return false;
            foreach (DictionaryEntry field in a.MEPDataFields)
            {
                if (!b.MEPDataFields.ContainsKey(field.Key) || !Equals(field.Value, b.MEPDataFields[field.Key]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Orders the members by their model position number, numerically where both are numbers;
        /// members without one follow in the order they were added.
        /// </summary>
        public void SortByPosition()
        {
            m_MyMEPExportObjects = m_MyMEPExportObjects.OrderBy(m => Convert.ToString(m.MEPDataFields[PositionField]), Comparer<string>.Create(ComparePositions)).ToList();
        }

        private static int ComparePositions(string a, string b)
        {
            double x, y;
            if (String.IsNullOrEmpty(a) || String.IsNullOrEmpty(b))
                return String.IsNullOrEmpty(a).CompareTo(String.IsNullOrEmpty(b));
            if (Double.TryParse(a, out x) && Double.TryParse(b, out y))
                return x.CompareTo(y);
            return String.CompareOrdinal(a, b);
        }

        /// <summary>
        /// Numbers the members 1, 2, ... in their current order.
        /// </summary>
        public void AddPositionNumber()
        {
            for (int i = 0; i < m_MyMEPExportObjects.Count; i++)
            {
                m_MyMEPExportObjects[i].AddMEPDataField(PositionNumberField, (i + 1).ToString());
            }
        }
    }
}
