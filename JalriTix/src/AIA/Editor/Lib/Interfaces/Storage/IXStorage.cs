namespace JalriTix.AIA.Editor.Lib.Interfaces.Storage
{
    /// <summary>
    /// Settings of type T stored in the project: the loaded value, load, save and whether any are stored.
    /// </summary>
    public interface IXStorage<T>
    {
        T Value { get; set; }
        T LoadSettings();
        void SaveSettings(T settings);
        bool Exists();
    }
}
