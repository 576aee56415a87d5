using Autodesk.AutoCAD.ApplicationServices;
using Belmevex.Suite.ACD.Services;
using System.Windows;
using Ninject;
using static Belmevex.Suite.ACD.Modules.CommandBase;

namespace Belmevex.Suite.ACD.Modules.AMEUtils
{
    /// <summary>
    /// Holds only a log service, resolved from the IoC kernel by the shared binding name; no
    /// AutoCAD commands are defined in this class.
    /// </summary>
    public class Commands
    {
        protected Belmevex.Tracker.ILogManager LogService { get; } = IoC.Kernel.Get<Belmevex.Tracker.ILogManager>(Belmevex.Tracker.LocalLogManager.LOCAL_LOG_SERVICE_BINDING_NAME);
    }
}
