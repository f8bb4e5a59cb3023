/*
 * Static fields give Japanese an index, culture tag, native display name and image file name.
 */
namespace Language.jp;


public class Config
{
    public Config()
    {
    }

    public static int LanguageIndex = 5;
    public static string LanguageKey = "ja-JP";
    public static string LanguageName = "日本語";
    public static string languageimagename = "Japanese.png";

}
