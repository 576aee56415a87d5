/*
 * Contract for an application class that builds its ribbon, reporting success as a bool, and
 * supplies a handler with the standard event signature for idle events.
 */
using Autodesk.Internal.InfoCenter;
using Autodesk.Windows;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Autodesk.AutoCAD.ApplicationServices;

namespace JalriTix.Cad.Acd.Utilities
{
    public interface IJalriTixAcdBaseApp
    {
        bool CreateMyRibbon();
        void Application_Idle(Object sender, EventArgs e);
    }
}
