/*
 * Keeps a thread-safe map from annotation type strings to the icons and title used to draw clips
 * of that type, where MapStyle adds or replaces an entry and GetStyle looks one up.
 */
using System.Collections.Concurrent;
using System.Windows.Media;

namespace VidHacker_Common.Utilities;

public class ClipStyle
{
    public ImageSource Icon { get; set; }
    
    public ImageSource IconHover { get; set; }

    public ImageSource IconCheck { get; set; }

    public ImageSource TrackIcon { get; set; }
    
    public string Title { get; set; }
}

public class ClipStyleManager : IClipStyleManager
{
    private readonly ConcurrentDictionary<string, ClipStyle> clipStyleMaps =
        new();

    public bool GetStyle(string annotationType, out ClipStyle style)
    {
        return clipStyleMaps.TryGetValue(annotationType, out style);
    }

    public void MapStyle(string annotationType, ClipStyle style)
    {
        // A later mapping for the same type replaces the earlier one.
        clipStyleMaps.AddOrUpdate(annotationType, style, (p, c1) => style);
    }
}
