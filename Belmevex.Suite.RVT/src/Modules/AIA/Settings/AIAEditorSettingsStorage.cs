/*
 * Keeps AIA editor project settings in Revit extensible storage in two ways.
 * AIAEditorSettingsStorage passes a fixed schema name and GUIDs to the XStorageSettings base and
 * guarantees a non-null Value. AIARvtSettingsManager holds an AIAProjectSettings in memory and
 * writes three of its strings to a DataStorage element. That element also carries an entity with a
 * fixed id GUID, by which SaveSettings finds it again. All document access goes through
 * DataHolder.uiApplication's active document, so the view-activation handler must have stored the
 * application first.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using JalriTix.AIA.Editor.Lib.Interfaces.Storage;
using JalriTix.Rvt.AIA.Editor.Interfaces;
using Belmevex.Suite.RVT.Modules.AIA.DataHold;
using Belmevex.Suite.RVT.Storage.XStorage;
using Autodesk.Revit.UI;

namespace Belmevex.Suite.RVT.Modules.AIA.Settings
{
    public class AIAEditorSettingsStorage : XStorageSettings<AIAProjectSettings>
    {
        public static string StorageSettingsSchemaName { get { return "AIAEditorSettings"; } }
        /// <summary>
        /// Each access builds a new Guid from the same literal, so the value never changes.
        /// </summary>
        public static Guid StorageSettingsSchemaGuid { get { return new Guid("38E73911-48B1-4044-A2ED-D00989B03ECF"); } }
        public static Guid DataStorageSchemaGuid { get { return new Guid("D1EB2646-A24E-4B07-9FAE-A6CFBF56B0B2"); } }
        public static Guid ProjectSettingDataStorageId { get { return new Guid("F9359AAD-3F40-46FD-A8A9-15CFE064EC4B"); } }

        public AIAEditorSettingsStorage() :
             base(StorageSettingsSchemaName, StorageSettingsSchemaGuid, DataStorageSchemaGuid, ProjectSettingDataStorageId)
        {
            // Whatever the base constructor loaded, Value is never null after construction.
            if (Value == null)
            {
                Value = new AIAProjectSettings();
            }
        }
    }

    public class AIARvtSettingsManager : IGuidelineSettingsManager
    {
        /// <summary>
        /// Field names must match those used in GetSchema and GetUniqueIDSchema, because Entity Get
        /// and Set look fields up by name.
        /// </summary>
        private static string idRvt = "Id";
        
        private static string settingsClassName = "AIAProjectSettings";

        private static string aiafile = "AIAFile";

        private static string aiasharedfile = "AIASharedParamFile";

        private static string aiaclassification = "AIAClassifyProperty";

        private static string aiaisinitbyid = "IsIdentifiedById";

        /// <summary>
        /// Revit treats a schema built under a GUID as fixed, so changing its fields requires a new
        /// GUID.
        /// </summary>
        private static readonly Guid schemaGuid = new Guid("{5BD90C41-C41D-422B-A3B8-EE83A704C76F}");

        private static readonly Guid schemaUniqueGuid = new Guid("{44EF4A0C-079E-4EAF-8FDD-C05A400773D6}");

        /// <summary>
        /// Written into the id entity to tag the settings DataStorage; GetSettingsDataStorage
        /// matches on it.
        /// </summary>
        private readonly Guid settingDsId = new Guid("{23237A9F-718C-47C6-89E0-B908D7866519}");

        private AIAProjectSettings settings;

        /// <summary>
        /// Gets or sets the guideline XML file.
        /// </summary>
        /// <value>The guideline file.</value>
        public string GuidelineFile { get { return this.settings.AIAFile; } set { this.settings.AIAFile = value; } }

        /// <summary>
        /// Gets or sets the Shared parameter file used by AIA.
        /// </summary>
        /// <value>The shared parameter file.</value>
        public string SharedParameterFile { get { return this.settings.AIASharedParamFile; } set { this.settings.AIASharedParamFile = value; } }

        /// <summary>
        /// Gets or sets the Operators classification Shared parameter.
        /// </summary>
        /// <value>The classification parameter.</value>
        public string ClassificationParameter { get { return this.settings.AIAClassifyProperty; } set { this.settings.AIAClassifyProperty = value; } }

        public bool IsIdentifiedById { get { return this.settings.IsIdentifiedById; } set { this.settings.IsIdentifiedById = value; } }

        internal AIARvtSettingsManager()
        {
            settings = new AIAProjectSettings();
        }

        public void SaveSettings()
        {
            // First finds or creates the tagged element, in its own committed transaction because
            // DataStorage.Create needs one; the second transaction writes both entities.
            DataStorage dataStorage = this.GetSettingsDataStorage(DataHolder.uiApplication.ActiveUIDocument.Document);

            if (dataStorage == null)
            {
                using (Transaction createSetting = new Transaction(DataHolder.uiApplication.ActiveUIDocument.Document, "AIA.Editor - Create settings"))
                {
                    createSetting.Start();

                    dataStorage = DataStorage.Create(DataHolder.uiApplication.ActiveUIDocument.Document);

                    createSetting.Commit();
                }
            }

            using (Transaction trans = new Transaction(DataHolder.uiApplication.ActiveUIDocument.Document, "AIA.Editor - Write settings"))
            {
                trans.Start();

                // The entities are built fresh on each save, and SetEntity replaces an existing
                // entity of the same schema on the element, so old values are overwritten.
                Entity settingsEntity = new Entity(GetSchema());

                settingsEntity.Set<string>(aiafile, this.settings.AIAFile);
                settingsEntity.Set<string>(aiasharedfile, this.settings.AIASharedParamFile);
                settingsEntity.Set<string>(aiaclassification, this.settings.AIAClassifyProperty);

                Entity uniqueIdEntity = new Entity(GetUniqueIDSchema());

                uniqueIdEntity.Set<Guid>(idRvt, this.settingDsId);

                dataStorage.SetEntity(uniqueIdEntity);

                dataStorage.SetEntity(settingsEntity);

                trans.Commit();
            }

            // Tells other AIA code through DataHolder that the stored settings changed.
            DataHolder.DocHasChanged = true;
        }

        public void LoadSettings()
        {
            // With no valid entity, the in-memory values stay as they were.
            if (this.CheckSettings())
            {
                Entity settingsEntity = this.GetSettingsEntity();

                this.settings.AIAFile = settingsEntity.Get<string>(aiafile);
                this.settings.AIASharedParamFile = settingsEntity.Get<string>(aiasharedfile);
                this.settings.AIAClassifyProperty = settingsEntity.Get<string>(aiaclassification);
            }
        }

        public bool CheckSettings()
        {
            bool returnValue = false;
            // False when no DataStorage in the active document carries a valid settings entity.
            var entity = this.GetSettingsEntity();
            if (entity != null)
            {
                if (entity.IsValid())
                {
                    returnValue = true;
                }
            }

            return returnValue;
        }

        private DataStorage GetSettingsDataStorage(Document doc)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);

            foreach (DataStorage dataStorage in collector.OfClass(typeof(DataStorage)))
            {
                // GetEntity returns an invalid Entity, not null, when the element has none of this
                // schema, so IsValid is checked before reading the id.
                Entity idEntity = dataStorage.GetEntity(GetUniqueIDSchema());
                if (idEntity.IsValid())
                {
                    if (idEntity.Get<Guid>(idRvt).Equals(this.settingDsId))
                    {
                        return dataStorage;
                    }
                }
            }

            return null;
        }

        private Entity GetSettingsEntity()
        {
            FilteredElementCollector collector = new FilteredElementCollector(DataHolder.uiApplication.ActiveUIDocument.Document);

            // Unlike GetSettingsDataStorage, this ignores the id tag: the first DataStorage with a
            // valid settings entity wins, and null is returned when none has one.
            foreach (DataStorage settingsDataStorage in collector.OfClass(typeof(DataStorage)))
            {
                Entity entity = settingsDataStorage.GetEntity(GetSchema());

                if (entity.IsValid())
                {
                    return entity;
                }
            }

            return null;
        }

        public static Schema GetSchema()
        {
            // Lookup finds a schema already known in this Revit session, e.g. from an earlier call
            // or a loaded document; otherwise one is built with three string fields.
            Schema schema = Schema.Lookup(schemaGuid);

            if (schema != null)
            {
                return schema;
            }
            else
            {
                SchemaBuilder schemaBuilder = new SchemaBuilder(schemaGuid);

                schemaBuilder.SetSchemaName(settingsClassName);
                schemaBuilder.AddSimpleField(aiafile, typeof(string));
                schemaBuilder.AddSimpleField(aiasharedfile, typeof(string));
                schemaBuilder.AddSimpleField(aiaclassification, typeof(string));

                return schemaBuilder.Finish();
            }
        }

        public static Schema GetUniqueIDSchema()
        {
            Schema schema = Schema.Lookup(schemaUniqueGuid);

            if (schema != null)
            {
                return schema;
            }
            else
            {
                // Same pattern, with a single Guid field named Id.
                SchemaBuilder schemaBuilder = new SchemaBuilder(schemaUniqueGuid);

                schemaBuilder.SetSchemaName("DataStorageUniqueId");
                schemaBuilder.AddSimpleField(idRvt, typeof(Guid));

                return schemaBuilder.Finish();
            }
        }
    }
}
