/*
 * Returns the extensible-storage schema registered under a GUID, or builds one named
 * DataStorageUniqueId with a single Guid field Id when none exists, so later calls with the same
 * GUID reuse it.
 */
using System;
using Autodesk.Revit.DB.ExtensibleStorage;
namespace JalriTix.Cad.Rme.JT
{
    public static class DataStorageUniqueIdSchema
    {
        /// <summary>
        /// Returns/Create schema 
        /// </summary>
        /// <param name="schemaGuid">Guid lookup</param>
        /// <returns>Schema for GUID</returns>
        public static Schema GetSchema(Guid schemaGuid)
        {
            Schema schema = Schema.Lookup(schemaGuid);

            if (null == schema)
            {
                SchemaBuilder schemaBuilder = new SchemaBuilder(schemaGuid);
                schemaBuilder.SetSchemaName("DataStorageUniqueId");
                schemaBuilder.AddSimpleField("Id", typeof(Guid));
                return schemaBuilder.Finish();
            }
            return schema;
        }
    }
}
