/*
 * Plain property classes for one activity entry. Root wraps a single ActiveInfoModel, which holds
 * an id, a description, display and enable flags, event names, a start and end time, an update
 * stamp and a Configer. Configer groups a float part and a full part. The float part has a size
 * and an image string for each pointer state. The full part has a size, a background, a button and
 * a close button. FullButton adds language-tagged text, a link and a Position. The only method,
 * DownloadToFileSaver, returns at once when isEnable is false.
 */
using Core.Json;
using System.Collections.Generic;
using Newtonsoft.Json;
using Resource.Utilities;
using VidHacker_Common.Utilities;

namespace VidHacker_Common.Model.Active;

public class Root
{
    public ActiveInfoModel activeInfo { get; set; }
}

public class ActiveInfoModel
{
    public int id { get; set; }
    public string desc { get; set; }
    public bool isExpandOnce { get; set; }
    public bool isAutoShow { get; set; }
    public bool isEnable { get; set; }
    public int type { get; set; }
    public string eventName { get; set; }
    public string eventLabel { get; set; }
    public long startTime { get; set; }
    public long endTime { get; set; }

    public long updated_at { get; set; }

    public Configer configer { get; set; }

    internal void DownloadToFileSaver()
    {
        if (!isEnable)
        {
            return;
        }
    }
}

public class Configer
{
    public string fullEvent { get; set; }

    public bool floatEnable { get; set; }

    public FloatSize floatSize { get; set; }

    public floatConfiger floatConfiger { get; set; }

    public FullSize fullSize { get; set; }

    public string fullBackground { get; set; }

    public FullButton fullButton { get; set; }

    public CloseButton closeButton { get; set; }
}

public class FloatSize
{
    public double width { get; set; }

    public double height { get; set; }
}

public class floatConfiger
{
    public int type { get; set; }

    public string gif { get; set; }

    public string normal { get; set; }

    public string hover { get; set; }

    public string click { get; set; }
}

public class FullSize
{
    public double width { get; set; }

    public double height { get; set; }
}

public class TextItem
{
    public string text { get; set; }

    public string language { get; set; }
}

public class Position
{
    public double left { get; set; }

    public double bottom { get; set; }

    public double width { get; set; }

    public double height { get; set; }
}

public class FullButton
{
    /// <summary>
    /// One entry per language, so a caller can pick the label whose language matches.
    /// </summary>
    public List<TextItem> text { get; set; }

    public int type { get; set; }

    public string normal { get; set; }

    public string hover { get; set; }

    public string click { get; set; }

    public string link { get; set; }

    public int cornerRadius { get; set; }

    public Position position { get; set; }

    /// <summary>
    /// The @ prefix lets the C# keyword event serve as the property name, so the member is named
    /// event.
    /// </summary>
    public string @event { get; set; }
}
