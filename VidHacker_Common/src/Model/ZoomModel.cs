/*
 * Zoom option: the constructor maps None, D2 and D3 to the resource keys Zoom_None, Zoom_2D and
 * Zoom_3D, and any other value falls back to Zoom_None. Title returns the looked-up text on each
 * read, and a language change raises Title so bindings refresh.
 */
using Project.Structure.SModel;
using Resource.Utilities;

namespace VidHacker_Common.Model;

public class ZoomModel : ModelBase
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


    public EnumZoom Zoom { get; set; }

    public ZoomModel(EnumZoom zoom)
    {
        LanguageSwitchTool.Instance.LanguageChangedEvent += Instance_LanguageChangedEvent;
        Zoom = zoom;
        switch (zoom)
        {
            case EnumZoom.None:
                Title = "Zoom_None";
                break;
            case EnumZoom.D2:
                Title = "Zoom_2D";
                break;
            case EnumZoom.D3:
                Title = "Zoom_3D";
                break;
            default:
                Title = "Zoom_None";
                break;
        }
    }

    private void Instance_LanguageChangedEvent()
    {
        RaiseProperty("Title");
    }
}
