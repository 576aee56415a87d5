/*
 * Stores one settings object of type T as JSON inside extensible storage of the active Revit
 * document. SaveSettings serialises the value into a string field of a schema identified by the
 * settings GUID and name. In the same transaction it tags the owning DataStorage element with a
 * second schema whose Id field holds ProjectSettingDataStorageId. LoadSettings deserialises the
 * first valid settings entity it finds, and Exists reports whether one is present. Each schema is
 * looked up by GUID and built only when it is not yet registered.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using JalriTix.AIA.Editor.Lib.Interfaces.Storage;
using Belmevex.Suite.RVT.Modules.AIA.DataHold;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Linq;

namespace Belmevex.Suite.RVT.Storage.XStorage
{
    public class XStorageSettings<T> : IXStorage<T>
    {
        private string StorageSettingsSchemaName;
        private Guid StorageSettingsSchemaGuid;
        private Guid DataStorageSchemaGuid;
        private Guid ProjectSettingDataStorageId;

        /// <summary>
        /// Holds the last value deserialised by LoadSettings; SaveSettings does not update it.
        /// </summary>
        public T Value { get; set; }

        /// <summary>
        /// The settings schema GUID and name, where the name also serves as the JSON field name,
        /// the tag schema GUID and the Id value written into the tag together identify the storage;
        /// instances built with the same four values read and write the same data.
        /// </summary>
        public XStorageSettings( string storageSettingsSchemaName, Guid storageSettingsSchemaGuid, Guid dataStorageSchemaGuid, Guid projectSettingDataStorageId)
        {
            StorageSettingsSchemaName = storageSettingsSchemaName;
            StorageSettingsSchemaGuid = storageSettingsSchemaGuid;
            DataStorageSchemaGuid = dataStorageSchemaGuid;
            ProjectSettingDataStorageId = projectSettingDataStorageId;
        }
        public T LoadSettings()
        {
            // Every operation works on the document that is active at call time.
            Document doc = DataHolder.uiApplication.ActiveUIDocument.Document;
            var entity = this.GetSettingsEntity(doc);
            // SettingsExist repeats the lookup, so when no valid entity exists the method returns
            // default(T) before entity is used.
            if (!this.SettingsExist(doc))
            {
                return default(T);
            }
            // The field name equals the schema name, matching how MyProjectSettingsSchema builds
            // the schema.
            string jsonConfigs = entity.Get<string>(this.StorageSettingsSchemaName);

            if (string.IsNullOrWhiteSpace(jsonConfigs))
            {
                Log.Warning("Could not get settings");
                return default(T);
            }

            // Malformed JSON makes JsonConvert throw, and the exception reaches the caller without
            // Value being changed.
            T settings = JsonConvert.DeserializeObject<T>(jsonConfigs);
            Value = settings;

            return Value;
        }

        public void SaveSettings(T settings)
        {
            Document doc = DataHolder.uiApplication.ActiveUIDocument.Document;

            // Revit allows DataStorage.Create and SetEntity only inside an open transaction, so
            // every write happens between Start and Commit.
            using (Transaction tr = new Transaction(doc, "Write settings"))
            {
                tr.Start();

                DataStorage settingsDataStorage = GetSettingsDataStorage(doc);

                // A new DataStorage element is created when no element carries the matching Id
                // tag, or when the document holds no valid settings entity at all.
                if (settingsDataStorage == null ||  !SettingsExist(doc))
                {
                    settingsDataStorage = DataStorage.Create(doc);
                }
                Entity settingsEntity = new Entity(MyProjectSettingsSchema.GetSchema(StorageSettingsSchemaGuid, StorageSettingsSchemaName));
                settingsEntity.Set(StorageSettingsSchemaName, JsonConvert.SerializeObject(settings));

                // SetEntity replaces any existing entity of the same schema on the element, so
                // repeated saves to the same element overwrite instead of adding.
                Entity dataStorageUniqueIdEntity = new Entity(DataStorageUniqueIdSchema.GetSchema(DataStorageSchemaGuid));
                dataStorageUniqueIdEntity.Set("Id", ProjectSettingDataStorageId);
                settingsDataStorage.SetEntity(dataStorageUniqueIdEntity);
                settingsDataStorage.SetEntity(settingsEntity);

                tr.Commit();
            }
        }

        public bool Exists()
        {
            Document doc = DataHolder.uiApplication.ActiveUIDocument.Document;
            return SettingsExist(doc);
        }

        /// <summary>
        /// Relies on GetSettingsEntity returning null when nothing matches.
        /// </summary>
        private bool SettingsExist(Document doc)
        {
            bool exists = false;

            Entity jsonSettingsEntity = this.GetSettingsEntity(doc);
            if (jsonSettingsEntity != null && jsonSettingsEntity.IsValid())
            {
                exists = true;
            }

            return exists;
        }

        /// <summary>
        /// Returns the first DataStorage element whose Id tag equals ProjectSettingDataStorageId,
        /// or null if none carries it.
        /// </summary>
        private DataStorage GetSettingsDataStorage(Document doc)
        {
            var dataStorageCollector = new FilteredElementCollector(doc);
            foreach (DataStorage dataStorage in dataStorageCollector.OfClass(typeof(DataStorage)))
            {
                var dataStorageEntity = dataStorage.GetEntity(DataStorageUniqueIdSchema.GetSchema(DataStorageSchemaGuid));
                if (dataStorageEntity.IsValid())
                {
                    if (dataStorageEntity.Get<Guid>("Id").Equals(this.ProjectSettingDataStorageId))
                    {
                        return dataStorage;
                    }
                }
            }

            return default(DataStorage);
        }

        /// <summary>
        /// ExtensibleStorageFilter limits the scan to elements that hold an entity of the settings
        /// schema. If several elements match, only the first valid one in collector order is read.
        /// </summary>
        private Entity GetSettingsEntity(Document doc)
        {
            var dataStorageCollector = new FilteredElementCollector(doc);
            var filter = new ExtensibleStorageFilter(this.StorageSettingsSchemaGuid);
            foreach (DataStorage dataStorage in dataStorageCollector.OfClass(typeof(DataStorage)).WherePasses(filter))
            {
                var jsonSettingsEntity = dataStorage.GetEntity(MyProjectSettingsSchema.GetSchema(this.StorageSettingsSchemaGuid, this.StorageSettingsSchemaName));
                if (jsonSettingsEntity.IsValid())
                {
                    return jsonSettingsEntity;
                }
            }

            return default(Entity);
        }
        private static class DataStorageUniqueIdSchema
        {
            public static Schema GetSchema(Guid schemaGuid)
            {
                // Schema.Lookup finds a schema already registered in the session, so the builder
                // runs only once per GUID.
                Schema getschema = Schema.Lookup(schemaGuid);
                if (getschema != null)
                {
                    return getschema;
                }
                SchemaBuilder schemaBuilder = new SchemaBuilder(schemaGuid);
                schemaBuilder.SetSchemaName("DataStorageUniqueId");
                schemaBuilder.AddSimpleField("Id", typeof(Guid));
                return schemaBuilder.Finish();
            }
        }
        private static class MyProjectSettingsSchema
        {
            public static Schema GetSchema(Guid schemaGuid, string schemaName)
            {
                // Once a GUID is registered, later calls return that schema even if a different
                // name is passed, so the name used first stays in effect.
                Schema getschema = Schema.Lookup(schemaGuid);
                if (getschema != null)
                {
                    return getschema;
                }
                SchemaBuilder schemaBuilder = new SchemaBuilder(schemaGuid);
                schemaBuilder.SetSchemaName(schemaName);
                schemaBuilder.AddSimpleField(schemaName, typeof(string));
                return schemaBuilder.Finish();
            }
        }
        private class MyProjectSettings
        {
            public string Configs { get; set; }
        }
    }
}
