/*
 * Maps each collected MEP member to a privaRo part. It writes the mapped members as
 * semicolon-separated IMP rows through the IMP writer, as a serialized privaRo project, or both,
 * and it can read that XML project back. The constructor opens the library's configuration, whose
 * settings name the files, the web sites and the two insulation field names. WriteExport first
 * sets Mapping and Mapped on every member. CreateProject and the IMP writer then use only members
 * marked mapped, so that pass has to run before them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Configuration;
using System.Xml.Serialization;
using JalriTix.LogManager;
using JalriTix.Cad.Mep.Manufacturer.Export.privaRo;

namespace JalriTix.Cad.Mep.Manufacturer.Export
{
    public class ExportManager
    {
        /// <summary>
        /// Reads the privaRo settings from the library's configuration file.
        /// </summary>
        public ExportManager()
        {
            m_MepMemberCollection = new MEPMemberCollection();
            m_ConfigManager = new JalriTix.ConfigManager.Manager(typeof(ExportManager).Assembly, true);
            m_Configuration = m_ConfigManager.MyConfiguration;
            // These names are static, so they apply to every member object and each new
            // ExportManager overwrites them; a missing setting leaves them null, which turns off
            // the isolation output.
            MEPMemberCollectionObject.InsulationThicknessName = GetSetting("privaRoInsulationThicknessName");
            MEPMemberCollectionObject.InsulationTypeName = GetSetting("privaRoInsulationTypeName");
        }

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
        /// Opened by the constructor: the .config file beside this library.
        /// </summary>
        private JalriTix.ConfigManager.Manager m_ConfigManager;
        /// <summary>
        /// The opened configuration; it is passed on to the IMP writer and to GetFilePath to find
        /// the output file names.
        /// </summary>
        private System.Configuration.Configuration m_Configuration;
        #endregion

        #region Configuration handling for the mapping table

        /// <summary>
        /// The built-in mapping table must be set before WriteExport, which uses it without a null
        /// check; its Unit is passed to every parameter conversion.
        /// </summary>
        private ManufacturerMappingManager m_MappingBuiltIn;
        public ManufacturerMappingManager MappingBuiltIn
        {
            get { return m_MappingBuiltIn; }
            set { m_MappingBuiltIn = value; }
        }

        /// <summary>
        /// Optional user table; when it is null only the built-in table is searched.
        /// </summary>
        private ManufacturerMappingManager m_MappingUser;
        public ManufacturerMappingManager MappingUser
        {
            get { return m_MappingUser; }
            set { m_MappingUser = value; }
        }

        #endregion

        #region Export and import

        /// <summary>
        /// Maps every member, the user table before the built-in one, logs the members that have
        /// no mapping and writes the mapped ones to the privaRo IMP file, XML file or both.
        /// </summary>
        public void WriteExport(FileFormat format, SourceManufacturerEnum source, ref LogDLG log)
        {
            foreach (MEPMemberCollectionObject member in m_MepMemberCollection.MyMEPExportObjects)
            {
                // The user table wins: for a part that both tables map, the user row is kept. The
                // built-in table is asked only when the user table is null or returns no row.
                member.Mapping = (m_MappingUser == null ? null : m_MappingUser.FindMapping(member, source)) ?? m_MappingBuiltIn.FindMapping(member, source);
                member.Mapped = member.Mapping != null;
                member.Message = member.Mapped
                    ? String.Format("Part \"{0}\" mapped to privaRo part {1}", member.PartUniqueID, member.Mapping.PrivaRoID)
                    : String.Format("No privaRo mapping found for part \"{0}\"", member.PartUniqueID);
                // Only unmapped members reach the log, as warnings carrying the member's handle.
                if (!member.Mapped)
                {
                    log.AddLogEntry(member.Message, LogLevel.Warning, member.Handle);
                }
            }

            // Any format other than XML writes the IMP file and any format other than IMP writes
            // the XML, so a format that is neither writes both.
            if (format != FileFormat.XML)
            {
                new KlimaxExporter_IMP_FileWriter(m_MepMemberCollection, m_MappingBuiltIn, m_Configuration).Write();
            }
            if (format != FileFormat.IMP)
            {
                string fileName = GetFilePath(m_Configuration, "privaRoXMLFile");
                // Creates the target folder if needed; an existing folder is left as it is.
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                using (StreamWriter writer = new StreamWriter(fileName))
                {
                    new XmlSerializer(typeof(Project)).Serialize(writer, CreateProject());
                }
            }
        }

        /// <summary>
        /// Reads back the privaRo XML file with the production states of the positions; null, with
        /// a log entry, if there is none.
        /// </summary>
        public Project ReadImport(FileFormat format, ref LogDLG log)
        {
            string fileName = GetFilePath(m_Configuration, "privaRoXMLFile");
            // An IMP export has no XML to read back, so asking for IMP logs the same error as a
            // missing file.
            if (format == FileFormat.IMP || !File.Exists(fileName))
            {
                log.AddLogEntry(String.Format("No privaRo XML file to import: {0}", fileName), LogLevel.Error, null);
                return null;
            }
            using (StreamReader reader = new StreamReader(fileName))
            {
                // Malformed XML makes XmlSerializer throw InvalidOperationException, which is not
                // caught here.
                return (Project)new XmlSerializer(typeof(Project)).Deserialize(reader);
            }
        }

        /// <summary>
        /// One position per mapped member, its location fields taken from the member's data
        /// fields of the same names.
        /// </summary>
        private Project CreateProject()
        {
            Project project = new Project();
            // This one timestamp also dates each position's history entry, so they all agree.
            project.CreationDate = DateTime.Now;
            project.User = Environment.UserName;
            project.Id = Guid.NewGuid().ToString();
            project.prog = typeof(ExportManager).Assembly.GetName().Name;
            project.Positions = new List<Position>();

            // Relies on Mapped being set by WriteExport; members that were never mapped are left
            // out.
            foreach (MEPMemberCollectionObject member in m_MepMemberCollection.MyMEPExportObjects.Where(m => m.Mapped))
            {
                Position position = new Position();
                position.Name = member.Mapping.Name;
                position.PartID = member.PartUniqueID;
                position.PartShortName = member.Mapping.ShortName;
                position.privaRoID = member.Mapping.PrivaRoID;
                // Total is the count of equal combined parts the collection folded into this
                // member.
                position.QuantityField = member.Total;
                position.CadId = member.Handle;
                position.Annotation = GetField(member, Position.m_annotation);
                position.CadFile = GetField(member, Position.m_cadfile);
                position.Property = GetField(member, Position.m_property);
                position.Building = GetField(member, Position.m_building);
                position.Zone = GetField(member, Position.m_zone);
                position.Level = GetField(member, Position.m_level);
                position.Space = GetField(member, Position.m_space);
                position.Systemname = GetField(member, Position.m_systemname);
                position.SystemType = GetField(member, Position.m_systemtype);
                // Filled only after the collection's AddPositionNumber has run; otherwise it is
                // null and the attribute is omitted.
                position.LVNrField = GetField(member, MEPMemberCollection.PositionNumberField);
                position.Parameters = member.Mapping.GetParameters(member, m_MappingBuiltIn.Unit);
                position.Connections = member.Connectors.Select(c => new Connection { Number = c.Number, Device = c.Device, Height = c.Height, Width = c.Width, FitLength = c.Fitlength, Diameter = c.Diameter }).ToList();
                double thickness;
                // Isolation is written only when the thickness field name is set and its value
                // parses, in the current culture, to a positive number. For example "30" gives a
                // gauge of 30 on the outer side, while "0" or plain text gives no isolation
                // element.
                if (MEPMemberCollectionObject.InsulationThicknessName != null && Double.TryParse(GetField(member, MEPMemberCollectionObject.InsulationThicknessName), out thickness) && thickness > 0)
                {
                    position.Isolation = new Isolation { InsulationType = GetField(member, MEPMemberCollectionObject.InsulationTypeName), Gauge = thickness, InsulationSide = Isolation.insulationSide.@out };
                }
                position.ProductionHistory = new List<ProductionHistory> { new ProductionHistory { Status = ProductionHistory.orderStatus.CADexported, ExportDate = project.CreationDate } };
                project.Positions.Add(position);
            }
            // The project name is the first position's property; with no mapped members it stays
            // null.
            project.name = project.Positions.Select(p => p.Property).FirstOrDefault();
            return project;
        }

        private static string GetField(MEPMemberCollectionObject member, string name)
        {
            // A null name is skipped because SortedList rejects null keys; a missing key yields
            // null, and any other value becomes its string form.
            object value = name == null ? null : member.MEPDataFields[name];
            return value == null ? null : Convert.ToString(value);
        }

        #endregion

        #region Web sites

        public void StartUserMappingWebSite()
        {
            // Hands the configured address to the shell, which opens it with its default handler.
            Process.Start(GetSetting("privaRoUserMappingWebSite"));
        }

        public void StartHelpWebSite()
        {
            Process.Start(GetSetting("privaRoHelpWebSite"));
        }

        #endregion

        #region Settings

        private string GetSetting(string key)
        {
            KeyValueConfigurationElement setting = m_Configuration.AppSettings.Settings[key];
            return setting == null ? null : setting.Value;
        }

        /// <summary>
        /// A file named in the settings; a relative name is taken from the folder of this library
        /// (where it was installed, also when the host runs a shadow copy of it).
        /// </summary>
        internal static string GetFilePath(System.Configuration.Configuration configuration, string key)
        {
            KeyValueConfigurationElement setting = configuration.AppSettings.Settings[key];
            // Unlike GetSetting, a missing file setting is an error that names the key and the
            // config file.
            if (setting == null)
                throw new ConfigurationErrorsException(String.Format("Setting \"{0}\" is missing in {1}", key, configuration.FilePath));
            // CodeBase is a URI, and LocalPath turns it into a folder path. Path.Combine resolves
            // "out\p.xml" inside the library folder but uses an absolute setting such as
            // "C:\x\p.xml" unchanged.
            return Path.Combine(Path.GetDirectoryName(new Uri(typeof(ExportManager).Assembly.CodeBase).LocalPath), setting.Value);
        }

        #endregion
    }
}
