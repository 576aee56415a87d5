/*
 * Revit external event handler that asks the licence manager resolved from IoC for the licences.
 * Execute is async void, so control returns to Revit at the await and the request finishes later.
 */
using Autodesk.Revit.UI;
using LicenseManagement.ApiClient;
using System.Security;
using System.Windows.Controls;
using System;
using Belmevex.Suite.RVT.Modules.AIA.Settings;
using Belmevex.Suite.RVT.Modules.AIA.DataHold;
using System.Windows;
using Belmevex.Suite.RVT.Services;

namespace Belmevex.Suite.RVT.Events
{
    public class ExternalEventGetLicenses : IExternalEventHandler
    {
        public async void Execute(UIApplication uiApp)
        {
            await IoC.Get<ILicenseManager>().GetLicences("");

        }

        public string GetName()
        {
            return "External Get Property Values Event";
        }
    }
}
