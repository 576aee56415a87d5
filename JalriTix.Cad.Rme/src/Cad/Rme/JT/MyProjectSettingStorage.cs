/*
 * Saves and loads one settings string per document in Revit extensible storage, keyed by settings
 * type. The constructor picks the schema name, the schema guid, the id-schema guid and the storage
 * id, for Hangers or otherwise for PfVManager. GetDataStorage finds the DataStorage element whose
 * id entity holds that storage id. ReadSettings reads the string field, named like the schema,
 * from that element. WriteSettings creates the element and its id entity on first use, then
 * overwrites the string.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace JalriTix.Cad.Rme.JT
{
    /// <summary>
    /// One kind of project settings as a single string on its own DataStorage element, found again
    /// by the element's unique id entity.
    /// </summary>
    public class MyProjectSettingStorage
    {
        private readonly string schemaName;
        private readonly Guid schemaGuid;
        private readonly Guid dataStorageSchemaGuid;
        private readonly Guid dataStorageId;

        public MyProjectSettingStorage(SettingsType settingsType)
        {
            // Every value other than Hangers falls through to the PfVManager ids.
            if (settingsType == SettingsType.Hangers)
            {
                schemaName = HangersXStorageIds.ProjectSettingsSchemaName;
                schemaGuid = HangersXStorageIds.ProjectSettingsSchemaGuid;
                dataStorageSchemaGuid = HangersXStorageIds.DataStorageSchemaGuid;
                dataStorageId = HangersXStorageIds.ProjectSettingDataStorageId;
            }
            else
            {
                schemaName = PfVManagerXStorageIds.ProjectSettingsSchemaName;
                schemaGuid = PfVManagerXStorageIds.ProjectSettingsSchemaGuid;
                dataStorageSchemaGuid = PfVManagerXStorageIds.DataStorageSchemaGuid;
                dataStorageId = PfVManagerXStorageIds.ProjectSettingDataStorageId;
            }
        }

        /// <summary>
        /// Null when the document holds no settings of this kind.
        /// </summary>
        public string ReadSettings(Document doc)
        {
            Entity entity = GetDataStorage(doc)?.GetEntity(MyProjectSettingsSchema.GetSchema(schemaGuid, schemaName));
            // A storage element without a valid settings entity also reads as null.
            return entity != null && entity.IsValid() ? entity.Get<string>(schemaName) : null;
        }

        /// <summary>
        /// Writes the settings in a transaction of its own.
        /// </summary>
        public void WriteSettings(Document doc, string settings)
        {
            // Starts a transaction of its own, so it cannot be called while another transaction is
            // open on the document.
            using (Transaction tr = new Transaction(doc, "Write settings"))
            {
                tr.Start();
                DataStorage dataStorage = GetDataStorage(doc);
                if (dataStorage == null)
                {
                    // On the first write, the new element is tagged with the id entity so that
                    // later lookups find it.
                    dataStorage = DataStorage.Create(doc);
                    Entity idEntity = new Entity(DataStorageUniqueIdSchema.GetSchema(dataStorageSchemaGuid));
                    idEntity.Set("Id", dataStorageId);
                    dataStorage.SetEntity(idEntity);
                }

                Entity entity = new Entity(MyProjectSettingsSchema.GetSchema(schemaGuid, schemaName));
                entity.Set(schemaName, settings);
                // SetEntity replaces any earlier entity of the same schema, so the stored string
                // is overwritten.
                dataStorage.SetEntity(entity);
                tr.Commit();
            }
        }

        private DataStorage GetDataStorage(Document doc)
        {
            // Returns the first match; if several elements carry the same id, the later ones are
            // never read.
            foreach (DataStorage dataStorage in new FilteredElementCollector(doc).OfClass(typeof(DataStorage)))
            {
                Entity idEntity = dataStorage.GetEntity(DataStorageUniqueIdSchema.GetSchema(dataStorageSchemaGuid));
                if (idEntity != null && idEntity.IsValid() && idEntity.Get<Guid>("Id").Equals(dataStorageId))
                {
                    return dataStorage;
                }
            }

            return null;
        }
    }
}
