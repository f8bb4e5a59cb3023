using System.Runtime.Serialization;

namespace VidHacker_Common.Model
{
    /// <summary>
    /// 视频效果：马赛克效果
    /// </summary>
    [DataContract]
    public class MosaicTrack : ConfigTrackBase
    {
        /// <summary>
        /// 视频效果：马赛克效果 - 马赛克区域
        /// </summary>
        [DataMember(Name = "rect")]
        public CRect rect { get; set; }

        /// <summary>
        /// 视频效果：马赛克效果 - 圆角大小
        /// </summary>
        [DataMember(Name = "radius")]
        public double radius { get; set; }

        /// <summary>
        /// 视频效果：马赛克效果 - 马赛克模糊范围
        /// </summary>
        [DataMember(Name = "blurRadius")]
        public double blurRadius { get; set; }

        /// <summary>
        /// 视频效果：马赛克效果 - 马赛克/聚光灯类型
        /// </summary>
        [DataMember(Name = "type")]
        public int type { get; set; }
    }

}
