using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace JalriTix.Cad.Rme.JT
{
    /// <summary>
    /// One kind of project settings kept as a JSON string in the document's extensible storage: a DataStorage
    /// element marked with the kind's data-storage id, holding the string in the kind's settings schema.
    /// </summary>
    public class MyProjectSettingStorage
    {
        private readonly string _schemaName;
        private readonly Guid _schemaGuid;
        private readonly Guid _dataStorageSchemaGuid;
        private readonly Guid _dataStorageId;

        public MyProjectSettingStorage(SettingsType settingsType)
        {
            if (settingsType == SettingsType.Hangers)
            {
                _schemaName = HangersXStorageIds.ProjectSettingsSchemaName;
                _schemaGuid = HangersXStorageIds.ProjectSettingsSchemaGuid;
                _dataStorageSchemaGuid = HangersXStorageIds.DataStorageSchemaGuid;
                _dataStorageId = HangersXStorageIds.ProjectSettingDataStorageId;
            }
            else
            {
                _schemaName = PfVManagerXStorageIds.ProjectSettingsSchemaName;
                _schemaGuid = PfVManagerXStorageIds.ProjectSettingsSchemaGuid;
                _dataStorageSchemaGuid = PfVManagerXStorageIds.DataStorageSchemaGuid;
                _dataStorageId = PfVManagerXStorageIds.ProjectSettingDataStorageId;
            }
        }

        /// <summary>
        /// The stored string, or null when the document holds none.
        /// </summary>
        public string ReadSettings(Document doc)
        {
            var entity = GetDataStorage(doc)?.GetEntity(MyProjectSettingsSchema.GetSchema(_schemaGuid, _schemaName));
            return entity != null && entity.IsValid() ? entity.Get<string>(_schemaName) : null;
        }

        /// <summary>
        /// Stores the string in its own transaction, on the kind's DataStorage (created the first time).
        /// </summary>
        public void WriteSettings(Document doc, string settings)
        {
            using (var transaction = new Transaction(doc, "Write project settings"))
            {
                transaction.Start();
                var dataStorage = GetDataStorage(doc);
                if (dataStorage == null)
                {
                    dataStorage = DataStorage.Create(doc);
                    var idEntity = new Entity(DataStorageUniqueIdSchema.GetSchema(_dataStorageSchemaGuid));
                    idEntity.Set("Id", _dataStorageId);
                    dataStorage.SetEntity(idEntity);
                }
                var settingsEntity = new Entity(MyProjectSettingsSchema.GetSchema(_schemaGuid, _schemaName));
                settingsEntity.Set(_schemaName, settings);
                dataStorage.SetEntity(settingsEntity);
                transaction.Commit();
            }
        }

        private DataStorage GetDataStorage(Document doc)
        {
            var idSchema = DataStorageUniqueIdSchema.GetSchema(_dataStorageSchemaGuid);
            return new FilteredElementCollector(doc).OfClass(typeof(DataStorage)).Cast<DataStorage>()
                .FirstOrDefault(d => d.GetEntity(idSchema) is Entity e && e.IsValid() && e.Get<Guid>("Id") == _dataStorageId);
        }
    }
}
