/*
 * Keeps an offline copy of the licence list in one file under local application data. Save turns a
 * CacheModel into JSON, encrypts it with Windows data protection for the current user with the
 * device identifier as extra entropy, and overwrites the file. Load reverses these steps and drops
 * licences past their expiration. Both calls must get the same device identifier string, or Load
 * returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using LicenseManagement.ApiClient.Cache;
using LicenseManagement.ApiClient.Network;
using LicenseManagement.Neo4j.DtoModel;
using Belmevex.Tracker;
using DeviceId;
using Newtonsoft.Json;

namespace LicenseManagement.ApiClient{
    public class CacheManager
    {
        static readonly string CACHE_FOLDER_PATH = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LicenseManagement.ApiClient");
        static readonly string CACHE_FILE_NAME = "AdvancedLicensing.txt";

        /// <summary>
        /// Stores the fetched licences for this user, sealed with the device identifier, so the
        /// file serves on this machine only.
        /// </summary>
        internal static void Save(List<LicenseDto> licenses, string deviceIdentifier)
        {
            // The "o" format is the round-trip form, so LastOpened keeps the local offset and full
            // precision.
            var cache = new CacheModel { LastOpened = DateTime.Now.ToString("o"), Licenses = licenses };
            byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(cache));
            Directory.CreateDirectory(CACHE_FOLDER_PATH);
            File.WriteAllBytes(Path.Combine(CACHE_FOLDER_PATH, CACHE_FILE_NAME),
                ProtectedData.Protect(data, Encoding.UTF8.GetBytes(deviceIdentifier), DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// The cached licences not yet expired; none when there is no cache or it was sealed
        /// elsewhere.
        /// </summary>
        internal static List<LicenseDto> Load(string deviceIdentifier)
        {
            string path = Path.Combine(CACHE_FOLDER_PATH, CACHE_FILE_NAME);
            if (!File.Exists(path))
            {
                return new List<LicenseDto>();
            }
            byte[] data;
            try
            {
                // Unprotect throws CryptographicException when the entropy differs or another user
                // sealed the file; the catch below turns that into an empty cache.
                data = ProtectedData.Unprotect(File.ReadAllBytes(path), Encoding.UTF8.GetBytes(deviceIdentifier), DataProtectionScope.CurrentUser);
            }
            catch (CryptographicException)
            {
                return new List<LicenseDto>();
            }
            var cache = JsonConvert.DeserializeObject<CacheModel>(Encoding.UTF8.GetString(data));
            // Expiry is checked against local time at load, so a licence that was valid when saved
            // can be dropped now.
            return cache.Licenses.Where(dto => dto.ExpirationDate > DateTime.Now).ToList();
        }
    }
}
