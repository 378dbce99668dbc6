/*
 * Localization helpers: they look up a resource string in the current culture, map a device locale
 * onto one of a few supported cultures, and build a lowercased region/language path segment.
 */
using System;
using System.Linq;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Resources;

namespace Renrador.Mobile.Core.Helpers
{
    public static class TranslateExtensions
    {
        static readonly string[] RuLangRegion = { "RU", "UA", "BY", "KG", "KZ", "MD", "RO", "TJ", "UZ", "LV", "AZ", "AM", "GE", "TM", "EE", "LT" };

        public static string Translate(this ILocalizeService localizeService, string str)
        {
            string result = AppResources.ResourceManager.GetString(str, localizeService.CurrentCultureInfo);

            // When the resource is missing or empty, the key itself is shown.
            return !String.IsNullOrEmpty(result) ? result : str;
        }

        public static string AdjustLocale(string locale, string defaultCulture)
        {
            string localeCode = locale.ToUpper();
            defaultCulture = defaultCulture.ToLower();
            // The locale needs at least two characters, and a region is read only from a
            // five-character form such as "de_KZ".
            string languageCode = localeCode.Substring(0, 2).ToLower();
            string regionCode = localeCode.Length == 5 ? localeCode.Substring(3, 2).ToUpper() : null;

            // Example: "de_KZ" with default "en" gives "ru-RU", while "en_KZ" gives "en" because
            // its language is the default; any other locale falls back to the default culture.
            if (languageCode == "ru") {
                localeCode = "ru-RU";
            }
            else if (languageCode == "uk")
            {
                localeCode = "uk-UA";
            }
            else if (languageCode != defaultCulture && RuLangRegion.Contains(regionCode))
            {
                localeCode = "ru-RU";
            }
            else {
                localeCode = defaultCulture;
            }
            return localeCode.Replace("_", "-");
        }

        public static string GetLocalePathString(this ILocalizeService localizeService)
        {
            return $"{localizeService.CurrentRegionInfo.TwoLetterISORegionName}/{localizeService.CurrentCultureInfo.TwoLetterISOLanguageName}".ToLower();
        }
    }
}
