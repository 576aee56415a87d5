/*
 * Carries the string-keyed settings dictionary read from or written to project storage.
 */
using System.Collections.Generic;

namespace Belmevex.Suite.RVT.Modules.Prefab.Calc.Storage
{
    public class ConfigStorage
    {
        public IDictionary<string, string> StorageDictionary { get; set; }
    }
}
