namespace JalriTix.Cad.Aca.Properties
{
    /// <summary>
    /// Application settings of the library (its Settings.Designer.cs did not come with the project).
    /// IntegerReplacement lists the characters stripped from a text before it is read as an integer
    /// (thousands separators, blanks, apostrophes).
    /// </summary>
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [System.Configuration.ApplicationScopedSetting]
        [System.Configuration.DefaultSettingValue(".' ")]
        public string IntegerReplacement => (string)this["IntegerReplacement"];
    }
}
