using System.Runtime.Serialization;
using Utilities;

namespace VidHacker_Common.Model
{
    /// <summary>
    /// 视频特效的轨道基类（只有开始 结束 时长）
    /// </summary>
    [DataContract]
    public class ConfigTrackBase
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        [DataMember(Name = "begin")]
        public double begin { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        [DataMember(Name = "end")]
        public double end { get; set; }

        /// <summary>
        /// 持续时间
        /// </summary>
        [DataMember(Name = "duration")]
        public double duration { get; set; }
    }
}
