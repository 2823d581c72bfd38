/*
 * Converts language names and the Unity system language into TextManager.Language values for
 * callers that choose the text language. Both methods are static and keep no state. Each one falls
 * back to a given or fixed language when no mapping applies, instead of failing.
 */
using System;

using UnityEngine;

using TalreLin.Geometry.Analytics;

namespace TalreLin.Geometry.Localization
{
    public class LanguageUtility
    {
        /// <summary>
        /// Returns defaultLanguage for null input, for any name that is not an exact,
        /// case-sensitive member name, and when conversion throws (the exception is logged).
        /// Example: "French" gives Language.French, while "french" fails Enum.IsDefined and yields
        /// defaultLanguage.
        /// </summary>
        public static TextManager.Language StringToLanguage(string languageVal, TextManager.Language defaultLanguage)
        {
            TextManager.Language returnValue = defaultLanguage;

            if (languageVal != null)
            {
                try
                {
                    // IsDefined only matches exact member names, so the ignoreCase flag on Parse
                    // below never widens what is accepted; numeric strings such as "3" are also
                    // rejected here.
                    if (Enum.IsDefined(typeof(TextManager.Language), languageVal))
                    {
                        returnValue = (TextManager.Language) Enum.Parse(typeof (TextManager.Language), languageVal, true);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("Couldn't convert language '" + languageVal + " to Language enum: " + e.Message);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Maps Application.systemLanguage to a supported Language. It starts from English, so any
        /// system language without a case below returns English, including English itself. Galego
        /// is never returned from here.
        /// </summary>
        public static TextManager.Language DefaultSystemLanguage()
        {
            TextManager.Language pWantedLanguage = TextManager.Language.English;

            switch (Application.systemLanguage)
            {
            case(SystemLanguage.Spanish): pWantedLanguage = TextManager.Language.Spanish; break;
                case(SystemLanguage.Swedish): pWantedLanguage = TextManager.Language.Swedish; break;
                case(SystemLanguage.French): pWantedLanguage = TextManager.Language.French; break;
                case(SystemLanguage.Norwegian): pWantedLanguage = TextManager.Language.Norwegian; break;
                case(SystemLanguage.Italian): pWantedLanguage = TextManager.Language.Italian; break;
                // Portuguese maps to the Brazilian variant and Chinese to the traditional script,
                // because those are the only variants the Language enum defines.
                case(SystemLanguage.Portuguese): pWantedLanguage = TextManager.Language.BrazilianPortuguese; break;
                case(SystemLanguage.Danish): pWantedLanguage = TextManager.Language.Danish; break;
                case(SystemLanguage.German): pWantedLanguage = TextManager.Language.German; break;
                case(SystemLanguage.Russian): pWantedLanguage = TextManager.Language.Russian; break;
                case(SystemLanguage.Korean): pWantedLanguage = TextManager.Language.Korean; break;
                case(SystemLanguage.Chinese): pWantedLanguage = TextManager.Language.ChineseTraditional; break;
                case(SystemLanguage.Finnish): pWantedLanguage = TextManager.Language.Finnish; break;
                case(SystemLanguage.Dutch): pWantedLanguage = TextManager.Language.Dutch; break;
                case(SystemLanguage.Basque): pWantedLanguage = TextManager.Language.Basque; break;
                case(SystemLanguage.Estonian): pWantedLanguage = TextManager.Language.Estonian; break;
                case(SystemLanguage.Czech): pWantedLanguage = TextManager.Language.Czech; break;
                case(SystemLanguage.Lithuanian): pWantedLanguage = TextManager.Language.Lithuanian; break;
                case(SystemLanguage.Japanese): pWantedLanguage = TextManager.Language.Japanese; break;
                case(SystemLanguage.Hungarian): pWantedLanguage = TextManager.Language.Hungarian; break;
                case(SystemLanguage.Turkish): pWantedLanguage = TextManager.Language.Turkish; break;
                case(SystemLanguage.Polish): pWantedLanguage = TextManager.Language.Polish; break;
                case(SystemLanguage.Romanian): pWantedLanguage = TextManager.Language.Romanian; break;
                case(SystemLanguage.Ukrainian): pWantedLanguage = TextManager.Language.Ukrainian; break;
            }

            return pWantedLanguage;
        }
    }
}
