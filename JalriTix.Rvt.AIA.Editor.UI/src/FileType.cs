/*
 * Defines two file kinds: xml as 0 and text as 1.
 */
namespace JalriTix.Rvt.AIA.Editor.UI
{
    public enum FileType
    {
        xml = 0,
        text = 1
    }
}
