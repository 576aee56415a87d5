/*
 * Hosts a WebView2 browser that shows remote licence pages for one device. It opens either an info
 * page straight away, or a demo or activation page that the embedded LicenseActionControl picks by
 * calling Navigate. Browser setup finishes only after the constructor has returned. The window
 * closes itself once the page reaches an address containing EmptyRedirect. Web or mail links that
 * ask for a new window are handed to Process.Start.
 */
using System;
using System.Diagnostics;
using System.Windows;
using MaterialDesignThemes.Wpf;
using System.Windows.Media;
using System.IO;
using System.Windows.Controls;
using MaterialDesignColors;

namespace LicenseManagement.Activator
{
    /// <summary>
    /// Interaction logic for Activator.xaml
    /// </summary>
    public partial class Activator : Window
    {

        /// <summary>
        /// RelatedModule and DeviceId become URL path segments in Navigate, and a null value is
        /// concatenated as an empty segment.
        /// </summary>
        private string RelatedModule { get; set; }
        private string DeviceId { get; set; }
        /// <summary>
        /// OSVersion is not set anywhere here, so if the caller leaves it null its segment is
        /// empty: DeviceId abc and MachineName pc give activation/abc//pc.
        /// </summary>
        public string OSVersion { get; set; }
        public string MachineName { get; set; }
        /// <summary>
        /// Only the value info makes a page load by itself once the browser is ready.
        /// </summary>
        public string DialogType { get; set; }


        public Activator(string relatedModule, string deviceId, string machineName)
        {
            AttachMaterialDesign();

            MachineName = machineName;
            DeviceId = deviceId;
            RelatedModule = relatedModule;
            // InitializeComponent creates ActivatorBrowser, so it must run before InitializeAsync
            // subscribes to the browser's events.
            InitializeComponent();
            InitializeAsync();
        }

        /// <summary>
        /// This info-only variant hides the licence choice, so only the device's info page is
        /// shown.
        /// </summary>
        public Activator(string deviceId)
        {
            AttachMaterialDesign();

            DeviceId = deviceId;
            DialogType = "info";
            InitializeComponent();

            licenceActionCtrl.Visibility = Visibility.Collapsed;
            InitializeAsync();
        }

        /// <summary>
        /// As async void and not awaited, this lets the constructors return before setup ends. The
        /// data folder is the same one WebContainer uses, so both windows share cookies and
        /// storage.
        /// </summary>
        async void InitializeAsync()
        {

            // This is subscribed before EnsureCoreWebView2Async so that the completion event
            // cannot be missed.
            ActivatorBrowser.CoreWebView2InitializationCompleted += ActivatorBrowser_CoreWebView2InitializationCompleted;

            string userFolder = Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                            "LicenseManagement.Activator");

            var env = await Microsoft.Web.WebView2.Core.CoreWebView2Environment.CreateAsync(null, userFolder);


            await ActivatorBrowser.EnsureCoreWebView2Async(env);

            ActivatorBrowser.CoreWebView2.HistoryChanged += CoreWebView2_HistoryChanged;
            ActivatorBrowser.CoreWebView2.NewWindowRequested += ActivatorBrowser_NewWindowRequested;
        }

        private void CoreWebView2_HistoryChanged(object sender, object e)
        {
            // The match is a case-sensitive substring search anywhere in the current address.
            if (ActivatorBrowser.CoreWebView2.Source.Contains("EmptyRedirect"))
            {
                Close();
            }
        }

        private void ActivatorBrowser_CoreWebView2InitializationCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs e)
        {

            if (DialogType == "info")
            {
                Navigate(DialogType);

            }
        }

        private void ActivatorBrowser_NewWindowRequested(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NewWindowRequestedEventArgs e)
        {
            // Only absolute http, https or mailto addresses reach Process.Start, and other schemes
            // are ignored here.
            if (!string.IsNullOrEmpty(e.Uri.ToString()) && IsWebAddress(e.Uri.ToString()))
            {
                Process.Start(e.Uri.ToString());
            }
        }

        private static bool IsWebAddress(string uri)
        {
            return Uri.TryCreate(uri, UriKind.Absolute, out Uri parsed)
                && (parsed.Scheme == Uri.UriSchemeHttp || parsed.Scheme == Uri.UriSchemeHttps || parsed.Scheme == Uri.UriSchemeMailto);
        }

        /// <summary>
        /// This leaves DialogType null, so nothing loads until Navigate is called.
        /// </summary>
        public Activator()
        {
            InitializeComponent();
            InitializeAsync();
        }

        /// <summary>
        /// Navigate needs initialization to have finished, because CoreWebView2 is null until then.
        /// An unknown option only makes the browser visible.
        /// </summary>
        public void Navigate(string navigationOption)
        {
            ActivatorBrowser.Visibility = Visibility.Visible;

            switch (navigationOption)
            {

                case "info":
                    ActivatorBrowser.CoreWebView2.Navigate("https://licenseui.example/info/" + DeviceId);
                    break;
                case "demo":
                    ActivatorBrowser.CoreWebView2.Navigate("https://licenseui.example/demo/" + RelatedModule + "/" + DeviceId + "/" + OSVersion + "/" + MachineName);
                    break;
                case "activation":
                    ActivatorBrowser.CoreWebView2.Navigate("https://licenseui.example/activation/" + DeviceId + "/" + OSVersion + "/" + MachineName);
                    break;

            }
        }

        private static void AttachMaterialDesign()
        {
            var groupBox = new System.Windows.Controls.GroupBox();
            ColorZoneAssist.SetMode(groupBox, ColorZoneMode.Custom);

            var hue = new MaterialDesignColors.Hue("name", System.Windows.Media.Color.FromArgb(1, 2, 3, 4), System.Windows.Media.Color.FromArgb(1, 5, 6, 7));
        }

    }
}
