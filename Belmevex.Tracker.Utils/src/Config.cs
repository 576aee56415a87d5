/*
 * Lazily builds one shared Manager the first time ConfigManager is read, then returns that same
 * instance on every later read.
 */
using JalriTix.ConfigManager;

namespace Belmevex.Tracker.Utils
{
    public class Config
    {
        private static Manager _instance;

        public static Manager ConfigManager
        {
            get
            {
                if (_instance is null)
                {
                    // The three constructor arguments are fixed strings, so changing them means
                    // editing this line.
                    _instance = new Manager(
                        "local",
                        "YOUR_ACCOUNT_ID",
                        "https://config-bucket.example/config/PortalRankingProcessor.json");
                }

                return _instance;
            }
        }
    }
}
