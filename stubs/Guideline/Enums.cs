// Stand-in for Guideline.Model.Enums: the enums the AIA editor (JalriTix.Rvt.AIA.Editor.UI) names.
namespace Guideline.Model.Enums
{
    public enum Status
    {
        Active,
        Inactive
    }

    /// <summary>
    /// The kind of value a guideline property holds.
    /// </summary>
    public enum StorageType
    {
        String,
        Character,
        Time,
        Date,
        Integer,
        Boolean,
        Real
    }
}
