/*
 * Internal enumeration with the same nine category names as StyleExtensions, in the same order, so
 * matching names share integer values.
 */
namespace JalriTix.Cad.Ame.ContentEditor
{
    internal enum TranslatorExtensions
    {
        DUCT_SYSTEMS,
        PIPING_SYSTEMS,
        PLUMBING_SYSTEMS,
        SCHEMA_SYMBOLS,
        SCHEMA_SYSTEMS,
        SCHEMA_STYLES,
        ELECTRICAL_SYSTEMS,
        ELECTRICAL_DEVICES,
        LAYERKEYSTYLE
    }
}
