namespace JalriTix.Cad.Mep.Manufacturer.Export
{
    /// <summary>
    /// Which mapping table a ManufacturerMappingManager reads: the one shipped with the library or
    /// the one the user edits with the mapping program.
    /// </summary>
    public enum MappingType
    {
        BuiltIn,
        User
    }

    /// <summary>
    /// Where the exported members come from. FAB is the short name of FABTRAOL (Revit fabrication
    /// parts).
    /// </summary>
    public enum SourceManufacturerEnum
    {
        AutodeskHVAC,
        RME,
        FABTRAOL,
        FAB = FABTRAOL,
        PrivaRoRME,
        PrivaRoFAB
    }

    public enum TargetManufacturerEnum
    {
        privaRo
    }

    /// <summary>
    /// IMP writes the privaRo order file, XML the privaRo project file, IMPXML both.
    /// </summary>
    public enum FileFormat
    {
        IMP,
        XML,
        IMPXML
    }

    public enum ApplicationExecutionMode
    {
        RUN_WITH_STANDARD_OUTPUT
    }
}
