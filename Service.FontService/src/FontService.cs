/*
 * Serves two font lists: downloaded fonts stored in the database through FontDBManager, and
 * installed system fonts read through WPF and cached in memory. SynchronousFontData decides, from
 * the version saved in config and the version reported by the server, whether to download the full
 * font list, replaces the table through RequestFont, and raises SynchComplete with whether
 * anything was stored. System fonts exist only in memory, so state updates for them are refused.
 */
using Core.Http;
using Service.Database.Entity;
using Service.FontService.Entity;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Markup;
using System.Windows.Media;
using Utilities.Config;

namespace Service.FontService
{
    /// <summary>
    /// Font service.
    /// </summary>
    public class FontService : IFontService
    {
        /// <summary>
        /// Null until the first GetSystemFonts call; then holds the list built by LoadSystemFonts.
        /// </summary>
        private List<FontModel> _systemFontsCache = null;

        /// <inheritdoc/>
        public event SynchCompleteEvent SynchComplete;

        /// <inheritdoc/>
        public FontDBManager FontDB { get; }

        /// <inheritdoc/>
        public FontService(FontDBManager fontDB)
        {
            FontDB = fontDB;
        }

        /// <inheritdoc/>
        public List<FontModel> GetCustomFonts(bool isRefresh = false)
        {
            return FontDB.GetAllData(isRefresh);
        }

        /// <inheritdoc/>
        public List<FontModel> GetSystemFonts(bool isRefresh = false)
        {
            // Rebuilds on first use or when a refresh is asked for; otherwise the same list
            // instance is returned.
            if (_systemFontsCache == null | isRefresh)
            {
                _systemFontsCache = LoadSystemFonts();
            }
            return _systemFontsCache;
        }

        private List<FontModel> LoadSystemFonts()
        {
            List<FontModel> results = [];

            // Two languages are resolved once per load: the UI language for display names and
            // en-US for the key used to drop duplicates.
            var currentUICulture = XmlLanguage.GetLanguage(CultureInfo.CurrentUICulture.IetfLanguageTag);
            var enUSCulture = XmlLanguage.GetLanguage(CultureInfo.GetCultureInfo("en-US").IetfLanguageTag);

            HashSet<string> internalNames = new HashSet<string>();

            foreach (var fontFamily in Fonts.SystemFontFamilies)
            {
                // en-US is passed as both target and fallback, so the key is the en-US family name
                // or, failing that, the family's Source.
                string internalName = GetFontNameInternal(fontFamily, enUSCulture, enUSCulture);

                // Families with no name, names beginning with "Global ", and any later family
                // sharing an en-US name are skipped, so each en-US name appears once.
                if (string.IsNullOrEmpty(internalName) || internalName.StartsWith("Global ") || internalNames.Contains(internalName))
                    continue;

                string activeName = GetFontNameInternal(fontFamily, currentUICulture, enUSCulture);

                // System fonts get state 1, no size or download URL, type Regular, and keep the
                // en-US name in description while name carries the UI-language name.
                FontModel model = new FontModel
                {
                    name = activeName,
                    type = "Regular",
                    size = 0,
                    download_url = string.Empty,
                    description = internalName,
                    state = 1,
                    local_file_path = string.Empty,
                    is_system_font = true
                };

                results.Add(model);
                internalNames.Add(internalName);
            }
            return results;
        }

        private string GetTypefaceName(FamilyTypeface typeface, XmlLanguage lang)
        {
            if (typeface.AdjustedFaceNames.TryGetValue(lang, out string face))
            {
                if (face.Equals("Normal", StringComparison.OrdinalIgnoreCase))
                    return "Regular";
                return face;
            }

            string weight = typeface.Weight.ToString();
            string style = typeface.Style.ToString();

            if (weight == "Normal" && style == "Normal")
                return "Regular";

            if (style == "Normal")
                return weight;
            if (weight == "Normal")
                return style;

            return $"{weight} {style}";
        }

        /// <summary>
        /// Tries the target language, then the fallback language, then Source, which is not
        /// localized.
        /// </summary>
        private string GetFontNameInternal(FontFamily fontFamily, XmlLanguage targetLang, XmlLanguage fallbackLang)
        {
            if (fontFamily.FamilyNames.TryGetValue(targetLang, out string name))
                return name;

            if (fontFamily.FamilyNames.TryGetValue(fallbackLang, out string fallbackName))
                return fallbackName;

            return fontFamily.Source;
        }

        /// <inheritdoc/>
        public string GetFontName(FontFamily fontFamily, bool isInternal)
        {
            var currentUICulture = XmlLanguage.GetLanguage(CultureInfo.CurrentUICulture.IetfLanguageTag);
            var enUSCulture = XmlLanguage.GetLanguage(CultureInfo.GetCultureInfo("en-US").IetfLanguageTag);

            // Internal names prefer en-US over the UI language and display names reverse that
            // order; both end at Source.
            if (isInternal)
            {
                if (fontFamily.FamilyNames.TryGetValue(enUSCulture, out string enUSName))
                    return enUSName;

                if (fontFamily.FamilyNames.TryGetValue(currentUICulture, out string uiName))
                    return uiName;
            }
            else
            {
                if (fontFamily.FamilyNames.TryGetValue(currentUICulture, out string uiCultureName))
                    return uiCultureName;

                if (fontFamily.FamilyNames.TryGetValue(enUSCulture, out string enUSName))
                    return enUSName;
            }
            return fontFamily.Source;
        }

        /// <inheritdoc/>
        public int SynchronousFontData()
        {
            int res= 0;
            try
            {
                
                string version=ConfigTool.Instance.GetValueOfNode<string>(CRootKey.Assistant, CSecondNodeKey.FontVersion);
                // With no saved version the full list is downloaded straight away.
                if (!string.IsNullOrEmpty(version))
                {
                    // Only the version endpoint is called here; its data.version is expected as a
                    // yyyyMMdd string.
                    var data = HttpFont.FontUpdate();
                    if (data != null)
                    {
                        // Both strings are parsed as calendar days, so a remote value one day
                        // later than the saved one counts as an update; a string in another format
                        // throws and ends in the catch with a result of 0.
                        var datetime_old = DateTime.ParseExact(version, "yyyyMMdd", CultureInfo.InvariantCulture);
                        var datetime_new = DateTime.ParseExact(data.data.version, "yyyyMMdd", CultureInfo.InvariantCulture);
                        // A newer server version triggers a download; otherwise a download happens
                        // only if the local table is empty.
                        if (datetime_new > datetime_old)
                        {//有更新
                            res = RequestFont();
                        }
                        else
                        {
                            //更新本地
                            if (!FontDB.GetAllData().Any())
                            {
                                res = RequestFont();
                            }
                        }
                    }
                    else
                    {
                        // When the version check returns nothing, an empty table still triggers a
                        // download so the list can be filled.
                        if (!FontDB.GetAllData().Any())
                        {
                            res = RequestFont();
                        }
                    }
                }
                else
                {
                    res = RequestFont();
                }
            }
            catch (Exception e)
            {
                // Errors are only logged; the event below still fires, with false.
                Trace.TraceInformation("SynchronousFontData Failed:" + e.Message);
            }

            // Subscribers get true only when at least one row was stored.
            SynchComplete?.Invoke(res > 0);
            return res;
        }

        private int RequestFont()
        {
            int result=0;
            var data = HttpFont.RequestFontData();
            if (data!=null && data.data!=null)
            {
                // Replaces the whole table with the downloaded rows.
                result = FontDB.InsertServiceData(data.data);
                if (result>0)
                {
                    // The saved version advances only when rows were stored, so a failed or empty
                    // download keeps the old version and a later sync tries again.
                    ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Assistant, CSecondNodeKey.FontVersion, data.data.version, true);
                }
            }
            return result;
        }
        /// <inheritdoc/>
        public int UpdateFontState(FontModel fontModel)
        {
            // System fonts are built in memory and have no database row, so nothing is written and
            // 0 is returned.
            if (fontModel.is_system_font)
            {
               return 0;
            }
            return FontDB.UpdateData(fontModel);
        }

        /// <inheritdoc/>
        public delegate void SynchCompleteEvent(bool isUpdate);
    }
}
