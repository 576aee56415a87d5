using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using JalriTix.Cad.Mep.Manufacturer.Export.privaRo;

namespace JalriTix.Cad.Mep.Manufacturer.Export.privaRo
{
    /// <summary>
    /// Keeps rows in an untyped ArrayList, so every read must cast the element.
    /// </summary>
    public class KlimaxExporter_IMP_FileWriter
    {

        private ArrayList m_MyRows;
        public System.Collections.ArrayList MyRows
        {
            get { return m_MyRows; }
            set { m_MyRows = value; }
        }

        /// <summary>
        /// Set by the constructor; m_ConfigManager and m_MappingCollection stay null.
        /// </summary>
        private JalriTix.ConfigManager.Manager m_ConfigManager;
        private System.Configuration.Configuration m_Configuration;
        private ManufacturerMappingCollection m_MappingCollection;
        private MEPMemberCollection m_MepMemberCollection;
        private ManufacturerMappingManager m_MappingManager;

        /// <param name="mappingManager">Gives the drawing unit of the members' lengths</param>
        /// <param name="configuration">Settings naming the IMP file</param>
        public KlimaxExporter_IMP_FileWriter(MEPMemberCollection mepMemberCollection, ManufacturerMappingManager mappingManager, System.Configuration.Configuration configuration)
        {
            m_MyRows = new ArrayList();
            m_MepMemberCollection = mepMemberCollection;
            m_MappingManager = mappingManager;
            m_Configuration = configuration;
        }

        /// <summary>
        /// One row per mapped member: position number, privaRo part, quantity, short name, name,
        /// CAD id, then the privaRo parameters as name=value; the fields separated by ';'.
        /// </summary>
        public void CreateRows()
        {
            m_MyRows.Clear();
            foreach (MEPMemberCollectionObject member in m_MepMemberCollection.MyMEPExportObjects)
            {
                if (!member.Mapped)
                    continue;
                List<string> fields = new List<string> { Convert.ToString(member.MEPDataFields[MEPMemberCollection.PositionNumberField]), member.Mapping.PrivaRoID, member.Total.ToString(), member.Mapping.ShortName, member.Mapping.Name, member.Handle };
                foreach (Param param in member.Mapping.GetParameters(member, m_MappingManager.Unit))
                {
                    fields.Add(param.Name + "=" + param.Value);
                }
                m_MyRows.Add(String.Join(";", fields));
            }
        }

        /// <summary>
        /// Writes the rows to the IMP file the settings name and returns its name.
        /// </summary>
        public string Write()
        {
            CreateRows();
            string fileName = ExportManager.GetFilePath(m_Configuration, "privaRoIMPFile");
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            File.WriteAllLines(fileName, (string[])m_MyRows.ToArray(typeof(string)));
            return fileName;
        }
    }
}
