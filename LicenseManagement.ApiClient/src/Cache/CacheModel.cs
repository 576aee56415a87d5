/*
 * Shape of the JSON that CacheManager encrypts into the per-user cache file.
 */
using System.Collections.Generic;
using LicenseManagement.Neo4j.DtoModel;

namespace LicenseManagement.ApiClient.Cache
{
    public class CacheModel
    {
        public string LastOpened { get; set; }
        public List<LicenseDto> Licenses { get; set; }
    }

}
