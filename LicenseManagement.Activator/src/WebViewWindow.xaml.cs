/*
 * Holds string state for a WPF window that hosts WebView2: private fields and auto-properties,
 * plus public ServerUrl, ApiKey and UserName.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace LicenseManagement.Activator
{
	/// <summary>
	/// Interaction logic for WebViewWindow.xaml
	/// </summary>
	public partial class WebViewWindow : Window
	{
		private string storedValue1;
		private string storedValue2;
		private string storedValue3;
		private string storedValue4;
		private string storedValue5;

		private string internalValue1 { get; set; }

		private string internalValue2 { get; set; }

		/// <summary>
		/// These setters do no validation, so any null or empty value is stored as given.
		/// </summary>
		public string ServerUrl { get; set; }

		public string ApiKey { get; set; }

		public string UserName { get; set; }
	}
}
