using System;
using System.IO;

namespace JalriTix.Cad.Rme.Utils
{
    /// <summary>
    /// Writes the messages of an export run into its log file.
    /// </summary>
    public static class LogWriter
    {
        /// <summary>
        /// Appends the text as a line to the file, creating it where it does not exist.
        /// </summary>
        public static void WriteLog(string path, string text)
        {
            File.AppendAllText(path, text + Environment.NewLine);
        }
    }
}
