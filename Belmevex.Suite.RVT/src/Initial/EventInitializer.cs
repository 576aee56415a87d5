/*
 * Subscribes the DocumentEvents handlers to Revit's open, create, close, application-initialized
 * and view-activated events. It has to run during startup, since subscribing after initialization
 * would miss ApplicationInitialized.
 */
using Autodesk.Revit.UI;
using Belmevex.Suite.RVT.Events;

namespace Belmevex.Suite.RVT.Initial
{
    class EventInitializer
    {
        internal static void RegisterEvents(UIControlledApplication application)
        {
            application.ControlledApplication.DocumentOpened += DocumentEvents.ControlledApplication_DocumentOpened;
            application.ControlledApplication.DocumentCreated += DocumentEvents.ControlledApplication_DocumentCreated;
            application.ControlledApplication.ApplicationInitialized += DocumentEvents.ControlledApplication_ApplicationInitialized;
            application.ViewActivated += DocumentEvents.Application_ViewActivated;
            application.ControlledApplication.DocumentClosing += DocumentEvents.ControlledApplication_DocumentClosing;
        }
    }
}
