using System.Runtime.Serialization;

namespace VidHacker_Common.Model
{
    /// <summary>
    ///视频效果：倍速 - voiceConfig.playTrack.speed
    /// </summary>
    [DataContract]
    public class PlayTrack : ConfigTrackBase
    {
        /// <summary>
        /// 倍速
        /// </summary>
        [DataMember(Name = "speed")]
        public double speed { get; set; }

        /// <summary>
        /// 倍速的类型
        /// </summary>
        [DataMember(Name = "type")]
        public int type { get; set; }

        /// <summary>
        /// 是否显示鼠标
        /// </summary>
        [DataMember(Name = "isDisplayCursor")]
        public bool isDisplayCursor { get; set; } = true;
    }

}
