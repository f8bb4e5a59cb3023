/*
 * Declares a track line event whose TrackLineState payload holds a TrackType, a subtype string and
 * a checked flag that defaults to true.
 */
using VidHacker_Common.Utilities.Enums;
using VidHacker_Common.Utilities.EventClass;

namespace VidHacker_Common.Utilities.Events
{/// <summary>
/// 轨道改变事件
/// </summary>
 public class EventTrackLineNotify : Eventbasic<TrackLineState>
    {
        
    }

    public class TrackLineState
    {
        public TrackType trackEnum { get; set; }
        public string subType { get; set; }
        public bool isChecked { get; set; } = true;
    }
}
