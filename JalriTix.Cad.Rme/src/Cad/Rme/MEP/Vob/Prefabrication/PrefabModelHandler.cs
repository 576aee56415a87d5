using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace JalriTix.Cad.Rme.MEP.Vob.Prefabrication
{
    /// <summary>
    /// The prefab model beside the Excel export: the exported components as JSON.
    /// </summary>
    public static class PrefabModelHandler
    {
        public static void WritePrefabModelToJson(List<Component> components, string filePath)
        {
            File.WriteAllText(filePath, JsonConvert.SerializeObject(components, Formatting.Indented));
        }
    }
}
