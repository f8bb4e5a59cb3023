using System.Runtime.Serialization;

namespace VidHacker_Common.Model
{
    /// <summary>
    /// 摄像头相对于整个视频画面的比例（0~1的值）
    /// </summary>
    [DataContract]
    public class CameraCustomLayout
    {
        /// <summary>
        /// 摄像头自定义区域
        /// </summary>
        [DataMember(Name = "cameraFrame")]
        public CRect cameraFrame { get; set; } 

        /// <summary>
        /// 录屏自定义区域
        /// </summary>
        [DataMember(Name = "source0Frame")]
        public CRect source0Frame { get; set; } 

        /// <summary>
        /// 背景尺寸与原视频尺寸比例
        /// </summary>
        [DataMember(Name = "backgroundRatio")]
        public double backgroundRatio { get; set; } = 1;
    }

}
