using System.IO;
using System.Net;

namespace JalriTix.Cad.Mep.Manufacturer.Export
{
    /// <summary>
    /// Fetches the current built-in mapping table from the address in the privaRo settings.
    /// </summary>
    public class MappingDownloader
    {
        /// <summary>
        /// The table is checked before it replaces the built-in one, so a broken download leaves
        /// the old table in place.
        /// </summary>
        public void UpdateMapping(System.Configuration.Configuration configuration)
        {
            string fileName = ExportManager.GetFilePath(configuration, "privaRoBuiltInMappingFile");
            string download = fileName + ".download";
            using (WebClient client = new WebClient())
            {
                client.DownloadFile(configuration.AppSettings.Settings["privaRoMappingUrl"].Value, download);
            }
            ManufacturerMappingCollection.Read(download);
            File.Copy(download, fileName, true);
            File.Delete(download);
        }
    }
}
