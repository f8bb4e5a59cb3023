/*
 * Holds public, static, reassignable settings for a Simplified Chinese language: its key, display
 * name, index and image file name.
 */
namespace Language.ch
{
    /// <summary>
    /// 中文简体
    /// </summary>
    public class Config
    {
        public Config()
        {
        }
        public static string LanguageKey = "zh-CN";
        public static string LanguageName = "简体中文";
        public static int LanguageIndex = 0;
        public static string languageimagename = "Chinese.png";
    }
}
