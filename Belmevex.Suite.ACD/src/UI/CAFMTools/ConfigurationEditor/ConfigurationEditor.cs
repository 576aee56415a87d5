using JalriTix.Cad.Aca;

namespace Belmevex.Suite.ACD.UI.CAFMTools.ConfigurationEditor
{
    /// <summary>Opens the CAFM settings (the architecture library's configuration) in the configuration editor.</summary>
    public class ConfigurationEditor
    {
        public void start()
        {
            ACAConfiguration.EditConfiguration();
        }
    }
}
