using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Belmevex.Suite.RVT.Modules.Prefab.Calc.Storage;

namespace Belmevex.Suite.RVT.Modules.Prefab.Base
{
    /// <summary>
    /// The project's calculation configurations: a string map in the CalculationConfigurations
    /// schema on a DataStorage element of the document.
    /// </summary>
    public static class ProjectSettingsStorage
    {
        /// <summary>
        /// Null when no DataStorage of the document holds the schema.
        /// </summary>
        public static ConfigStorage ReadSettings(Document doc)
        {
            Entity entity = GetEntity(doc, out _);
            if (entity == null)
            {
                return null;
            }

            return new ConfigStorage { StorageDictionary = entity.Get<IDictionary<string, string>>(FieldName) };
        }

        /// <summary>
        /// Adds or replaces the given keys in the stored map; the caller has a transaction open.
        /// </summary>
        public static void AddSettingsToStorage(Document doc, IDictionary<string, string> settings)
        {
            Schema schema = CalculationConfigSchema.GetSchema();
            Entity entity = GetEntity(doc, out DataStorage dataStorage);
            IDictionary<string, string> stored = new Dictionary<string, string>();
            if (entity == null)
            {
                dataStorage = DataStorage.Create(doc);
                entity = new Entity(schema);
            }
            else
            {
                stored = new Dictionary<string, string>(entity.Get<IDictionary<string, string>>(FieldName));
            }

            foreach (var setting in settings)
            {
                stored[setting.Key] = setting.Value;
            }

            entity.Set<IDictionary<string, string>>(FieldName, stored);
            dataStorage.SetEntity(entity);
        }

        private const string FieldName = "CalculationConfigurations";

        private static Entity GetEntity(Document doc, out DataStorage storage)
        {
            Schema schema = CalculationConfigSchema.GetSchema();
            foreach (DataStorage dataStorage in new FilteredElementCollector(doc).OfClass(typeof(DataStorage)))
            {
                Entity entity = dataStorage.GetEntity(schema);
                if (entity != null && entity.IsValid())
                {
                    storage = dataStorage;
                    return entity;
                }
            }

            storage = null;
            return null;
        }
    }
}
