/*
 * Holds the translated text for every supported language and answers lookups in the current
 * language. A single instance is created lazily; on first use it loads one key/value dictionary
 * per language from Unity Resources, records each language's culture tag and Latin flag, and then
 * cross-checks the dictionaries for missing keys. Static helpers read the current language from
 * AppStatusManager, resolve a key in that language's dictionary and format the result with
 * arguments. An unknown key falls back to the key text itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

using TalreLin.Geometry.Analytics;
using TalreLin.Geometry.App;

namespace TalreLin.Geometry.Localization
{
    public class TextManager
    {
        /// <summary>
        /// Max is a sentinel after the real languages; no dictionary is loaded for it, so lookups
        /// with Max throw KeyNotFoundException.
        /// </summary>
        public enum Language { English, French, Norwegian, Swedish, Spanish, Korean, Italian, Danish, German, Russian
                                , ChineseTraditional, Finnish, Dutch, Basque, Estonian, Turkish, Czech, Lithuanian
                                , Hungarian, Japanese, Galego, Romanian, BrazilianPortuguese, Polish, Ukrainian, Max};

        /// <summary>
        /// Languages whose text is wrapped per character rather than per word; read by
        /// IsLanguageWithRequiresForceSplitLine.
        /// </summary>
        public static Language[] LanguagesWithForceSplitLines = {Language.Japanese, Language.Korean, Language.ChineseTraditional};

        private static TextManager _Inst;

        /// <summary>
        /// LoadDictionary fills all three maps together, so every loaded language has an entry in
        /// each.
        /// </summary>
        private readonly Dictionary<Language, Dictionary<string, string>> m_Dictionaries = new Dictionary<Language, Dictionary<string, string>>();
        private readonly Dictionary<Language, string> m_DictExtension = new Dictionary<Language, string>();
        private readonly Dictionary<Language, bool> m_DictIsLatin = new Dictionary<Language, bool>();

        /// <summary>
        /// The first access runs the constructor, which does all the resource loading and logs any
        /// missing files at that moment.
        /// </summary>
        public static TextManager m_Inst
        {
            get
            {
                if(_Inst == null) 
                {
                    _Inst = new TextManager();
                }
                return _Inst;
            }
        }

        private TextManager()
        {
            // Each call reads Std/Text/Trad_<tag>; for example, French loads Std/Text/Trad_fr-FR.
            // A false third argument marks the language as not Latin for IsLatinLanguage.
            // Dictionary.Add throws if the same language is loaded twice.
            LoadDictionary(Language.English, "en-US");
            LoadDictionary(Language.French,  "fr-FR");
            LoadDictionary(Language.Norwegian, "no-NO");
            LoadDictionary(Language.Swedish, "sv-SE");
            LoadDictionary(Language.Spanish, "es-ES");
            LoadDictionary(Language.Korean, "ko-KR", false);
            LoadDictionary(Language.Italian, "it-IT");
            LoadDictionary(Language.Danish, "da-DK");
            LoadDictionary(Language.German, "de-DE");
            LoadDictionary(Language.Russian, "ru-RU", false);
            LoadDictionary(Language.ChineseTraditional, "zh-TW", false);
            LoadDictionary(Language.Finnish, "fi-FI");
            LoadDictionary(Language.Dutch, "nl-NL");
            LoadDictionary(Language.Basque, "eu-ES");
            LoadDictionary(Language.Estonian, "et-EE");
            LoadDictionary(Language.Turkish, "tr-TR", false);
            LoadDictionary(Language.Czech, "cs-CZ", false);
            LoadDictionary(Language.Lithuanian, "lt-LT", false);
            LoadDictionary(Language.Hungarian, "hu-HU");
            LoadDictionary(Language.Japanese, "ja-JP", false);
            LoadDictionary(Language.Galego, "gl-ES");
            LoadDictionary(Language.Romanian, "ro-RO", false);
            LoadDictionary(Language.BrazilianPortuguese, "pt-BR");
            LoadDictionary(Language.Polish, "pl-PL");
            LoadDictionary(Language.Ukrainian, "uk-UA", false);
            CheckDictionaries();
        }

        /// <summary>
        /// Uses the first dictionary in the collection as the reference and compares it with each
        /// other dictionary in both directions, so a key found on only one side is reported
        /// whichever side holds it.
        /// </summary>
        private void CheckDictionaries()
        {
            Dictionary<string, string>[] pDictionaries = new List<Dictionary<string, string>>(m_Dictionaries.Values).ToArray();
            
            for(int i=1; i<pDictionaries.Length; i++)
            {
                CompareDictionaries(pDictionaries[0], pDictionaries[i]);
                CompareDictionaries(pDictionaries[i], pDictionaries[0]);
            }
        }

        /// <summary>
        /// Reports each key of _Dico1 that is missing from _Dico2, naming _Dico2 by its
        /// LanguageName entry or "Unknown Dico". Nothing is logged unless
        /// AppStatusManager.m_DebugText is set.
        /// </summary>
        private void CompareDictionaries(Dictionary<string, string> _Dico1, Dictionary<string, string> _Dico2)
        {
            foreach(string pKey in _Dico1.Keys)
            {
                if(!_Dico2.ContainsKey(pKey))
                {
                    string pDicoName = "Unknown Dico";
                    
                    if(_Dico2.ContainsKey("LanguageName")) 
                    {
                        pDicoName = _Dico2["LanguageName"];
                    }
                    
                    if(AppStatusManager.m_DebugText)
                    {
                        Debug.LogError("Dictionary " + pDicoName + " missing key " + pKey);
                    }
                }
            }
        }

        public Dictionary<string, string> GetDictionary(Language _Language)
        {
            return m_Dictionaries[_Language];
        }
        
        public static string GetExtension(Language _Language)
        {
            return m_Inst.m_DictExtension[_Language];
        }

        //Simple implementation that just returns _key value if no translation found
        private static readonly List<string> m_LUnknownKey = new List<string>();
        
        /// <summary>
        /// Looks the key up in the current language's dictionary. A missing key is returned
        /// unchanged and is logged only the first time, because m_LUnknownKey keeps every reported
        /// key for the rest of the run.
        /// </summary>
        private static string GetParametrisedWord(string _Key)
        {
            Dictionary<string, string> pDico = m_Inst.GetDictionary(AppStatusManager.GetCurrentLanguage());
            
            if(!pDico.ContainsKey(_Key))
            {
                if(!m_LUnknownKey.Contains(_Key))
                {
                    Debug.Log("Localization : Key unknown : " + _Key);
                    
                    m_LUnknownKey.Add(_Key);
                }

                return _Key;
            }

            return pDico[_Key];
        }
        
        /// <summary>
        /// The text always goes through string.Format, even with no arguments, so literal braces in
        /// a translation must be doubled. Example: the value "Level {0}" with argument 3 gives
        /// "Level 3".
        /// </summary>
        public static string Get(string _Key, params object[] _Args) 
        {
            return string.Format(GetParametrisedWord(_Key), _Args);
        }

        private void LoadDictionary(Language _Language, string _extensionName, bool _IsLatin = true)
        { 
            m_Dictionaries.Add(_Language, Parse("Std/Text/Trad_" + _extensionName));
            m_DictExtension.Add(_Language, _extensionName);
            m_DictIsLatin.Add(_Language, _IsLatin);
        }
        
        /// <summary>
        /// If the resource or its text is missing, an error is logged and an empty dictionary is
        /// returned, so every key in that language falls back to the key itself.
        /// </summary>
        private Dictionary<string, string> Parse(string resourceName)
        {
            TextAsset rsc = (TextAsset) Resources.Load(resourceName);

            if(rsc == null || rsc.text == null)
            {
                Debug.LogError("No text found for resource: " + resourceName);
                return new Dictionary<string, string>();
            }

            return TranslationParser.parse(rsc.text);
        }

		public static bool IsLatinLanguage(Language _Language)
		{
			return m_Inst.m_DictIsLatin[_Language];
		}

        public static bool IsLanguageWithRequiresForceSplitLine()
        {
            TextManager.Language pLanguage = AppStatusManager.GetCurrentLanguage();
            return (Array.IndexOf(LanguagesWithForceSplitLines, pLanguage) != -1);
        }

        private static readonly Dictionary<string, Language> cultureToLanguageMap = new Dictionary<string, Language>{
            {"fr-FR", Language.French},
            {"nb-NO", Language.Norwegian},
            {"nn-NO", Language.Norwegian},
            {"fi-FI", Language.Finnish},
            {"en-US", Language.English},
        };

        /// <summary>
        /// Matches on the exact culture Name: "nb-NO" and "nn-NO" both give Norwegian, while
        /// "fr-CA" or "de-DE" give English.
        /// </summary>
        public static Language GetLanguageFromCultureInfo(CultureInfo cultureInfo)
        {
            Language lang;
            if (!cultureToLanguageMap.TryGetValue(cultureInfo.Name, out lang)) {
                // Default to English for any culture that is not mapped
                return Language.English;
            }
            return lang;
        }
	}
}
