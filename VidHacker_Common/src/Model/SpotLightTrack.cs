using System.Runtime.Serialization;

namespace VidHacker_Common.Model
{
    /// <summary>
     /// 视频效果：聚光灯
     /// </summary>
     [DataContract]
    public class SpotLightTrack : ConfigTrackBase
    {
        /// <summary>
        ///  视频效果：聚光灯 - 聚光灯半径
        /// </summary>
        [DataMember(Name = "spotLightRadius")]
        public double spotLightRadius { get; set; }

        /// <summary>
        ///  视频效果：聚光灯 - 透明度
        /// </summary>
        [DataMember(Name = "maskAlpha")]
        public double maskAlpha { get; set; }

        /// <summary>
        ///  视频效果：聚光灯 - 模糊半径
        /// </summary>
        [DataMember(Name = "blurRadius")]
        public double blurRadius { get; set; }

        /// <summary>
        ///  视频效果：聚光灯 - 聚光区域
        /// </summary>
        [DataMember(Name = "spotLightRect")]
        public CRect spotLightRect { get; set; }

        /// <summary>
        /// Serialized under the same "type" key that the other track subclasses use. MosaicTrack's
        /// comment describes its own type as covering mosaic and spotlight kinds. The values are
        /// not defined in this class.
        /// </summary>
        [DataMember(Name = "type")]
        public int type { get; set; }
    }

}
