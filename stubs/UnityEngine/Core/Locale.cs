// Stand-in for the engine's reading of the OS language: a .NET culture to UnityEngine.SystemLanguage.
using System;
using System.Globalization;

namespace UnityEngine.StandIn
{
    public static class Locale
    {
        /// <summary>The engine's name for a culture's language; Unknown for the invariant culture or a language it has no name for.</summary>
        public static SystemLanguage SystemLanguageOf(CultureInfo culture)
        {
            switch (culture.TwoLetterISOLanguageName)
            {
                case "nb": case "nn": case "no": return SystemLanguage.Norwegian;
                case "zh": return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") || culture.Name.EndsWith("MO")
                    ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                case "hr": case "sr": case "bs": return SystemLanguage.SerboCroatian;
            }
            CultureInfo neutral = culture.IsNeutralCulture || culture.Parent == CultureInfo.InvariantCulture ? culture : culture.Parent;
            return Enum.TryParse(neutral.EnglishName, out SystemLanguage language) && Enum.IsDefined(language) ? language : SystemLanguage.Unknown;
        }
    }
}
