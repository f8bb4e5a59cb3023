/*
 * Holds public static, reassignable settings describing one language: index, key, display name and
 * image file.
 */
namespace Language.tc
{
    public class Config
    {
        public static int LanguageIndex = 6;
        public static string LanguageKey = "zh-TW";
        public static string LanguageName = "繁體中文";
        public static string languageimagename = "image.png";
    }
}
