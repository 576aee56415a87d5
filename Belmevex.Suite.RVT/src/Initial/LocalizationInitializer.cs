/*
 * Sets up translations at startup. Revit's UI language is mapped to a language code for
 * TranslationProvider, then translations are initialized from the executing assembly's file
 * location.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using JalriTix.Localizator;
using Belmevex.Suite.RVT.Services;
using Serilog.Events;
using System;
using System.Reflection;

namespace Belmevex.Suite.RVT.Initial
{
    class LocalizationInitializer : PluginBase
    {
        internal static void InitializeLocalizer(UIControlledApplication application)
        {
            // The language is set through a static call that runs before this instance initializes
            // translations.
            TranslationProvider provider = new TranslationProvider();
            SetLanguageForTranslation(application);
            provider.InitializeTranslation(Assembly.GetExecutingAssembly().Location);

        }

        private static void SetLanguageForTranslation(UIControlledApplication application)
        {
            try
            {
                // Reading the language and every SetLanguage call sit inside the try, so any
                // exception here is caught below.
                LanguageType lang = application.ControlledApplication.Language;

                switch (lang)
                {
                    // Both English variants share WW with the default branch. For example, a Czech
                    // Revit selects CSY, while Chinese_Simplified, not listed, falls through to
                    // WW.
                    case LanguageType.English_USA:
                        TranslationProvider.SetLanguage("WW");
                        break;
                    case LanguageType.English_GB:
                        TranslationProvider.SetLanguage("WW");
                        break;
                    case LanguageType.German:
                        TranslationProvider.SetLanguage("DEU");
                        break;
                    case LanguageType.Spanish:
                        TranslationProvider.SetLanguage("ESP");
                        break;
                    case LanguageType.French:
                        TranslationProvider.SetLanguage("FRA");
                        break;
                    case LanguageType.Italian:
                        TranslationProvider.SetLanguage("ITA");
                        break;
                    case LanguageType.Dutch:
                        TranslationProvider.SetLanguage("NL");
                        break;
                    case LanguageType.Japanese:
                        TranslationProvider.SetLanguage("JPN");
                        break;
                    case LanguageType.Korean:
                        TranslationProvider.SetLanguage("KOR");
                        break;
                    case LanguageType.Russian:
                        TranslationProvider.SetLanguage("RUS");
                        break;
                    case LanguageType.Czech:
                        TranslationProvider.SetLanguage("CSY");
                        break;
                    case LanguageType.Polish:
                        TranslationProvider.SetLanguage("PLK");
                        break;
                    case LanguageType.Hungarian:
                        TranslationProvider.SetLanguage("HU");
                        break;
                    case LanguageType.BrazilianPortuguese:
                        TranslationProvider.SetLanguage("PTB");
                        break;
                    default:
                        TranslationProvider.SetLanguage("WW");
                        break;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and the provider keeps whatever language it already had;
                // InitializeTranslation still runs afterwards.
                LogService.Log("The selected language is not exists in autodesk language support list. Reason: " + ex.Message, LogEventLevel.Error);
            }
        }
    }
}
