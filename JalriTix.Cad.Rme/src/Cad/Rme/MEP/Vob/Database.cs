/*
 * Enums listing MEP element kinds and the value kinds index, length and area.
 */
namespace JalriTix.Cad.Rme.MEP.Vob
{
    public enum MEPElementTypes
    {
        Segment,
        MechanicalFitting,
        MechanicalEquipment,
        FamilyInstance,
        MEPAccessories
    }
    public enum MEPValue
    {
        Index,
        Length,
        Area
    }
}
