namespace JalriTix.Windows.Forms.Project
{
    /// <summary>
    /// The trade (Gewerk) of a directory of drawings
    /// </summary>
    public enum Trades
    {
        None,
        Architecture,
        Structure,
        Hvac,
        Other
    }

    /// <summary>
    /// The kind of drawing a directory holds: constructions, or views made of them
    /// </summary>
    public enum DWGSubType
    {
        Construct,
        View
    }
}
