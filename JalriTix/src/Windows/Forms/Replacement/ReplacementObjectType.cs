namespace JalriTix.Windows.Forms.Replacement
{
    /// <summary>
    /// The kind of drawing object a replacement rule reads or creates
    /// </summary>
    public enum ReplacementObjectType
    {
        Block,
        BlockRef,
        Layer,
        MultiViewBlock,
        ACAMultiViewBlock,
        Property,
        ACAProperty
    }
}
