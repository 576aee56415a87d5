using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using JalriTix.Mathematics.Units;
using JalriTix.Cad.Mep.Manufacturer.Export.privaRo;

namespace JalriTix.Cad.Mep.Manufacturer.Export
{
    /// <summary>
    /// One row of a mapping table: the CAD part it matches and the privaRo part it becomes.
    /// </summary>
    public class ManufacturerMapping
    {
        public SourceManufacturerEnum Source { get; set; }

        /// <summary>
        /// Member data field that holds the part name; empty means the member's PartUniqueID.
        /// </summary>
        public string Field { get; set; }

        public string CadPart { get; set; }

        /// <summary>
        /// Language of Name; a row without one serves every language.
        /// </summary>
        public string Language { get; set; }

        public string PrivaRoID { get; set; }

        public string ShortName { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// privaRo parameters read from member fields in drawing units and written in
        /// millimetres, e.g. "A=Width,B=Height".
        /// </summary>
        public string Lengths { get; set; }

        /// <summary>
        /// privaRo parameters copied from member fields as they are, e.g. "W=Angle".
        /// </summary>
        public string Values { get; set; }

        internal bool Matches(MEPMemberCollectionObject member, SourceManufacturerEnum source)
        {
            object part = String.IsNullOrEmpty(Field) ? member.PartUniqueID : member.MEPDataFields[Field];
            return Source == source && part != null && String.Equals(part.ToString(), CadPart, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The privaRo parameters of a member; a field the member lacks is left out.
        /// </summary>
        internal List<Param> GetParameters(MEPMemberCollectionObject member, Unit unit)
        {
            List<Param> result = new List<Param>();
            AddParameters(result, Lengths, member, unit);
            AddParameters(result, Values, member, null);
            return result;
        }

        private static void AddParameters(List<Param> result, string pairs, MEPMemberCollectionObject member, Unit unit)
        {
            if (String.IsNullOrEmpty(pairs))
                return;
            foreach (string pair in pairs.Split(','))
            {
                string[] parts = pair.Split('=');
                object value = parts.Length == 2 ? member.MEPDataFields[parts[1].Trim()] : null;
                if (value == null)
                    continue;
                string text = Convert.ToString(value);
                double number;
                if (unit != null && Double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
                    text = Math.Round(unit.ToMillimeters(number), 1).ToString(CultureInfo.InvariantCulture);
                result.Add(new Param { Name = parts[0].Trim(), Value = text });
            }
        }
    }

    /// <summary>
    /// The rows of one mapping table. The table is a text file, one row a line, the columns
    /// separated by ';' in the order of m_Header; lines starting with '#' are comments.
    /// </summary>
    public class ManufacturerMappingCollection : BindingList<ManufacturerMapping>
    {
        private const string m_Header = "# Source;Field;CadPart;Language;PrivaRoID;ShortName;Name;Lengths;Values";

        public static ManufacturerMappingCollection Read(string fileName)
        {
            ManufacturerMappingCollection result = new ManufacturerMappingCollection();
            string[] lines = File.ReadAllLines(fileName);
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length == 0 || lines[i].StartsWith("#"))
                    continue;
                string[] c = lines[i].Split(';');
                Array.Resize(ref c, 9);
                SourceManufacturerEnum source;
                if (!Enum.TryParse(c[0].Trim(), true, out source))
                    throw new FormatException(String.Format("{0}, line {1}: unknown source \"{2}\"", fileName, i + 1, c[0]));
                result.Add(new ManufacturerMapping { Source = source, Field = c[1], CadPart = c[2], Language = c[3], PrivaRoID = c[4], ShortName = c[5], Name = c[6], Lengths = c[7], Values = c[8] });
            }
            return result;
        }

        public void Write(string fileName)
        {
            List<string> lines = new List<string> { m_Header };
            foreach (ManufacturerMapping m in this)
                lines.Add(String.Join(";", m.Source, m.Field, m.CadPart, m.Language, m.PrivaRoID, m.ShortName, m.Name, m.Lengths, m.Values));
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            File.WriteAllLines(fileName, lines);
        }
    }

    /// <summary>
    /// Loads the built-in or the user mapping table, whose files the privaRo settings name, and
    /// finds the privaRo part for a member.
    /// </summary>
    public class ManufacturerMappingManager
    {
        private Unit m_Unit;
        private MappingType m_MappingType;
        private string m_Language;
        private string m_FileName;
        private ManufacturerMappingCollection m_MappingCollection;

        /// <param name="unit">Drawing unit of the members' lengths</param>
        /// <param name="configuration">Settings naming the table files; null reads the library's own</param>
        /// <param name="language">Language of the privaRo part names</param>
        /// <param name="fileName">A table other than the one the settings name; null for that one</param>
        public ManufacturerMappingManager(Unit unit, MappingType type, System.Configuration.Configuration configuration, string language, string fileName = null)
        {
            m_Unit = unit;
            m_MappingType = type;
            m_Language = language;
            if (configuration == null)
                configuration = new JalriTix.ConfigManager.Manager(typeof(ManufacturerMappingManager).Assembly, true).MyConfiguration;
            m_FileName = fileName ?? ExportManager.GetFilePath(configuration, type == MappingType.BuiltIn ? "privaRoBuiltInMappingFile" : "privaRoUserMappingFile");
            // A user who has mapped nothing yet has no table; the built-in one must exist.
            if (type == MappingType.User && !File.Exists(m_FileName))
                m_MappingCollection = new ManufacturerMappingCollection();
            else
                m_MappingCollection = ManufacturerMappingCollection.Read(m_FileName);
        }

        public Unit Unit
        {
            get { return m_Unit; }
        }

        public MappingType MappingType
        {
            get { return m_MappingType; }
        }

        public string Language
        {
            get { return m_Language; }
            set { m_Language = value; }
        }

        public string FileName
        {
            get { return m_FileName; }
        }

        public ManufacturerMappingCollection MappingCollection
        {
            get { return m_MappingCollection; }
        }

        /// <summary>
        /// A row in the set language wins over a row for every language; null if none matches.
        /// </summary>
        public ManufacturerMapping FindMapping(MEPMemberCollectionObject member, SourceManufacturerEnum source)
        {
            ManufacturerMapping common = null;
            foreach (ManufacturerMapping mapping in m_MappingCollection)
            {
                if (!mapping.Matches(member, source))
                    continue;
                if (String.Equals(mapping.Language, m_Language, StringComparison.OrdinalIgnoreCase))
                    return mapping;
                if (String.IsNullOrEmpty(mapping.Language) && common == null)
                    common = mapping;
            }
            return common;
        }

        public void Save()
        {
            m_MappingCollection.Write(m_FileName);
        }
    }
}
