/*
 * Translates text through static, process-wide dictionaries keyed by the untranslated text, and
 * maps translated text back to its base form. While Language is null or whitespace, every method
 * returns its input unchanged, or just formatted for the format overload. A failed forward lookup
 * falls back to the input and is reported to the optional telemetry reporter. Reverse lookups
 * report nothing.
 */
using System.Collections.Generic;

namespace JalriTix.Localizator.Translation
{
    internal class Translator
    {
        public static string Language { get; set; }
        public static ITelemetry NotFoundTranslationsReporter { get; set; }

        public static IDictionary<string, string> Translations { get; set; } = new Dictionary<string, string>();
        public static IDictionary<string, string> ReversedTranslations { get; set; } = new Dictionary<string, string>();

        public static string GetTranslation(string text)
        {
            if (string.IsNullOrWhiteSpace(Language))
                return text;

            if (Translations.ContainsKey(text))
                return Translations[text];

            var result = text;

            NotFoundTranslationsReporter?.TrackTrace(
                $"Translation not found: language={Language}, text='{text}'",
                RecipientType.Translator,
                TelemetrySeverityLevel.Information);

            return result;
        }

        /// <summary>
        /// The key is the unformatted pattern, so entries must keep their placeholders, for example
        /// "{0} items" mapped to "{0} Elemente" with args 3 gives "3 Elemente".
        /// </summary>
        public static string GetTranslation(string format, params object[] args)
        {
            if (string.IsNullOrWhiteSpace(Language))
                return string.Format(format, args);

            if (Translations.ContainsKey(format))
            {
                var translatedFormat = Translations[format];
                return string.Format(translatedFormat, args);
            }

            var result = format;

            NotFoundTranslationsReporter?.TrackTrace(
                $"Translation not found: language={Language}, text='{format}'",
                RecipientType.Translator,
                TelemetrySeverityLevel.Information);

            // Even without a translation, the original pattern is still formatted with args.
            return string.Format(result, args);
        }

        public static string GetBase(string text)
        {
            if (string.IsNullOrWhiteSpace(Language))
                return text;

            var result = text;

            if (ReversedTranslations.ContainsKey(result))
                return ReversedTranslations[result];

            return result;
        }
    }
}
