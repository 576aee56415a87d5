/*
 * Enum naming two settings kinds: the PfV manager and hangers.
 */
using JalriTix.Cad.Rme.MEP.Vob;

namespace JalriTix.Cad.Rme.JT
{
    public enum SettingsType
    {
        PfVManager,
        Hangers
    }
}
