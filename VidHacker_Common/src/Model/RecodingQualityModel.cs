/*
 * Recording quality option. The Title setter stores a resource key, Setting_Record_Quality_ plus
 * the enum member's name, while the getter looks the text up on each read. On a language change it
 * raises Title so bindings fetch the new text.
 */
using Project.Structure.SModel;
using Resource.Utilities;

namespace VidHacker_Common.Model;

public class RecodingQualityModel : ModelBase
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


    public EnumRecodingQuality Quality { get; set; }

    public RecodingQualityModel(EnumRecodingQuality quality)
    {
        LanguageSwitchTool.Instance.LanguageChangedEvent += Instance_LanguageChangedEvent;
        Quality = quality;
        Title = $"Setting_Record_Quality_{quality}";
    }

    private void Instance_LanguageChangedEvent()
    {
        RaiseProperty("Title");
    }
}
