/*
 * Switches the WPF application's UI language by swapping merged resource dictionaries that come
 * from language pack assemblies. On the first SetLanguage call, the pack list is built in two
 * steps: first from the already-loaded assembly that exports a type whose full name contains
 * "Language.Default", then from each file in the Languages folder under the base directory. Each
 * pack's public type named Config supplies its key, name, index and flag image through reflection.
 * SetLanguage removes the old language dictionaries, merges the chosen pack's Language.xaml, may
 * save the key to config, maps the culture name to a LanguageType and raises LanguageChangedEvent.
 * The three lookup tables filled by the private constructor turn that LanguageType into domain,
 * short and service names.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Threading;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Linq;
using System.Diagnostics;
using System.IO;
using Utilities.Config;
using Utilities.Extensions;
using Utilities.AppTool;
using Utilities.UI.Photo;
using System.Windows.Media;

namespace Resource.Utilities
{
    /// <summary>
    /// a tool for switching language
    /// </summary>
    public class LanguageSwitchTool
    {
        /// <summary>
        /// Created lazily by Instance; with the constructor private, Instance is the usual way to
        /// reach the tool.
        /// </summary>
        private static LanguageSwitchTool switchTool;

        public delegate void LanguageChangedEventHandle();

        /// <summary>
        /// event for switching language
        /// </summary>
        public event LanguageChangedEventHandle LanguageChangedEvent;

        /// <summary>
        /// Set by SetLanguageType at the end of SetLanguage, and holds the enum's zero value until
        /// then; the three name properties below index their tables with it.
        /// </summary>
        public LanguageType LanguageType { get; set; }

        /// <summary>
        /// Holds the key SetLanguage used, either passed in or read from config, even when no
        /// loaded pack matched it, so it can differ from the strings on screen.
        /// </summary>
        public string CultureName { get; private set; }

        /// <summary>
        /// Maps each LanguageType to the domain suffix used for URL hosts; zh and en both map to
        /// "com".
        /// </summary>
        private Dictionary<LanguageType, string> _domainNameDic;
        /// <summary>
        /// return the domain name of language for url host
        /// </summary>
        public string LanguageDomainName
        {
            get
            {
                // Throws KeyNotFoundException for a LanguageType value that has no entry; the size
                // check in InitDomainName throws at construction when the table and the enum
                // differ in length.
                return _domainNameDic[this.LanguageType];
            }
        }

        /// <summary>
        /// Short names; here zh maps to "ch", while the service table uses "zh".
        /// </summary>
        private Dictionary<LanguageType, string> _sortHandNameDic;
        /// <summary>
        /// return the sorthand name of language
        /// </summary>
        public string LanguageSortHandName
        {
            get
            {
                return _sortHandNameDic[this.LanguageType];
            }
        }

        /// <summary>
        /// Service names; tc maps to "tw" here, while the short-name and domain tables use "tc".
        /// </summary>
        private Dictionary<LanguageType, string> _serviceFullNameDic;
        /// <summary>
        /// return the full name of language for service, may have the diffent case of SortHandName
        /// </summary>
        public string LanguageFullNameOfService
        {
            get
            {
                return this._serviceFullNameDic[this.LanguageType];
            }
        }

        public static string SystemCultureName { get; set; } = "en-US";

        public static LanguageSwitchTool Instance
        {
            get
            {
                // The first access runs the constructor, so the three name tables are ready before
                // any SetLanguage call.
                if (switchTool == null)
                {
                    switchTool = new LanguageSwitchTool();
                }
                return switchTool;
            }
        }

        /// <summary>
        /// language list
        /// </summary>
        public List<LanguageModel> languageList = new List<LanguageModel>();

        private LanguageSwitchTool()
        {
            // Filling the tables here lets the name properties work even if SetLanguage is never
            // called, as long as LanguageType holds a listed value.
            InitParameter();
        }

        /// <summary>
        /// initialize the parameter
        /// </summary>
        private void InitParameter()
        {
            InitDomainName();
            InitSortHandName();
            InitServiceFullName();
        }

        /// <summary>
        /// initialize the dictionary of domain name
        /// </summary>
        private void InitDomainName()
        {
            _domainNameDic = new Dictionary<LanguageType, string>();
            _domainNameDic.Add(LanguageType.zh, "com");
            _domainNameDic.Add(LanguageType.en, "com");
            _domainNameDic.Add(LanguageType.ar, "ar");
            _domainNameDic.Add(LanguageType.de, "de");
            _domainNameDic.Add(LanguageType.es, "es");
            _domainNameDic.Add(LanguageType.fr, "fr");
            _domainNameDic.Add(LanguageType.ja, "jp");
            _domainNameDic.Add(LanguageType.it, "it");
            _domainNameDic.Add(LanguageType.pt, "br");
            _domainNameDic.Add(LanguageType.tc, "tc");
            _domainNameDic.Add(LanguageType.kr, "kr");

            // Catches an enum member that has no domain entry: with the 11 entries here, an enum
            // of 12 members throws at construction, which makes the first Instance access fail. A
            // duplicate Add would already throw ArgumentException above.
            if (Enum.GetValues(typeof(LanguageType)).Length != _domainNameDic.Count)
            {
                throw new Exception("The number of domain names does not match the number of enumeration(<LanguageType>).");
            }
        }

        private void InitSortHandName()
        {
            _sortHandNameDic = new Dictionary<LanguageType, string>();
            _sortHandNameDic.Add(LanguageType.en, "en");
            _sortHandNameDic.Add(LanguageType.ar, "ar");
            _sortHandNameDic.Add(LanguageType.de, "de");
            _sortHandNameDic.Add(LanguageType.es, "es");
            _sortHandNameDic.Add(LanguageType.fr, "fr");
            _sortHandNameDic.Add(LanguageType.ja, "ja");
            // The value "ch" is what LanguageSortHandName returns for zh, and SetLanguage copies
            // it into SoftwareInfo.CurrentLang.
            _sortHandNameDic.Add(LanguageType.zh, "ch");
            _sortHandNameDic.Add(LanguageType.it, "it");
            _sortHandNameDic.Add(LanguageType.pt, "pt");
            _sortHandNameDic.Add(LanguageType.tc, "tc");
            _sortHandNameDic.Add(LanguageType.kr, "kr");
            if (Enum.GetValues(typeof(LanguageType)).Length != _domainNameDic.Count)
            {
                throw new Exception("The number of sorthand names does not match the number of enumeration(<LanguageType>).");
            }
        }

        /// <summary>
        /// init service language names, for update, report, survey...
        /// </summary>
        private void InitServiceFullName()
        {
            _serviceFullNameDic = new Dictionary<LanguageType, string>();
            _serviceFullNameDic.Add(LanguageType.en, "en");
            _serviceFullNameDic.Add(LanguageType.ar, "ar");
            _serviceFullNameDic.Add(LanguageType.de, "de");
            _serviceFullNameDic.Add(LanguageType.es, "es");
            _serviceFullNameDic.Add(LanguageType.fr, "fr");
            _serviceFullNameDic.Add(LanguageType.ja, "ja");
            _serviceFullNameDic.Add(LanguageType.zh, "zh");
            _serviceFullNameDic.Add(LanguageType.it, "it");
            _serviceFullNameDic.Add(LanguageType.pt, "pt");
            // Traditional Chinese goes to services as "tw", the same value GetServerAcceptLanguage
            // returns for a saved "zh-tw" key.
            _serviceFullNameDic.Add(LanguageType.tc, "tw");
            _serviceFullNameDic.Add(LanguageType.kr, "kr");
            if (Enum.GetValues(typeof(LanguageType)).Length != _domainNameDic.Count)
            {
                throw new Exception("The number of service support full names does not match the number of enumeration(<LanguageType>).");
            }
        }

        /// <summary>
        /// An empty languageKey falls back to the saved config value; the saved value is only
        /// written when saveConfig is set and the key matches a loaded pack and differs from it.
        /// </summary>
        public void SetLanguage(string languageKey = "", bool saveConfig = true)
        {
            // The saved key is read first because it serves twice: as the fallback for an empty
            // languageKey, and as the value compared below so that an unchanged choice is not
            // written again.
            var configLanguage = ConfigTool.Instance.GetValueOfNode<string>(CRootKey.Config, CSecondNodeKey.Language);

            if (this.languageList.Count == 0)
            {
                // Packs are discovered once. Later calls reuse the list, so packs added to the
                // Languages folder after the first call are not seen.
                this.GetLanguageList();
            }

            if (this.languageList.Count == 0)
            {
                // With no packs at all, nothing changes: CultureName, LanguageType and the event
                // are all left untouched.
                return;
            }

            if (string.IsNullOrEmpty(languageKey))
            {
                languageKey = configLanguage;
            }

            // The match is exact and case-sensitive, so a key "fr-fr" does not find a pack keyed
            // "fr-FR".
            var currentLanguage = this.languageList.FirstOrDefault(p => p.LKey.Equals(languageKey));
            if (currentLanguage != null)
            {
                // The old language dictionaries come out before the new one goes in, so only one
                // pack's strings stay merged into the application resources.
                this.RemoveCurrentLanguage();
                Application.Current.Resources.MergedDictionaries.Add(currentLanguage.LResource);

                if (saveConfig && configLanguage != currentLanguage.LKey)
                {
                    // Writes only on a real change. For example, with "en-US" saved, choosing
                    // "de-DE" writes it, while choosing "en-US" writes nothing.
                    ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Config, CSecondNodeKey.Language, currentLanguage.LKey, true);
                }

            }

            // This is set even when no pack matched. In that case LanguageType follows the key
            // while the merged strings stay those of the previous pack.
            this.CultureName = languageKey;

            this.SetLanguageType();

            // Receives the short name, e.g. "ch" for "zh-CN".
            SoftwareInfo.CurrentLang = this.LanguageSortHandName;

            // Raised on every call that finds at least one pack, whether or not the language
            // actually changed.
            this.LanguageChangedEvent?.Invoke();
        }

        /// <summary>
        /// Reduces the thread's UI culture to one of the names SetLanguageType recognises,
        /// defaulting to "en-US". The checks are ordered substring tests, and the first one that
        /// matches wins.
        /// </summary>
        private string MatchCurrentThreadCulture()
        {
            var cultureName = "en-US";

            var systemLanguageKey = Thread.CurrentThread.CurrentUICulture.Name;
            if (!string.IsNullOrEmpty(systemLanguageKey))
            {
                if (systemLanguageKey.Contains("de-"))
                {
                    cultureName = "de-DE";
                }
                else if (systemLanguageKey.Contains("es-"))
                {
                    cultureName = "es-MX";
                }
                else if (systemLanguageKey.Contains("fr-"))
                {
                    cultureName = "fr-FR";
                }
                else if (systemLanguageKey.Contains("ja-"))
                {
                    cultureName = "ja-JP";
                }
                else if (systemLanguageKey.ToLower().Equals("zh-hk") || systemLanguageKey.ToLower().Equals("zh-tw") || systemLanguageKey.ToLower().Equals("zh-mo"))
                {
                    cultureName = "TW-zh";
                }
                else if (systemLanguageKey.Contains("zh-") || systemLanguageKey.Contains("hans"))
                {
                    cultureName = "zh-CN";
                }
            }
            return cultureName;
        }

        /// <summary>
        /// delete the current language resource
        /// </summary>
        private void RemoveCurrentLanguage()
        {
            Collection<ResourceDictionary> resources = Application.Current.Resources.MergedDictionaries;
            // Dictionaries are recognised by "Language" anywhere in their Source path, and ones
            // without a Source are kept. ToList copies the matches first, since removing from
            // MergedDictionaries while enumerating it would throw.
            var languages = resources?.Where(p => p.Source?.OriginalString.Contains("Language") == true)?.ToList();
            if (languages != null)
            {
                for (int i = 0; i < languages.Count(); i++)
                {
                    Application.Current.Resources.MergedDictionaries.Remove(languages[i]);
                }
            }
        }

        /// <summary>
        /// get the list of language
        /// </summary>
        private void GetLanguageList()
        {
            try
            {
                // The default pack is read first, so it heads the list and its file name is
                // already known when the folder is scanned.
                this.LoadDefaultLanguage();

                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages");
                if (Directory.Exists(path))
                {
                    var files = Directory.GetFiles(path);

                    if (files != null)
                    {
                        foreach (var file in files)
                        {
                            // Skips a file whose name equals the file name of an already loaded
                            // pack, e.g. a copy of the default pack's assembly placed in the
                            // folder.
                            if (this.languageList.FirstOrDefault(p => Path.GetFileName(p.AssmeblyPath) == Path.GetFileName(file)) == null)
                            {
                                this.ReadLanguage(file);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure here ends the scan but keeps every pack added before it.
                Trace.TraceError("Get language list failed: " + ex.ToString());
            }
        }

        private void LoadDefaultLanguage()
        {
            // Only the first loaded assembly that exports a matching type is read, because of the
            // break below.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                try
                {
                    // Reading ExportedTypes can throw, for example on dynamic assemblies; such
                    // assemblies are skipped rather than stopping the search.
                    if (assembly.ExportedTypes.FirstOrDefault(p => p.FullName.Contains("Language.Default")) == null) { continue; }
                }
                catch (Exception)
                {
                    continue;
                }

                this.ReadAssemably(assembly, assembly.Location);
                break;
            }
        }

        /// <summary>
        /// Every file in the folder is tried. Non-assembly files throw on loading, and the empty
        /// catch drops them.
        /// </summary>
        private void ReadLanguage(string path)
        {
            try
            {
                // Loading from bytes leaves the file unlocked; the assembly has no Location.
                var assembly = Assembly.Load(File.ReadAllBytes(path));
                this.ReadAssemably(assembly, path);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Only the first exported type named Config is read. Its model is added even when some
        /// fields are absent, which leaves those properties null, or zero for LIndex.
        /// </summary>
        private void ReadAssemably(Assembly assembly, string path)
        {
            if (assembly.ExportedTypes != null)
            {
                if (assembly.ExportedTypes.Count() > 0)
                {
                    foreach (var exportType in assembly.ExportedTypes)
                    {
                        if (exportType.Name == "Config")
                        {
                            var languageModel = new LanguageModel();
                            // Values are read with a null target, which gives values only for
                            // static fields and constants.
                            var fieldInfos = assembly.GetType(exportType.FullName).GetFields();
                            foreach (var fieldInfo in fieldInfos)
                            {
                                switch (fieldInfo.Name.ToLower())
                                {
                                    case "languagekey":
                                        languageModel.LKey = fieldInfo.GetValue(null)?.ToString();
                                        break;
                                    case "languagename":
                                        languageModel.LName = fieldInfo.GetValue(null)?.ToString();
                                        break;
                                    case "languageindex":
                                        // If the text does not parse, TryParse sets LIndex to 0.
                                        int.TryParse(fieldInfo.GetValue(null)?.ToString(), out languageModel.LIndex);
                                        break;
                                    case "languageimagename":
                                        languageModel.LImageName = fieldInfo.GetValue(null)?.ToString();
                                        // The manifest resource name is built from the assembly
                                        // name, e.g. "Lang.fr" plus "flag.png" gives
                                        // "Lang.fr.flag.png".
                                        this.ReadLanguageImage(languageModel, assembly.GetManifestResourceStream(assembly.GetName().Name + "." + languageModel.LImageName));
                                        // The dictionary is created only inside this case, so a
                                        // Config type without a LanguageImageName field yields a
                                        // model with a null LResource. The module file name loses
                                        // its extension: a module "Lang.fr.dll" gives
                                        // "/Lang.fr;component/Language.xaml".
                                        this.ReadLanguageResource(languageModel, $"/{Path.GetFileNameWithoutExtension(assembly.ManifestModule.ScopeName)};component/Language.xaml");
                                        break;
                                }
                            }
                            languageModel.AssmeblyPath = path;
                            this.languageList.Add(languageModel);

                            return;
                        }
                    }
                }
            }
        }

        private void ReadLanguageImage(LanguageModel languageModel, Stream stream)
        {
            if (stream == null)
            {
                return;
            }

            // The buffer is sized from the stream length. Read may return fewer bytes than
            // requested, so the loop continues until the buffer is full.
            byte[] data = new byte[stream.Length];
            int offset = 0;
            do
            {
                offset += stream.Read(data, offset, data.Length - offset);
            }
            while (offset < data.Length);

            languageModel.LImageSource = ImageHelper.GetBitMapSource(data);
        }

        private void ReadLanguageResource(LanguageModel languageModel, string xamlPath)
        {
            var uri = new Uri(xamlPath, UriKind.Relative);
            languageModel.LResource = new ResourceDictionary();
            // Setting Source loads the XAML right away. A missing dictionary throws, which ends up
            // in the catch of ReadLanguage or GetLanguageList.
            languageModel.LResource.Source = uri;
        }

        private void SetLanguageType()
        {
            LanguageType language = LanguageType.en;
            // Comparison is case-insensitive through ToLower. A null or unknown name keeps en, and
            // both "TW-zh" from MatchCurrentThreadCulture and "zh-TW" give tc.
            switch (this.CultureName?.ToLower())
            {
                case "en-us":
                    language = LanguageType.en;
                    break;
                case "ja-jp":
                    language = LanguageType.ja;
                    break;
                case "it-it":
                    language = LanguageType.it;
                    break;
                case "fr-fr":
                    language = LanguageType.fr;
                    break;
                case "de-de":
                    language = LanguageType.de;
                    break;
                case "ar-ar":
                    language = LanguageType.ar;
                    break;
                case "zh-cn":
                    language = LanguageType.zh;
                    break;
                case "tw-zh":
                case "zh-tw":
                    language = LanguageType.tc;
                    break;
                case "es-mx":
                    language = LanguageType.es;
                    break;
                case "ko-kr":
                    language = LanguageType.kr;
                    break;
                case "pt-br":
                    language = LanguageType.pt;
                    break;
            }

            this.LanguageType = language;
        }


        public string GetServerAcceptLanguage()
        {
            // Reads the saved config value rather than CultureName, so after SetLanguage(key,
            // false) the result reflects the saved key, not the active one.
            var lang = ConfigTool.Instance.GetValueOfNode<string>(CRootKey.Config, CSecondNodeKey.Language)?.ToLower();
            if (lang.IsNullOrEmpty())return "en";

            string language;
            // Ordered substring tests where the first hit wins: "zh-cn" gives "zh", "es-mx" gives
            // "es", "ko-kr" gives "kr" and "pt-br" gives "pt". A saved "en-us" matches none of
            // them and gives "en".
            if (lang.Contains("zh-cn")) {
                language = "zh";
            } else if (lang.Contains("zh-tw")) {
                language = "tw";
            } else if (lang.Contains("ja")) {
                language = "ja";
            } else if (lang.Contains("fr")) {
                language = "fr";
            } else if (lang.Contains("de")) {
                language = "de";
            } else if (lang.Contains("es")) {
                language = "es";
            } else if (lang.Contains("ar")) {
                language = "ar";
            }else if(lang.Contains("it")){
                language = "it";
            }else if(lang.Contains("pt")){
                language = "pt";
            } else if (lang.Contains("kr")) {
                language = "kr";
            }
            else {
                language = "en";
            }
            return language;
        }
    }

    /// <summary>
    /// One discovered language pack, filled by ReadAssemably from the static fields of the pack's
    /// Config type.
    /// </summary>
    public class LanguageModel
    {
        public string LName { get; set; }

        public string LKey { get; set; }

        /// <summary>
        /// A field rather than a property, so that int.TryParse can write it through out.
        /// </summary>
        public int LIndex;

        public string LImageName { get; set; }

        public ImageSource LImageSource { get; set; }

        public ResourceDictionary LResource { get; set; } // language mapping

        /// <summary>
        /// The scanned file path, or the assembly Location for the default pack. GetLanguageList
        /// compares the file names of these paths to skip packs it has already loaded.
        /// </summary>
        public string AssmeblyPath { get; set; }

    }
}
