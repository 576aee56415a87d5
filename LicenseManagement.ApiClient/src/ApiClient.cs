using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using LicenseManagement.Neo4j.DtoModel;
using Newtonsoft.Json.Linq;
namespace LicenseManagement.ApiClient
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NSwag", "13.13.2.0 (NJsonSchema v10.5.2.0 (Newtonsoft.Json v11.0.0.0))")]
    public partial class ApiClient : ApiClientBase
    {
        private string _baseUrl;
        private System.Net.Http.HttpClient _httpClient;
        private System.Lazy<Newtonsoft.Json.JsonSerializerSettings> _settings;
        private bool _disposeHandler;
        public string BaseUrl
        {
            get { return _baseUrl; }
            set { _baseUrl = value; }
        }

        /// <summary>The JsonSerializerSettings used to serialize and deserialize.</summary>
        protected Newtonsoft.Json.JsonSerializerSettings JsonSerializerSettings => _settings.Value;

        /// <summary>Gets or sets a value indicating whether the response stream should be read as string.</summary>
        /// <remarks>Set this to true to read the response stream as string and store it in the "Response" property of ApiException's and ApiException&lt;TResult&gt;'s. Note that when set to true, you have to free up resources by calling "Dispose()" or by using the using statement. If this property is set to false, you don't have to dispose anything.</remarks>
        public bool ReadResponseAsString { get; set; }

        protected struct ObjectResponseResult<T>
        {
            public ObjectResponseResult(T responseObject, string responseText)
            {
                Object = responseObject;
                Text = responseText;
            }

            public T Object { get; }

            public string Text { get; }
        }

        public bool IsSerializable(Type type)
        {
            return type.IsDefined(typeof(DataContractAttribute));
        }

        public bool IsDataContractSerializable(Type type)
        {
            return type.IsDefined(typeof(DataContractAttribute));

        }

        public string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public async Task<LicenseResult> TryFetchLicensesAsync(string moduleIdentifier, string apiKey)
        {
            if (apiKey == null)
            {
                apiKey = "";
            }
            string url = $"{_baseUrl}/Computer/TryFetchLicenses/{moduleIdentifier}?apiKey={apiKey}";
            using (HttpResponseMessage response = await this.Client.GetAsync(url).ConfigureAwait(false))
            {
                string responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);                
                var result = JsonConvert.DeserializeObject<LicenseDto[]>(responseText);
                List<LicenseDto> licenseDtos = new List<LicenseDto>();
                foreach (var dto in result)
                {
                    if (dto.ExpirationDate > DateTime.Now)
                    {
                        licenseDtos.Add(dto);
                    }
                }
                LicenseResult licenseResult = new LicenseResult();
                if (response.Headers.TryGetValues("ExceptionMessage", out var exceptionValues))
                {
                    licenseResult.Messages.AddRange(exceptionValues);
                }
                licenseResult.Licenses = licenseDtos;
                return licenseResult;
                
            }
        }

        public async Task<List<LicenseDto>> FetchLicensesAsync(string apiKey)
        {
            if (apiKey == null)
            {
                apiKey = "";
            }
            string url = $"{_baseUrl}/Computer/FetchLicenses?apiKey={apiKey}";
            using (HttpResponseMessage response = await this.Client.GetAsync(url).ConfigureAwait(false))
            {
                string responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                var result = JsonConvert.DeserializeObject<LicenseDto[]>(responseText);
                List<LicenseDto> licenseDtos = new List<LicenseDto>();
                
                foreach (var dto in result)
                {
                    if (dto.ExpirationDate > DateTime.Now)
                    {
                        licenseDtos.Add(dto);
                    }
                }
                return licenseDtos;

            }
        }

        public async Task<List<List<LicenseDto>>> FetchLicensesByUserAsync(string apiKey)
        {
            if (apiKey == null)
            {
                apiKey = "";
            }
            string url = $"{_baseUrl}/Applications/Licenses?apiKey={apiKey}";
            using (HttpResponseMessage response = await this.Client.GetAsync(url).ConfigureAwait(false))
            {
                string responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                                
                var result = JsonConvert.DeserializeObject<List<List<LicenseDto>>>(responseText);

                List<List<LicenseDto>> licenseDtos = new List<List<LicenseDto>>();                
                foreach (var dtos in result)
                {
                    List<LicenseDto> newList = new List<LicenseDto>();
                    foreach (var dto in dtos)
                    {
                        if (dto.ExpirationDate > DateTime.Now)
                        {
                            newList.Add(dto);
                        }
                    }
                    licenseDtos.Add(newList);
                }

                return licenseDtos;
            }
        }

        public async Task<List<LicenseDto>> FetchNetworkLicensesAsync(string machineIdentifier, string apiKey)
        {
            if (apiKey == null)
            {
                apiKey = "";
            }
            string url = $"{_baseUrl}/Computer/FetchNetworkLicenses/{machineIdentifier}?apiKey={apiKey}";
            using (HttpResponseMessage response = await this.Client.GetAsync(url).ConfigureAwait(false))
            {
                string responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var result = JsonConvert.DeserializeObject<LicenseDto[]>(responseText);
                List<LicenseDto> licenseDtos = new List<LicenseDto>();
                foreach (var dto in result)
                {
                    if (dto.ExpirationDate > DateTime.Now)
                    {
                        licenseDtos.Add(dto);
                    }
                }
                return licenseDtos;

            }
        }
        public async Task<List<NetworkLicenseDto>> GetNetworkLicensesAsync(string activationCode, string apiKey)
        {
            if (apiKey == null)
            {
                apiKey = "";
            }
            string url = $"{_baseUrl}/Applications/NetworkLicenses/{activationCode}?apiKey={apiKey}";
            using (HttpResponseMessage response = await this.Client.GetAsync(url).ConfigureAwait(false))
            {
                string responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var result = JsonConvert.DeserializeObject<List<NetworkLicenseDto>>(responseText);                
                return result;
            }
        }

        public async Task<List<MachineDto>> FetchNetworkLicensesAsync(string identifier)
        {
            string url = $"{_baseUrl}/Computer/FetchNetworkLicenses/{identifier}";
            using (HttpResponseMessage response = await this.Client.GetAsync(url).ConfigureAwait(false))
            {
                string responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    
                
                var result = JsonConvert.DeserializeObject<List<MachineDto>>(responseText);
                return result;                
            }
        }

        public async Task<MachineDto> InsertNetworkLicenseAsync(NetworkLicenseDto model)
        {
            string url = $"{_baseUrl}/Computer/InsertNetworkLicense";
            var payload = JsonConvert.SerializeObject(model);
            var content = new StringContent(payload, Encoding.UTF8, "application/json");
            using (HttpResponseMessage response = await this.Client.PostAsync(url, content).ConfigureAwait(false))
            {
                string responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var result = JsonConvert.DeserializeObject<MachineDto>(responseText);
                return result;
            }
        }

        /**
         * Syncs an list of Machines with an list of ModuleIdentifiers 
         * @param model 
         * @returns actual state of the Machines
        */
        public async Task<List<MachineDto>> SyncNetworkLicensesAsync(SyncNetworkLicensesModel model)
        {
            string url = "NetworkLicense";
            var payload = JsonConvert.SerializeObject(model);
            var content = new StringContent(payload, Encoding.UTF8, "application/json");
            using (HttpResponseMessage response = await this.Client.PostAsync(url, content).ConfigureAwait(false))
            {
                string responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                
                var result = JsonConvert.DeserializeObject<List<MachineDto>>(responseText);
                return result;                
            }
        }
    }
}
