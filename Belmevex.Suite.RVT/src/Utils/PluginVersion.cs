/*
 * Compares the running assembly's file version with the latest version reported by the license
 * service. When the assembly is behind, the Help ribbon button switches to a notification icon and
 * its update item is shown. The check runs only with an internet connection and reads product name
 * and URLs through ConfigurationsUtil. It must therefore follow the configuration load and ribbon
 * creation in OnStartup. Failures are logged rather than thrown.
 */
using System.Diagnostics;
using System.IO;
using System.Windows.Media.Imaging;
using JalriTix.Web.Fetcher;
using Belmevex.Suite.RVT.Modules;
using Belmevex.Suite.RVT.Services;
using Serilog.Events;

namespace Belmevex.Suite.RVT.Utils
{
    internal class PluginVersion : PluginBase
    {
        internal void CheckPluginVersion() 
        {
            string productName = "";
            try
            {
                if (Connectivity.IsConnectedToInternet()) // Only do check if connected to Internet
                {
                    // Assigned before the remote calls so the error log below can name the
                    // product.
                    productName = ConfigurationsUtil.GetAppSetting("Info.ProductName");
                    var version = LicenseService.GetVersion(productName);
                    FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(AssemblyFullName);

                    // The remote version needs at least three dot-separated parts: "1.4.7" gives
                    // releaseVersion "7/4", while fewer parts throw and end in the catch.
                    string[] split = version.Split('.');
                    string releaseVersion = split[2] + "/" + split[1]; // "3/2"

                    VersionModel versionModel = new VersionModel
                    {
                        CurrentVersion = version,
                        ModuleName = productName,
                        DownloadLink = ConfigurationsUtil.GetAppSetting("Info.DownloadUrl"),
                        LastReleaseDate = releaseVersion,
                        ReleaseNotes = ConfigurationsUtil.GetAppSetting("Info.ReleaseNotesUrl"),
                        ProductName = productName
                    };
                    
                    // Check for update
                    if (!VersionFetcher.IsUpToDate(versionModel, fileVersionInfo.FileVersion))
                    {
                        NotifyNewVersion(fileVersionInfo, versionModel);
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogService.Log(productName + " could not check plugin version. Reason: " + ex.Message, LogEventLevel.Error);
            }
        }
        private void NotifyNewVersion(FileVersionInfo fvi, VersionModel versionModel)
        {
            try
            {
                // Image and LargeImage get the same notify icon, resolved from the package root
                // rather than the assembly folder.
                Help.HelpGroup.Image =
                    new BitmapImage(new System.Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\info32notify.png"),
                        System.UriKind.Absolute));
                Help.HelpGroup.LargeImage =
                    new BitmapImage(new System.Uri(Path.Combine(GetRootPackagePath(AssemblyPath), @"Content\info32notify.png"),
                        System.UriKind.Absolute));
                
                // The update entry stays hidden until a newer version is found.
                Help.ItemUpdate.Visible = true;
            }
            catch (System.Exception e)
            {
                LogService.Log("Error in NotifyNewVersion: " + e.Message, LogEventLevel.Error);
            }
        }
    }
}
