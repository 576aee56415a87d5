using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Belmevex.Tracker;
using DeviceId;
using LicenseManagement.ApiClient.Network;
using LicenseManagement.ApiClient.Product;
using LicenseManagement.Neo4j.DtoModel;
using Serilog.Events;

namespace LicenseManagement.ApiClient
{
    public partial class LicenseManager
    {
        public const string LICENSE_SERVICE_BINDING_NAME = "LicenseService";

        /// <summary>
        /// Holds no licence until GetLicences runs; logs locally until a host binds its own log.
        /// </summary>
        public LicenseManager()
        {
            ApiClient = new ApiClient();
            DeviceIdBuilder = new DeviceIdBuilder().AddMachineName().AddMacAddress();
            // The server knows a computer by the device identifier it was activated with.
            APIKey = GetDeviceIdentifier();
            Licenses = new List<LicenseDto>();
            BetaCommands = new List<Module.BetaFunction>();
            LogService = new LocalLogManager();
        }

        /// <summary>
        /// Fetches the licences of this computer (for one module, or all with an empty identifier)
        /// and those of its network pool, and caches them. When the server cannot be reached, the
        /// cache serves and the manager is offline.
        /// </summary>
        public async Task GetLicences(string moduleIdentifier = "")
        {
            try
            {
                List<LicenseDto> licenses;
                if (string.IsNullOrEmpty(moduleIdentifier))
                {
                    licenses = await ApiClient.FetchLicensesAsync(APIKey).ConfigureAwait(false);
                }
                else
                {
                    var result = await ApiClient.TryFetchLicensesAsync(moduleIdentifier, APIKey).ConfigureAwait(false);
                    result.Messages.ForEach(message => LogService?.Log(message, LogEventLevel.Information));
                    licenses = result.Licenses;
                }

                var poolMachine = NetworkLicenseHandler.LoadNetworkLicense();
                IsNetworkChecked = poolMachine != null;
                if (IsNetworkChecked)
                {
                    licenses.AddRange(await ApiClient.FetchNetworkLicensesAsync(poolMachine.MachineIdentifier, APIKey).ConfigureAwait(false));
                }

                Licenses = licenses;
                IsOnline = true;
                CacheManager.Save(Licenses, GetDeviceIdentifier());
            }
            catch (Exception e)
            {
                LogService?.Log("Licences could not be fetched, the cache serves. Reason: " + e.Message, LogEventLevel.Error);
                IsOnline = false;
                Licenses = CacheManager.Load(GetDeviceIdentifier());
            }

            LicensesFetched?.Invoke(this, EventArgs.Empty);
        }

        public List<LicenseInfo> GetLicenseInfo()
        {
            return Licenses.Select(dto => new LicenseInfo
            {
                LicenseType = dto.LicenseType,
                Module = dto.ConnectedModule,
                ValidUntil = dto.ExpirationDate.ToShortDateString(),
                BetaTester = dto.BetaTester
            }).ToList();
        }

        /// <summary>
        /// True when a valid, enabled licence names the module (whitespace and dots aside, any
        /// case); otherwise the activator opens for it.
        /// </summary>
        public bool Licenced(Module.Module module, string OSVersion)
        {
            string moduleName = module.ToString().ToLower();
            if (Licenses.Any(dto => dto.IsValid && !dto.Disabled && NormalizeModuleName(dto.ConnectedModule) == moduleName))
            {
                return true;
            }

            LogService?.Log($"No licence for {module} on this computer.", LogEventLevel.Information);
            try
            {
                OpenActivator(module.ToString(), OSVersion);
            }
            catch (Exception e)
            {
                LogService?.Log("The activator could not be opened. Reason: " + e.Message, LogEventLevel.Error);
            }
            return false;
        }

        private static string NormalizeModuleName(string name)
        {
            return new string((name ?? "").Where(c => !char.IsWhiteSpace(c) && c != '.').ToArray()).ToLower();
        }

        /// <summary>
        /// The WPF windows are opened only from these methods, so the rest runs where WPF is missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenActivator(string relatedModule, string OSVersion)
        {
            var activator = new Activator.Activator(relatedModule, GetDeviceIdentifier(), Environment.MachineName) { OSVersion = OSVersion };
            activator.ShowDialog();
        }

        public void ShowMachineInfo(string OSVersion, string groupName)
        {
            new Activator.Activator(GetDeviceIdentifier()) { OSVersion = OSVersion }.Show();
        }

        public void SendFeedback()
        {
            new Activator.WebContainer("https://licenseui.example/feedback/" + GetDeviceIdentifier()).Show();
        }

        public void BindLogService(ILogManager logService)
        {
            LogService = logService;
        }

        /// <summary>
        /// The module named by the [Module] attribute on the type, Invalid without one.
        /// </summary>
        public Module.Module GetModule(Type type)
        {
            return type.GetCustomAttribute<Module.ModuleAttribute>()?.Module ?? Module.Module.Invalid;
        }

        public bool IsOffline()
        {
            return !IsOnline;
        }

        /// <summary>
        /// Gives the self-returning licences back to the server; true when there are none or the
        /// server took them.
        /// </summary>
        public bool ReturnLicenses()
        {
            var returning = Licenses.Where(dto => dto.SelfReturn).ToList();
            if (returning.Count == 0)
            {
                return true;
            }
            try
            {
                return Task.Run(() => ApiClient.ReturnLicensesAsync(returning, APIKey)).Result;
            }
            catch (Exception e)
            {
                LogService?.Log("Licences could not be returned. Reason: " + e.Message, LogEventLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// The released version of the product as "a.b.c"; null when the server knows none.
        /// </summary>
        public string GetVersion(string productName)
        {
            return Task.Run(() => ApiClient.FetchProductAsync(productName)).Result?.Version;
        }

        /// <summary>
        /// Places this computer on the network licence of the module bought under the activation
        /// code; a refusal is logged.
        /// </summary>
        public async Task ActivateNetworkLicense(string moduleIdentifier, string activationCode = "")
        {
            var networkLicenses = await ApiClient.GetNetworkLicensesAsync(activationCode, APIKey).ConfigureAwait(false);
            var networkLicense = networkLicenses?.FirstOrDefault(dto => dto.ModuleIdentifier == moduleIdentifier);
            if (networkLicense == null)
            {
                LogService?.Log($"No network licence for {moduleIdentifier} under this activation code.", LogEventLevel.Error);
                return;
            }

            networkLicense.MachineIdentifier = GetDeviceIdentifier();
            var machine = await ApiClient.InsertNetworkLicenseAsync(networkLicense).ConfigureAwait(false);
            if (machine == null || machine.StatusCode != System.Net.HttpStatusCode.OK)
            {
                LogService?.Log($"The network licence for {moduleIdentifier} was refused.", LogEventLevel.Error);
                return;
            }
            LogService?.Log($"The network licence for {moduleIdentifier} is activated on {machine.MachineName}.", LogEventLevel.Information);
        }

        public string GetDeviceIdentifier()
        {
            return DeviceIdBuilder.ToString();
        }
    }
}
