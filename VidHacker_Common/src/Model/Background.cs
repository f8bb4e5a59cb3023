/*
 * Data contracts for a background setting and an AI portrait setting. The background holds a style
 * plus a custom entry with an id and colour strings; the portrait holds a crop rectangle, a
 * colour, an enable flag and a progress value. Each DataMember name equals its property name, so
 * the keys match as written.
 */
using System.Runtime.Serialization;

namespace VidHacker_Common.Model;

[DataContract]
public class Background
{
    [DataMember(Name = "style")]
    public string style { get; set; }

    [DataMember(Name = "custom")]
    public Custom custom { get; set; }
}

[DataContract]
public class Custom
{
    [DataMember(Name = "id")]
    public string id { get; set; }

    [DataMember(Name = "colorStrings")]
    public string[] colorStrings { get; set; }
}

[DataContract]
public class AIPortrait
{
    [DataMember(Name = "id")]
    public string id { get; set; }

    [DataMember(Name = "cropRect")]
    public CRect cropRect { get; set; }

    [DataMember(Name = "colorString")]
    public string colorString { get; set; }

    [DataMember(Name = "isEnable")]
    public bool isEnable { get; set; }

    [DataMember(Name = "avatarProgress")]
    public double avatarProgress { get; set; } = 0.5;
}
