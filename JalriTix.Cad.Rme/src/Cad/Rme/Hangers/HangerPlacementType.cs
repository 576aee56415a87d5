/*
 * Two-valued enum naming singular or multiple hanger placement.
 */
namespace JalriTix.Cad.Rme.Hangers
{
    public enum HangerPlacementType
    {
        Singular,
        Multiple
    }
}
