namespace Language.Default
{
    public class Config
    {
        public static int LanguageIndex = 8; //Index of Language
        /// <summary>
        /// Culture name in language-region form; selects the Brazilian variant rather than plain
        /// pt.
        /// </summary>
        public static string LanguageKey = "pt-BR"; //Language Key
        public static string LanguageName = "Português"; //Name of Language in native language
        /// <summary>
        /// Flag file name repeats LanguageName with .png appended.
        /// </summary>
        public static string languageimagename = "Português.png"; //Name of your flag image
    }
}
