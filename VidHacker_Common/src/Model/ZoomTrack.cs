using System.Runtime.Serialization;
using Project.Structure;

namespace VidHacker_Common.Model
{
    /// <summary>
    /// 视频效果：屏幕缩放 - zoomManualPoint 、customAnchor3D 都是锚点
    /// </summary>
    [DataContract]
    public class ZoomTrack : ConfigTrackBase
    {
        /// <summary>
        /// 缩放倍数
        /// </summary>
        [DataMember(Name = "zoomScale")]
        public double zoomScale { get; set; }

        /// <summary>
        /// 缩放开关：当 zoomOpen 为 true 时，表示屏幕缩放功能处于开启状态。
        /// </summary>
        [DataMember(Name = "zoomOpen")]
        public bool zoomOpen { get; set; }

        /// <summary>
        /// 缩放类型
        /// </summary>
        [DataMember(Name = "type")]
        public int type { get; set; }

        /// <summary>
        /// 恢复样式 shown原始效果 beKeep不变效果 empty回到空白
        /// </summary>
        [DataMember(Name = "type1")]
        public string type1 { get; set; }

        /// <summary>
        /// 屏幕缩放位置 - zoomOpen为true时为缩放锚点位置
        /// </summary>
        [DataMember(Name = "zoomManualPoint")]
        public CPoint zoomManualPoint { get; set; }

        /// <summary>
        /// 手动设置centerPoint - zoomOpen为true时为缩放锚点位置
        /// </summary>
        [DataMember(Name = "customAnchor3D")]
        public CPoint customAnchor3D { get; set; }

        /// <summary>
        /// 自动效果，比如 "auto"
        /// </summary>
        [DataMember(Name = "autoEffect")]
        public string autoEffect { get; set; }

        /// <summary>
        /// 是否开启缩放2d
        /// </summary>
        [DataMember(Name = "isAutoZoom2D")]
        public bool isAutoZoom2D { get; set; }

        /// <summary>
        /// 是否开启缩放3d
        /// </summary>
        [DataMember(Name = "isAutoZoom3D")]
        public bool isAutoZoom3D { get; set; }

        /// <summary>
        /// 视频缩放效果-变换矩阵
        /// </summary>
        [DataMember(Name = "transform")]
        public Project.Structure.SModel.TransformMatrix transform { get; set; }
    }

}
