/*
 * Returns the extensible storage schema for calculation settings, looked up by its fixed GUID and
 * built only when the session has none. It has one map field from string keys to string values,
 * the shape ConfigStorage carries.
 */
using System;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Belmevex.Suite.RVT.Modules.Prefab.Calc.Storage
{
    public static class CalculationConfigSchema
    {
        public static Schema GetSchema()
        {
            Schema schema = Schema.Lookup(schemaGuid);

            if (schema != null)
            {
                return schema;
            }

            SchemaBuilder schemaBuilder = new SchemaBuilder(schemaGuid);

            schemaBuilder.SetSchemaName("CalculationConfigurations");
            schemaBuilder.AddMapField("CalculationConfigurations", typeof(string), typeof(string));

            return schemaBuilder.Finish();
        }

        public static readonly Guid schemaGuid = new Guid("{757754B7-83E8-4227-94CC-E2FFFB959949}");
    }
}
