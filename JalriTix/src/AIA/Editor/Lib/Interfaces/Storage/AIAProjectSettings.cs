namespace JalriTix.AIA.Editor.Lib.Interfaces.Storage
{
    /// <summary>
    /// The AIA editor's settings of a project.
    /// </summary>
    public class AIAProjectSettings
    {
        public string AIAFile { get; set; }
        public string AIASharedParamFile { get; set; }
        public string AIAClassifyProperty { get; set; }
        public bool IsIdentifiedById { get; set; }
    }
}
