using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Belmevex.Suite.RVT.Modules.Prefab.Calc.Storage;

namespace Belmevex.Suite.RVT.Modules.Prefab.Base
{
    /// <summary>
    /// Keeps the calc settings as the map field of CalculationConfigSchema on a DataStorage element
    /// of the project.
    /// </summary>
    public static class ProjectSettingsStorage
    {
        private const string fieldName = "CalculationConfigurations";

        /// <summary>
        /// Returns null when no element of the project holds the settings.
        /// </summary>
        public static ConfigStorage ReadSettings(Document doc)
        {
            DataStorage dataStorage = GetSettingsDataStorage(doc);
            if (dataStorage == null)
            {
                return null;
            }

            Entity entity = dataStorage.GetEntity(CalculationConfigSchema.GetSchema());
            return new ConfigStorage
            {
                StorageDictionary = entity.Get<IDictionary<string, string>>(fieldName)
            };
        }

        /// <summary>
        /// Adds the entries to the stored map, replacing those under the same keys. The caller must
        /// have a transaction open.
        /// </summary>
        public static void AddSettingsToStorage(Document doc, IDictionary<string, string> settings)
        {
            Schema schema = CalculationConfigSchema.GetSchema();
            DataStorage dataStorage = GetSettingsDataStorage(doc) ?? DataStorage.Create(doc);

            Entity entity = dataStorage.GetEntity(schema);
            IDictionary<string, string> stored = entity.IsValid()
                ? entity.Get<IDictionary<string, string>>(fieldName)
                : new Dictionary<string, string>();
            if (!entity.IsValid())
            {
                entity = new Entity(schema);
            }

            foreach (KeyValuePair<string, string> setting in settings)
            {
                stored[setting.Key] = setting.Value;
            }

            entity.Set(fieldName, stored);
            dataStorage.SetEntity(entity);
        }

        private static DataStorage GetSettingsDataStorage(Document doc)
        {
            ExtensibleStorageFilter filter = new ExtensibleStorageFilter(CalculationConfigSchema.schemaGuid);
            foreach (DataStorage dataStorage in new FilteredElementCollector(doc).OfClass(typeof(DataStorage)).WherePasses(filter))
            {
                return dataStorage;
            }

            return null;
        }
    }
}
