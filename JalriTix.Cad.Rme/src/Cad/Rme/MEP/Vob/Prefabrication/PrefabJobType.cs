/*
 * Enum of prefab job kinds; Pipes is 1, so Ducts is 2.
 */
namespace JalriTix.Cad.Rme.MEP.Vob.Prefabrication
{
    public enum PrefabJobType
    {
        Pipes = 1,
        Ducts
    }
}
