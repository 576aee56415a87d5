/*
 * Fixed names and GUIDs for two extensible-storage settings sets, one per class: a schema name, a
 * schema GUID, a data-storage schema GUID and a data-storage id. Schemas are found by GUID through
 * Schema.Lookup, so changing a GUID here makes the lookup miss the schema already stored under the
 * old one.
 */
using System;
namespace JalriTix.Cad.Rme.JT
{
    public static class PfVManagerXStorageIds
    {
        public static readonly string ProjectSettingsSchemaName = "MyProjectSettings";
        public static readonly Guid ProjectSettingsSchemaGuid = new Guid("{7A45581D-AB9B-44F2-9D03-5037277AAE53}");
        public static readonly Guid DataStorageSchemaGuid = new Guid("{E6980253-6059-4F76-A484-A4BE6E225BFD}");
        public static readonly Guid ProjectSettingDataStorageId = new Guid("{D8D217D0-96DF-4FF7-A8D3-080CD3317ACB}");
    }
    public static class HangersXStorageIds
    {
        public static readonly string ProjectSettingsSchemaName = "HangerFamilyConfigs";
        public static readonly Guid ProjectSettingsSchemaGuid = new Guid("{AD0ECAA7-687B-40A0-B41B-70FA46A99DFF}");
        public static readonly Guid DataStorageSchemaGuid = new Guid("{E6766242-60A0-4FA6-850E-F1959EFDAFD5}");
        public static readonly Guid ProjectSettingDataStorageId = new Guid("{782F2A8A-AF31-4FFD-8FD4-0BDFCF63BF00}");
    }
}
