/*
 * Declares payload events for play control, background music control and shortcut enable state.
 * PlayControlState wraps a PlayStateEnum value.
 */
using System;
using VidHacker_Common.Utilities.Enums;
using VidHacker_Common.Utilities.EventClass;

namespace VidHacker_Common.Utilities.Events
{
    public class EventPlayControlNotify : Eventbasic<PlayControlState>
    {
        
    }
    /// <summary>
    /// 背景音乐播放器的控制
    /// </summary>
    public class EventBGMPlayControlNotify : Eventbasic<PlayControlState>
    {
        
    }

    /// <summary>
    /// 快捷键启用状态通知
    /// </summary>
    public class EventShortCutEnableNotify : Eventbasic<Boolean>
    {

    }
    public class PlayControlState
    {
        public PlayStateEnum State { get; set;}
    }
}
