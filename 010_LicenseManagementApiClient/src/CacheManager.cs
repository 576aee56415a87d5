using LicenseManagement.ApiClient.Cache;
using LicenseManagement.ApiClient.Network;
using LicenseManagement.Neo4j.DtoModel;
using Belmevex.Tracker;
using DeviceId;

namespace LicenseManagement.ApiClient{
    public class CacheManager
    {
        static readonly string CACHE_FOLDER_PATH;
        /// <summary>
        /// Same file name as CacheFileName in LicenseManager; keep them in step.
        /// </summary>
        static readonly string CACHE_FILE_NAME = "AdvancedLicensing.txt";


    }
}
