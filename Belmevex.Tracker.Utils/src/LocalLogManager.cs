namespace Belmevex.Tracker
{
    /// <summary>
    /// The log that stays on this machine.
    /// </summary>
    public interface ILocalLogManager
    {
    }

    /// <summary>
    /// Local file log; the AutoCAD add-in resolves it under one name as both ILogManager and
    /// ILocalLogManager.
    /// </summary>
    public class LocalLogManager : LogManager, ILocalLogManager
    {
        public const string LOCAL_LOG_SERVICE_BINDING_NAME = "LocalLogService";

        public LocalLogManager() : base("Belmevex.Tracker.Local.log")
        {
        }
    }
}
