/*
 * Logs a unique marker at default and error level through LogManager, closes it, and reads the log
 * file back for each entry with its level tag.
 */
using System;
using System.IO;
using Belmevex.Tracker;
using Xunit;

namespace Belmevex.Suite.Tests
{
    public class TrackerTests
    {
        [Fact]
        public void LogManagerWritesToItsFile()
        {
            // A fresh GUID keeps entries left in the same file by earlier runs from passing the
            // asserts.
            string marker = Guid.NewGuid().ToString();
            var log = new LogManager();
            log.Log(marker);
            log.Log(marker + " failed", Serilog.Events.LogEventLevel.Error);
            log.Close();

            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Belmevex", "Logs", "Belmevex.Tracker.log");
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                string text = reader.ReadToEnd();
                Assert.Contains("[INF] " + marker, text);
                Assert.Contains("[ERR] " + marker + " failed", text);
            }
        }
    }
}
