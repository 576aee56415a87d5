using System;
using System.IO;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace Belmevex.Tracker
{
    /// <summary>
    /// Logger the add-ins resolve at start; one-argument calls log at Information.
    /// </summary>
    public interface ILogManager
    {
        void Log(string message, LogEventLevel level = LogEventLevel.Information);
        void Close();
    }

    /// <summary>
    /// The add-in's log, written through Serilog to a file in the user's local application data.
    /// </summary>
    public class LogManager : ILogManager
    {
        internal static readonly string LOG_FOLDER_PATH = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Belmevex", "Logs");

        private readonly Logger logger;

        public LogManager() : this("Belmevex.Tracker.log")
        {
        }

        protected LogManager(string fileName)
        {
            // Shared, so Revit and AutoCAD running side by side can write to the same file.
            logger = new LoggerConfiguration()
                .MinimumLevel.Verbose()
                .WriteTo.File(Path.Combine(LOG_FOLDER_PATH, fileName), shared: true)
                .CreateLogger();
        }

        public void Log(string message, LogEventLevel level = LogEventLevel.Information)
        {
            logger.Write(level, message);
        }

        /// <summary>
        /// Flushes and closes the file; nothing is written after this.
        /// </summary>
        public void Close()
        {
            logger.Dispose();
        }
    }
}
