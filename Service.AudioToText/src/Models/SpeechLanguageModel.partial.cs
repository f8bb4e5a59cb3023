/*
 * Describes one selectable speech-recognition language and builds the catalogue users pick from.
 * Each instance holds a recognition code and a resource key. Its displayed name is read from
 * resources on each access and refreshed when the UI language changes. GetLanguageFullName turns
 * the code into the full name stored with a recognition result, and LanguageToCode turns such a
 * full name into a short display code. Those short codes do not always equal the upper-cased
 * recognition code: japanese gives JP, and the two Mandarin variants give SC and TC.
 */
using Project.Structure.SModel;
using Resource.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Service.AudioToText.Models
{
    public class SpeechLanguageModel : ModelBase
    {
        private string _languageCode;
        private string _languageDomain;
        private string _languageNameKey;
        private bool _isSearchHidden;
        /// <summary>
        /// New languages start enabled, so a caller must set IsEnabled to false to turn one off.
        /// </summary>
        private bool _isEnabled = true;
        /// <summary>
        /// The domain is optional, and every catalogue entry passes null. Each instance subscribes
        /// to the shared language-switch event so its LanguageName binding refreshes after a UI
        /// language change. The shown code never unsubscribes, so the switch tool keeps a reference
        /// to every instance created.
        /// </summary>
        public SpeechLanguageModel(string languageCode, string languageNameKey, string domain = null)
        {
            this.LanguageCode = languageCode;
            this.LanguageNameKey = languageNameKey;
            this.LanguageDomain = domain;
            LanguageSwitchTool.Instance.LanguageChangedEvent += UpdateLanguageResources;
        }
        /// <summary>
        /// Builds a fresh list on every call, so each call creates new instances that each register
        /// with the language-switch event. The first nine entries keep their written order, with
        /// auto first. The remaining languages are sorted by LanguageName, which is resolved from
        /// resources at call time, so their order follows the UI language active when the list is
        /// built and is not re-sorted afterwards.
        /// </summary>
        public static List<SpeechLanguageModel> CreateAllLanguages()
        {
            // Two entries share the code cmn, and only their name keys tell simplified from
            // traditional Mandarin; GetLanguageFullName relies on that key to pick the variant.
            var source = new List<SpeechLanguageModel>
        {
            new SpeechLanguageModel("auto", "Audio_Language_Auto", null),
            new SpeechLanguageModel("en", "Audio_Language_English", null),
            new SpeechLanguageModel("fr", "Audio_Language_French", null),
            new SpeechLanguageModel("de", "Audio_Language_German", null),
            new SpeechLanguageModel("ja", "Audio_Language_Japanese", null),
            new SpeechLanguageModel("es", "Audio_Language_Spanish", null),
            new SpeechLanguageModel("cmn", "Audio_Language_Mandarin_Simplified", null),
            new SpeechLanguageModel("cmn", "Audio_Language_Mandarin_Traditional", null),
            new SpeechLanguageModel("ko", "Audio_Language_Korean", null)
        };
            var items = new List<SpeechLanguageModel>
        {
            new SpeechLanguageModel("ar", "Audio_Language_Arabic", null),
            new SpeechLanguageModel("ba", "Audio_Language_Bashkir", null),
            new SpeechLanguageModel("eu", "Audio_Language_Basque", null),
            new SpeechLanguageModel("be", "Audio_Language_Belarusian", null),
            new SpeechLanguageModel("bn", "Audio_Language_Bengali", null),
            new SpeechLanguageModel("bg", "Audio_Language_Bulgarian", null),
            new SpeechLanguageModel("yue", "Audio_Language_Cantonese", null),
            new SpeechLanguageModel("ca", "Audio_Language_Catalan", null),
            new SpeechLanguageModel("hr", "Audio_Language_Croatian", null),
            new SpeechLanguageModel("cs", "Audio_Language_Czech", null),
            new SpeechLanguageModel("da", "Audio_Language_Danish", null),
            new SpeechLanguageModel("nl", "Audio_Language_Dutch", null),
            new SpeechLanguageModel("eo", "Audio_Language_Esperanto", null),
            new SpeechLanguageModel("et", "Audio_Language_Estonian", null),
            new SpeechLanguageModel("fi", "Audio_Language_Finnish", null),
            new SpeechLanguageModel("gl", "Audio_Language_Galician", null),
            new SpeechLanguageModel("el", "Audio_Language_Greek", null),
            new SpeechLanguageModel("he", "Audio_Language_Hebrew", null),
            new SpeechLanguageModel("hi", "Audio_Language_Hindi", null),
            new SpeechLanguageModel("hu", "Audio_Language_Hungarian", null),
            new SpeechLanguageModel("id", "Audio_Language_Indonesian", null),
            new SpeechLanguageModel("ia", "Audio_Language_Interlingua", null),
            new SpeechLanguageModel("ga", "Audio_Language_Irish", null),
            new SpeechLanguageModel("it", "Audio_Language_Italian", null),
            new SpeechLanguageModel("lv", "Audio_Language_Latvian", null),
            new SpeechLanguageModel("lt", "Audio_Language_Lithuanian", null),
            new SpeechLanguageModel("ms", "Audio_Language_Malay", null),
            new SpeechLanguageModel("mt", "Audio_Language_Maltese", null),
            new SpeechLanguageModel("mr", "Audio_Language_Marathi", null),
            new SpeechLanguageModel("mn", "Audio_Language_Mongolian", null),
            new SpeechLanguageModel("no", "Audio_Language_Norwegian", null),
            new SpeechLanguageModel("fa", "Audio_Language_Persian", null),
            new SpeechLanguageModel("pl", "Audio_Language_Polish", null),
            new SpeechLanguageModel("pt", "Audio_Language_Portuguese", null),
            new SpeechLanguageModel("ro", "Audio_Language_Romanian", null),
            new SpeechLanguageModel("ru", "Audio_Language_Russian", null),
            new SpeechLanguageModel("sk", "Audio_Language_Slovakian", null),
            new SpeechLanguageModel("sw", "Audio_Language_Swahili", null),
            new SpeechLanguageModel("sv", "Audio_Language_Swedish", null),
            new SpeechLanguageModel("ta", "Audio_Language_Tamil", null),
            new SpeechLanguageModel("th", "Audio_Language_Thai", null),
            new SpeechLanguageModel("tr", "Audio_Language_Turkish", null),
            new SpeechLanguageModel("uk", "Audio_Language_Ukrainian", null),
            new SpeechLanguageModel("ur", "Audio_Language_Urdu", null),
            new SpeechLanguageModel("ug", "Audio_Language_Uyghur", null),
            new SpeechLanguageModel("vi", "Audio_Language_Vietnamese", null),
            new SpeechLanguageModel("cy", "Audio_Language_Welsh", null),
            new SpeechLanguageModel("tl", "Audio_Language_Filipino", null)
        }.OrderBy((SpeechLanguageModel p) => p.LanguageName).ToList();
            // Appending after the sort keeps the common group at the top; the returned list holds
            // 57 entries.
            source.AddRange(items);
            return source;
        }
        public string LanguageCode
        {
            get { return _languageCode; }
            set { SetProperty(ref _languageCode, value); }
        }
        public string LanguageDomain
        {
            get { return _languageDomain; }
            set { SetProperty(ref _languageDomain, value); }
        }
        /// <summary>
        /// This is the output locale passed to the subtitle service alongside LanguageCode. It is
        /// computed on each read with no change notification, so bindings are not told when the
        /// code or key changes.
        /// </summary>
        public string LanguageOutpotLocate
        {
            get { return this.GetLocate(); }
        }
        /// <summary>
        /// Only two codes yield a locale. The code en gives en-US. The code cmn gives cmn-Hans or
        /// cmn-Hant only when LanguageNameKey is exactly Subtitles_Chinese_Simplified or
        /// Subtitles_Chinese_Traditional. Any other code, or cmn with any other key, returns null,
        /// and all comparisons are ordinal and case-sensitive.
        /// </summary>
        private string GetLocate()
        {
            if ("cmn".Equals(this._languageCode))
            {
                if ("Subtitles_Chinese_Simplified".Equals(this.LanguageNameKey))
                {
                    return "cmn-Hans";
                }
                if ("Subtitles_Chinese_Traditional".Equals(this.LanguageNameKey))
                {
                    return "cmn-Hant";
                }
            }
            else if ("en".Equals(this._languageCode))
            {
                return "en-US";
            }
            return null;
        }
        public string LanguageNameKey
        {
            get { return _languageNameKey; }
            // LanguageName depends on this key, so its change is raised only when SetProperty
            // reports that the key actually changed.
            set { if (SetProperty(ref _languageNameKey, value)) { RaisePropertyChanged(nameof(this.LanguageName)); } }
        }
        /// <summary>
        /// The name is not cached: every read asks the resource manager with the current key. After
        /// a UI language switch the next read returns the new text, and UpdateLanguageResources
        /// only needs to tell bindings to read again.
        /// </summary>
        public string LanguageName
        {
            get
            {
                return ResourceManager.GetResourceValue(this.LanguageNameKey);
            }
        }
        public bool IsSearchHidden
        {
            get { return _isSearchHidden; }
            set { SetProperty(ref _isSearchHidden, value); }
        }
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value); }
        }

        /// <summary>
        /// Converts the code into the full name that SpeechService stores on the recognition
        /// result. A null or empty code returns null, and the lookup trims the code and ignores
        /// case; an unknown code leaves the out value null. For cmn the dictionary value holds both
        /// variants separated by a comma, and the name key picks one. For example, key
        /// Audio_Language_Mandarin_Traditional splits into mandarinSimplified and
        /// mandarinTraditional and returns index 1. A cmn entry with any other key gets the whole
        /// comma-separated string back.
        /// </summary>
        public string GetLanguageFullName()
        {
            if (string.IsNullOrEmpty(this._languageCode))
            {
                return null;
            }
            // 根据语言代码从字典中获取完整名称
            CodeToLanguage.TryGetValue(this._languageCode.Trim(), out var fullName);
            if (_languageCode == "cmn" && fullName != null)
            {
                var fullNames = fullName.Split(',');
                if (this.LanguageNameKey == "Audio_Language_Mandarin_Simplified")
                {
                    fullName = fullNames[0];
                }
                else if (this.LanguageNameKey == "Audio_Language_Mandarin_Traditional")
                {
                    fullName = fullNames[1];
                }
            }

            return fullName;
        }

        /// <summary>
        /// Handler registered in the constructor; raising the LanguageName change makes bindings
        /// fetch the text for the new UI language.
        /// </summary>
        public void UpdateLanguageResources()
        {
            this.RaisePropertyChanged(nameof(LanguageName));
        }
        /// <summary>
        /// Combines the localized name and the code; for example, a key resolving to German with
        /// code de gives German (de).
        /// </summary>
        public override string ToString()
        {
            return $"{LanguageName} ({LanguageCode})";
        }
        /// <summary>
        /// Blank or whitespace search text matches every language. Otherwise the text is
        /// lower-cased with the invariant culture and matched as a substring of the lower-cased
        /// localized name or of the code. So searching de matches code de and also any name
        /// containing de. A null name or code simply counts as no match on that side.
        /// </summary>
        public bool MatchesSearch(string searchText)
        {
            if (string.IsNullOrWhiteSpace(searchText))
                return true;

            var normalizedSearch = searchText.ToLowerInvariant();
            return (LanguageName?.ToLowerInvariant().Contains(normalizedSearch) ?? false) ||
                   (LanguageCode?.ToLowerInvariant().Contains(normalizedSearch) ?? false);
        }

        // 语言代码到完整语言名称的映射字典
        private static readonly Dictionary<string, string> CodeToLanguage = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"auto", "auto"},
            {"en", "english"},
            {"ar", "arabic"},
            {"ba", "bashkir"},
            {"eu", "basque"},
            {"be", "belarusian"},
            {"bn", "bengali"},
            {"bg", "bulgarian"},
            {"yue", "cantonese" },
            {"ca", "catalan"},
            {"hr", "croatian"},
            {"cs", "czech"},
            {"da", "danish"},
            {"nl", "dutch"},
            {"eo", "esperanto"},
            {"et", "estonian"},
            {"fi", "finnish"},
            {"fr", "french"},
            {"gl", "galician"},
            {"de", "german"},
            {"el", "greek"},
            {"he", "hebrew"},
            {"hi", "hindi"},
            {"hu", "hungarian"},
            {"id", "indonesian"},
            {"ia", "interlingua"},
            {"ga", "irish"},
            {"it", "italian"},
            {"ja", "japanese"},
            {"ko", "korean"},
            {"lv", "latvian"},
            {"lt", "lithuanian"},
            {"ms", "malay"},
            {"mt", "maltese"},
            {"cmn", "mandarinSimplified,mandarinTraditional"},
            {"mr", "marathi"},
            {"mn", "mongolian"},
            {"no", "norwegian"},
            {"fa", "persian"},
            {"pl", "polish"},
            {"pt", "portuguese"},
            {"ro", "romanian"},
            {"ru", "russian"},
            {"sk", "slovakian"},
            {"es", "spanish"},
            {"sw", "swahili"},
            {"sv", "swedish"},
            {"tl", "filipino"},
            {"ta", "tamil"},
            {"th", "thai"},
            {"tr", "turkish"},
            {"uk", "ukrainian"},
            {"ur", "urdu"},
            {"ug", "uyghur"},
            {"vi", "vietnamese"},
            {"cy", "welsh"}
        };

        /// <summary>
        /// 语言全称与语言简称映射
        /// </summary>
        public static readonly Dictionary<string, string> LanguageToCode = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"auto", "Auto" },
            {"english", "EN"},
            {"arabic", "AR"},
            {"bashkir", "BA"},
            {"basque", "EU"},
            {"belarusian", "BE"},
            {"bengali", "BN"},
            {"bulgarian", "BG"},
            {"cantonese", "YUE"},
            {"catalan", "CA"},
            {"croatian", "HR"},
            {"czech", "CS"},
            {"danish", "DA"},
            {"dutch", "NL"},
            {"esperanto", "EO"},
            {"estonian", "ET"},
            {"finnish", "FI"},
            {"french", "FR"},
            {"galician", "GL"},
            {"german", "DE"},
            {"greek", "EL"},
            {"hebrew", "HE"},
            {"hindi", "HI"},
            {"hungarian", "HU"},
            {"indonesian", "ID"},
            {"interlingua", "IA"},
            {"irish", "GA"},
            {"italian", "IT"},
            {"japanese", "JP"},
            {"korean", "KO"},
            {"latvian", "LV"},
            {"lithuanian", "LT"},
            {"malay", "MS"},
            {"maltese", "MT"},
            {"mandarinSimplified", "SC"},
            {"mandarinTraditional", "TC"},
            {"marathi", "MR"},
            {"mongolian", "MN"},
            {"norwegian", "NO"},
            {"persian", "FA"},
            {"polish", "PL"},
            {"portuguese", "PT"},
            {"romanian", "RO"},
            {"russian", "RU"},
            {"slovakian", "SK"},
            {"spanish", "ES"},
            {"swahili", "SW"},
            {"swedish", "SV"},
            {"filipino", "TL"},
            {"tamil", "TA"},
            {"thai", "TH"},
            {"turkish", "TR"},
            {"ukrainian", "UK"},
            {"urdu", "UR"},
            {"uyghur", "UG"},
            {"vietnamese", "VI"},
            {"welsh", "CY"}
        };
    }
}
