using System.Runtime.Serialization;

namespace VidHacker_Common.Model
{
    /// <summary>
    /// 视频水印配置
    /// </summary>
    [DataContract]
    public class WaterMarkConfig
    {
        /// <summary>
        /// 是否启用水印功能
        /// </summary>
        [DataMember(Name = "isEnable")]
        public bool isEnable { get; set; } = true;

        /// <summary>
        /// 视频水印的缩放倍数
        /// </summary>
        [DataMember(Name = "size")]
        public double size { get; set; } = 0.1;

        /// <summary>
        /// 视频水印的不透明度
        /// </summary>
        [DataMember(Name = "opacity")]
        public double opacity { get; set; } = 1;


        /// <summary>
        /// 视频水印位置
        /// </summary>
        [DataMember(Name = "position")]
        public int position { get; set; } = 2;

        /// <summary>
        /// 视频水印位置
        /// </summary>
        [DataMember(Name = "center")]
        public CPoint center { get; set; } 
    }


}
