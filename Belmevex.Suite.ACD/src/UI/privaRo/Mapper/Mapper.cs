using System.Diagnostics;
using System.IO;
using Belmevex.Suite.ACD.Services;
using JalriTix.Localizator;

namespace Belmevex.Suite.ACD.UI.privaRo.Mapper
{
    /// <summary>The privaRo part-mapping program, beside this plug-in.</summary>
    public class Mapper
    {
        /// <summary>
        /// Starts the mapping program in the user's language without waiting for it; null (and a
        /// log entry) when it is missing.
        /// </summary>
        public Process BelmevexToPsetMapper()
        {
            var executable = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "JalriTix.Cad.privaRo.Mapper.exe");
            if (!File.Exists(executable))
            {
                PluginBase.LogService.Log("Mapper.exe not found", Serilog.Events.LogEventLevel.Error);
                return null;
            }
            return Process.Start(new ProcessStartInfo(executable, TranslationProvider.LanguageCode) { UseShellExecute = false });
        }
    }
}
