/*
 * Opens a single given URL in WebView2, using the same user data folder as Activator so browsing
 * state is shared. Setup completes after construction, and the URL loads once the browser is
 * ready. The window closes when the address contains EmptyRedirect, and new-window requests for
 * web or mail addresses go to Process.Start.
 */
using System;
using System.Windows;
using System.Diagnostics;
using Microsoft.Web.WebView2.Core;
using System.IO;

namespace LicenseManagement.Activator
{
    public partial class WebContainer : Window
    {
        private string URL { get; set; }

        /// <summary>
        /// Without a URL, no browser setup starts, so nothing is ever loaded.
        /// </summary>
        public WebContainer()
        {
            InitializeComponent();
        }

        public WebContainer(string url)
        {
            URL = url;
            InitializeComponent();
            // This runs after InitializeComponent, which creates container. It is not awaited, so
            // the constructor returns before the page loads.
            InitializeAsync();
        }

        async void InitializeAsync()
        {

            container.CoreWebView2InitializationCompleted += ActivatorBrowser_CoreWebView2InitializationCompleted;

            string userFolder = Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                            "LicenseManagement.Activator");

            var env = await Microsoft.Web.WebView2.Core.CoreWebView2Environment.CreateAsync(null, userFolder);

            await container.EnsureCoreWebView2Async(env);

            container.CoreWebView2.HistoryChanged += CoreWebView2_HistoryChanged;
            container.CoreWebView2.NewWindowRequested += ActivatorBrowser_NewWindowRequested;
        }

        private void ActivatorBrowser_CoreWebView2InitializationCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs e)
        {
            // This runs once initialization finishes and uses the URL the constructor stored
            // before setup began.
            container.CoreWebView2.Navigate(URL);
        }

        private void ActivatorBrowser_NewWindowRequested(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NewWindowRequestedEventArgs e)
        {
            // Only absolute http, https or mailto addresses are launched, and anything else is
            // dropped.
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

        private void CoreWebView2_HistoryChanged(object sender, object e)
        {
            // The match is a case-sensitive substring search on the current address.
            if (container.CoreWebView2.Source.Contains("EmptyRedirect"))
            {
                Close();
            }
        }
      
    }
}
