using System.Linq;
using System.Windows.Forms;
using System.Configuration;

namespace JalriTix.Cad.Mep.Manufacturer.Export
{
    /// <summary>
    /// Holds what an export run needs: the member collection, the execution mode and the built-in
    /// and user mapping tables.
    /// </summary>
    public class ExportManager
    {

        private MEPMemberCollection m_MepMemberCollection;
        /// <summary>
        /// Collection of MEPMember to create manufacturer export data
        /// </summary>
        public MEPMemberCollection MepMemberCollection
        {
            get { return m_MepMemberCollection; }
            set { m_MepMemberCollection = value; }
        }

        #region ConfigManager and participable
        /// <summary>
        /// Defaults to standard output until a caller changes it.
        /// </summary>
        private ApplicationExecutionMode m_ApplicationMode=ApplicationExecutionMode.RUN_WITH_STANDARD_OUTPUT;
        ///<summary>
        /// The way a MEP member is read from cad
        /// Processed with standard export is optimized for standard export
        /// Processed with rounteapplicationmanagerprocessing is optimized for flow route application
        ///</summary>
        public ApplicationExecutionMode ApplicationMode
        {
            get { return m_ApplicationMode; }
            set { m_ApplicationMode = value; }
        }

        /// <summary>
        /// Both stay null unless code inside this class assigns them.
        /// </summary>
        private JalriTix.ConfigManager.Manager m_ConfigManager;
        private System.Configuration.Configuration m_Configuration;
        #endregion

        #region Configuration handling for the mapping table

        /// <summary>
        /// Built-in and user mappings are separate managers; neither is created here, so both are
        /// null until set.
        /// </summary>
        private ManufacturerMappingManager m_MappingBuiltIn;
        public ManufacturerMappingManager MappingBuiltIn
        {
            get { return m_MappingBuiltIn; }
            set { m_MappingBuiltIn = value; }
        }

        private ManufacturerMappingManager m_MappingUser;
        public ManufacturerMappingManager MappingUser
        {
            get { return m_MappingUser; }
            set { m_MappingUser = value; }
        }

        #endregion
    }
}
