using System.Runtime.Serialization;

namespace VidHacker_Common.Model
{
    /// <summary>
    /// 摄像头布局效果
    /// </summary>
    [DataContract]
    public class LayoutTrack : ConfigTrackBase
    {

        /// <summary>
        /// 摄像头自定义的Pos布局，按照比例保存位置区域
        /// </summary>
        [DataMember(Name = "customLayout")]
        public CameraCustomLayout customLayout { get; set; }

        /// <summary>
        /// 相机图层布局类型：alwaysPortrait 竖屏模式没有这个字段
        /// </summary>
        [DataMember(Name = "position")]
        public string position { get; set; }

        /// <summary>
        /// 相机图层布局类型：isFliped
        /// </summary>
        [DataMember(Name = "isFliped")]
        public bool isFliped { get; set; }

        /// <summary>
        /// 摄像头尺寸
        /// </summary>
        [DataMember(Name = "cameraSize")]
        public double cameraSize { get; set; }

        /// <summary>
        /// 摄像头图层圆角大小
        /// </summary>
        [DataMember(Name = "cameraRadius")]
        public double cameraRadius { get; set; }

        /// <summary>
        /// 进出场动效是否启用
        /// </summary>
        [DataMember(Name = "transition")]
        public bool transition { get; set; }

        /// <summary>
        /// 布局类型：0~3 
        /// </summary>
        [DataMember(Name = "type")]
        public int type { get; set; }
    }


}
