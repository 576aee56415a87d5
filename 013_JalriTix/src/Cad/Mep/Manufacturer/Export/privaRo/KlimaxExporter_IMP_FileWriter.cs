using System.Collections;
using System.Configuration;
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
        /// Private and never assigned here; they stay null unless code inside this class sets them.
        /// </summary>
        private JalriTix.ConfigManager.Manager m_ConfigManager;
        private System.Configuration.Configuration m_Configuration;
        private ManufacturerMappingCollection m_MappingCollection;
        private MEPMemberCollection m_MepMemberCollection;
        private ManufacturerMappingManager m_MappingManager;
    }
}
