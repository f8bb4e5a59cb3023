/*
 * Public static, writable fields holding the French locale's index, culture tag, display name and
 * image file.
 */
namespace Language.fr
{
    public class Config
    {
        public static int LanguageIndex = 4;
        public static string LanguageKey = "fr-FR";
        public static string LanguageName = "Français";
        public static string languageimagename = "French.png";
    }
}
