using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using LicenseManagement.Neo4j.DtoModel;
using Newtonsoft.Json;

namespace LicenseManagement.ApiClient
{
    /// <summary>
    /// Owns the HttpClient; the licence server's address is the appSetting LicenseServerUrl in the
    /// .config beside this assembly (LicenseManagement.ApiClient.dll.config).
    /// </summary>
    public class ApiClientBase
    {
        public const string SERVER_URL_SETTING = "LicenseServerUrl";

        protected internal HttpClient Client { get; }

        protected ApiClientBase(string baseUrl)
        {
            // The trailing slash lets relative addresses such as "NetworkLicense" resolve under it.
            Client = new HttpClient { BaseAddress = new Uri(baseUrl.TrimEnd('/') + "/") };
        }

        protected static string ReadServerUrl()
        {
            var settings = ConfigurationManager.OpenExeConfiguration(typeof(ApiClientBase).Assembly.Location).AppSettings.Settings;
            return settings[SERVER_URL_SETTING]?.Value;
        }
    }

    public partial class ApiClient
    {
        public ApiClient() : this(ReadServerUrl())
        {
        }

        public ApiClient(string baseUrl) : base(baseUrl)
        {
            BaseUrl = baseUrl.TrimEnd('/');
        }

        /// <summary>
        /// Gives held licences back to the server; true when it took them.
        /// </summary>
        public async Task<bool> ReturnLicensesAsync(List<LicenseDto> licenses, string apiKey)
        {
            string url = $"{_baseUrl}/Computer/ReturnLicenses?apiKey={apiKey ?? ""}";
            var content = new StringContent(JsonConvert.SerializeObject(licenses), Encoding.UTF8, "application/json");
            using (HttpResponseMessage response = await this.Client.PostAsync(url, content).ConfigureAwait(false))
            {
                return response.IsSuccessStatusCode;
            }
        }
    }

    /// <summary>
    /// Licences of one fetch, with the server's "ExceptionMessage" header values.
    /// </summary>
    public class LicenseResult
    {
        public List<LicenseDto> Licenses { get; set; } = new List<LicenseDto>();
        public List<string> Messages { get; set; } = new List<string>();
    }

    /// <summary>
    /// A network licence bought under an activation code, and the machine it is placed on.
    /// </summary>
    public class NetworkLicenseDto : BaseDto
    {
        public string ModuleIdentifier { get; set; }
        public string ActivationCode { get; set; }
        public string MachineIdentifier { get; set; }
    }

    /// <summary>
    /// Machines and the module identifiers they are to hold.
    /// </summary>
    public class SyncNetworkLicensesModel
    {
        public List<MachineDto> Machines { get; set; }
        public List<string> ModuleIdentifiers { get; set; }
    }
}
