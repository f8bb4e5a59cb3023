/*
 * Holds the default language settings as public static fields that any code can read or reassign.
 */
namespace Language.Default
{
    public class Config
    {
        public static int LanguageIndex = 2;
        /// <summary>
        /// 语言唯一标识
        /// </summary>
        public static string LanguageKey = "en-US";

        public static string LanguageName = "English";
        /// <summary>
        /// 语言图片名字
        /// </summary>
        public static string languageimagename = "English.png";

        /// <summary>
        /// Does nothing, since every value is static and needs no instance.
        /// </summary>
        public Config()
        {
        }
    }
}
