namespace JalriTix.Localizator.Translation
{
    /// <summary>
    /// Receives reports such as the translator's misses.
    /// </summary>
    public interface ITelemetry
    {
        void TrackTrace(string message, RecipientType recipient, TelemetrySeverityLevel severityLevel);
    }

    public enum RecipientType
    {
        Translator
    }

    public enum TelemetrySeverityLevel
    {
        Information
    }
}
