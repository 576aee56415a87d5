/*
 * Declares the ILicenseManager contract, the LicenseInfo rows that GetLicenseInfo returns, and the
 * fields and event that LicenseManager keeps as it implements that contract.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows.Interop;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using LicenseManagement.Neo4j.DtoModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using Belmevex.Tracker;
using DeviceId;

namespace LicenseManagement.ApiClient
{
    public interface ILicenseManager
    {
        Task GetLicences(string moduleIdentifier = "");
        List<LicenseInfo> GetLicenseInfo();
        bool Licenced(Module.Module module, string OSVersion);
        event EventHandler LicensesFetched;
        void ShowMachineInfo(string OSVersion, string groupName);
        void SendFeedback();
        List<Module.BetaFunction> BetaCommands { get; set; }
        void BindLogService(ILogManager logService);
        Module.Module GetModule(Type type);
        bool IsOffline();

        bool ReturnLicenses();
        string GetVersion(string productName);
        
        Task ActivateNetworkLicense(string moduleIdentifier, string activationCode = "");
        string GetDeviceIdentifier();
    }

    /// <summary>
    /// One display row per licence; LicenseType and ValidUntil are held as text, not as enum or
    /// date values.
    /// </summary>
    public class LicenseInfo
    {
        public string LicenseType { get; set; }
        public string Module { get; set; }
        public string ValidUntil { get; set; }
        public bool BetaTester { get; set; }
    }

    public partial class LicenseManager : ILicenseManager
    {
        private const string LicenseFileName = "License.vendor";
        /// <summary>
        /// Same file name that CacheManager uses for its encrypted licence cache.
        /// </summary>
        private const string CacheFileName = "AdvancedLicensing.txt";
        /// <summary>
        /// These group names match the GroupName values in the Display attributes of the Module
        /// enum.
        /// </summary>
        private const string RevitGroupName = "Revit";
        private const string AutoCadGroupName = "AutoCAD";

        private ApiClient ApiClient { get; set; }
        private DeviceIdBuilder DeviceIdBuilder { get; set; }
        private List<LicenseDto> Licenses { get; set; }
        public List<Module.BetaFunction> BetaCommands { get; set; }
        private bool IsOnline { get; set; }
        private ILogManager LogService { get; set; }
        private bool IsNetworkChecked { get; set; }
        /// <summary>
        /// A string key; the ApiClient fetch methods replace a null key with an empty one before
        /// putting it in the query.
        /// </summary>
        private string APIKey { get; set; }

        public event EventHandler LicensesFetched;
    }
}
