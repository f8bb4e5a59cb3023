/*
 * Export quality option: Title stores the key Export_Quality_ plus the enum member's name and
 * returns its looked-up text on each read, and a language change raises Title so the text
 * refreshes.
 */
using Project.Structure.SModel;
using Resource.Utilities;

namespace VidHacker_Common.Model;

public class SelectQualityModel : ModelBase
{
    private string titleKey = "";

    public string Title
    {
        get => ResourceManager.GetResourceValue(titleKey);
        set
        {
            titleKey = value;
            RaiseProperty("Title");
        }
    }


    public EnumQuality Quality { get; set; }

    public SelectQualityModel(EnumQuality quality)
    {
        LanguageSwitchTool.Instance.LanguageChangedEvent += Instance_LanguageChangedEvent;
        Quality = quality;
        Title = $"Export_Quality_{quality}";
    }

    private void Instance_LanguageChangedEvent()
    {
        RaiseProperty("Title");
    }
}
