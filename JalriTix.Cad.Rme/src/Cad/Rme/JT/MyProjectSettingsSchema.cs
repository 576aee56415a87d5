/*
 * Returns the extensible-storage schema for a GUID, or builds one whose name and single string
 * field both use schemaName. When a schema already exists under the GUID, schemaName is ignored
 * and that schema is returned.
 */
using System;
using Autodesk.Revit.DB.ExtensibleStorage;
namespace JalriTix.Cad.Rme.JT
{
    public static class MyProjectSettingsSchema
    {
        /// <summary>
        /// Returns/Create schema 
        /// </summary>
        /// <param name="schemaGuid">Guid lookup</param>
        /// <returns>Schema for GUID</returns>
        public static Schema GetSchema(Guid schemaGuid, string schemaName)
        {
            Schema schema = Schema.Lookup(schemaGuid);

            if (null == schema)
            {
                SchemaBuilder schemaBuilder = new SchemaBuilder(schemaGuid);
                schemaBuilder.SetSchemaName(schemaName);
                schemaBuilder.AddSimpleField(schemaName, typeof(string));
                return schemaBuilder.Finish();
            }
            return schema;
        }
    }
}
