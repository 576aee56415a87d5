/*
 * Checks TranslationProvider against the translation file beside the test assembly, covering hits,
 * formatted arguments and misses. The language lives in static state shared by all tests, so each
 * test resets it to "WW" in finally, and the Translation collection keeps these tests from running
 * in parallel with each other.
 */
using JalriTix.Localizator;
using Xunit;

namespace Belmevex.Suite.Tests
{
    [Collection("Translation")]
    public class TranslationTests
    {
        /// <summary>
        /// Sets the static language code, then reloads texts from the test assembly's local path,
        /// taken from its code base URI.
        /// </summary>
        private static void Use(string code)
        {
            TranslationProvider.SetLanguage(code);
            // The runner may shadow-copy the assembly: its code base is where the build put it.
            new TranslationProvider().InitializeTranslation(new System.Uri(typeof(TranslationTests).Assembly.CodeBase).LocalPath);
        }

        [Fact]
        public void SetLanguageTranslatesFromTheFileBesideTheAssembly()
        {
            try
            {
                Use("DEU");
                Assert.Equal("Speichern", TranslationProvider.GetTranslation("Save"));
                // The line break is part of the key, so this lookup only matches with the exact
                // \r\n sequence.
                Assert.Equal("PfV\r\nWand", TranslationProvider.GetTranslation("PfV\r\nWall"));
                Assert.Equal("Der Parameter Höhe existiert nicht. Bitte den Parameternamen in den Elementeigenschaften prüfen.",
                    TranslationProvider.GetTranslation("The parameter {0} is not exist. Please check parameter name in element properties.", "Höhe"));
                // A miss gives the text back, formatted.
                Assert.Equal("No such text", TranslationProvider.GetTranslation("No such text"));
                Assert.Equal("Missing 7", TranslationProvider.GetTranslation("Missing {0}", 7));
            }
            finally
            {
                Use("WW");
            }
        }

        [Fact]
        public void EnglishAndLanguagesWithoutTextsPassTextsThrough()
        {
            try
            {
                Use("WW");
                Assert.Equal("WW", TranslationProvider.LanguageCode);
                Assert.Equal("Save", TranslationProvider.GetTranslation("Save"));
                Use("KOR");
                Assert.Equal("Save", TranslationProvider.GetTranslation("Save"));
            }
            finally
            {
                Use("WW");
            }
        }
    }
}
