using System.Collections.Generic;
using System.IO;
using JalriTix.Localizator.Translation;

namespace JalriTix.Localizator
{
    /// <summary>
    /// Public face of the internal Translator. English ("WW") passes texts through; other
    /// languages read their texts from Translations\&lt;code&gt;.txt beside the assembly.
    /// </summary>
    public class TranslationProvider
    {
        public const string English = "WW";

        public static string LanguageCode { get; private set; } = English;

        public static void SetLanguage(string code)
        {
            LanguageCode = code;
            Translator.Language = code == English ? null : code;
        }

        public static string GetTranslation(string text)
        {
            return Translator.GetTranslation(text);
        }

        public static string GetTranslation(string format, params object[] args)
        {
            return Translator.GetTranslation(format, args);
        }

        /// <summary>
        /// Loads the texts of the set language; each line holds the English text, a tab and the
        /// translation. A language with no file finds no texts.
        /// </summary>
        public void InitializeTranslation(string assemblyPath)
        {
            var translations = new Dictionary<string, string>();
            var reversed = new Dictionary<string, string>();
            var file = Path.Combine(Path.GetDirectoryName(assemblyPath), "Translations", LanguageCode + ".txt");
            if (File.Exists(file))
            {
                foreach (var line in File.ReadAllLines(file))
                {
                    var parts = line.Replace("\\r", "\r").Replace("\\n", "\n").Split('\t');
                    if (parts.Length != 2 || line.StartsWith("#"))
                        continue;
                    translations[parts[0]] = parts[1];
                    reversed[parts[1]] = parts[0];
                }
            }
            Translator.Translations = translations;
            Translator.ReversedTranslations = reversed;
        }
    }
}
