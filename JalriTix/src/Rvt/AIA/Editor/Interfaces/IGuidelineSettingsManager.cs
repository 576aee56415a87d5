namespace JalriTix.Rvt.AIA.Editor.Interfaces
{
    /// <summary>
    /// The AIA editor's guideline settings (guideline file, shared-parameter file, classification
    /// parameter, whether classifications are identified by id), kept by the host.
    /// </summary>
    public interface IGuidelineSettingsManager
    {
        string GuidelineFile { get; set; }
        string SharedParameterFile { get; set; }
        string ClassificationParameter { get; set; }
        bool IsIdentifiedById { get; set; }
        void SaveSettings();
        void LoadSettings();
        bool CheckSettings();
    }
}
