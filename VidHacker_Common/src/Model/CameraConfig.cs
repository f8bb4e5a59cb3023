using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace VidHacker_Common.Model
{
    /// <summary>
    /// 摄像头的效果：比如头像布局，头像美化效果，背景效果等
    /// </summary>
    [DataContract]
    public class CameraConfig
    {
        /// <summary>
        /// 头像图层的效果：横竖屏不同场景的展示参数
        ///  场景区分：  0 竖屏 alwaysPortrait1V1  1 竖屏 alwaysPortrait9V16  2 横屏 alwaysLandscape  3 自定义布局 custom 
        /// </summary>
        [DataMember(Name = "customLayout")]
        public CameraCustomLayout customLayout { get; set; } 

        /// <summary>
        /// 场景区分：  0 竖屏 alwaysPortrait1V1  1 竖屏 alwaysPortrait9V16  2 横屏 alwaysLandscape  3 自定义布局 custom 
        /// </summary>
        [DataMember(Name = "layoutIndex")]
        public int layoutIndex { get; set; } 

        /// <summary>
        /// 布局翻转
        /// </summary>
        [DataMember(Name = "layoutFlip")]
        public bool layoutFlip { get; set; } 

        /// <summary>
        /// 水平镜像
        /// </summary>
        [DataMember(Name = "horizontalMirror")]
        public bool horizontalMirror { get; set; } 

        /// <summary>
        /// 头像获取装饰颜色的集合
        /// </summary>
        [DataMember(Name = "borderColorStrings")]
        public List<string> borderColorStrings { get; set; }

        /// <summary>
        /// 摄像头图层中 摄像头 区域的百分比 - 开启人像ai模式
        /// </summary>
        [DataMember(Name = "cropRect")]
        public CRect cropRect { get; set; } 

        /// <summary>
        /// 摄像头图层中 摄像头 背景的 区域的百分比 - 开启人像ai模式
        /// </summary>
        [DataMember(Name = "background")]
        public Background background { get; set; } 


        /// <summary>
        /// 人像模式
        /// </summary>
        [DataMember(Name = "aiPortrait")]
        public AIPortrait aiPortrait { get; set; } = new AIPortrait() { };


        /// <summary>
        /// 美颜的效果
        /// </summary>
        [DataMember(Name = "isBeauty")]
        public bool isBeauty { get; set; } = false;

        /// <summary>
        /// 摄像头效果是否启用
        /// </summary>
        [DataMember(Name = "isEnable")]
        public bool isEnable { get; set; } = true;

        /// <summary>
        /// 摄像头尺寸大小
        /// </summary>
        [DataMember(Name = "size")]
        public double size { get; set; } = 0.35;

        /// <summary>
        /// 摄像头四个角的圆角
        /// </summary>
        [DataMember(Name = "round")]
        public double round { get; set; } = 0.5;

        /// <summary>
        /// 摄像头缩放动效是否启用
        /// </summary>
        [DataMember(Name = "isScaledWhenZoom")]
        public bool isScaledWhenZoom { get; set; } = true;

        /// <summary>
        /// 摄像头缩放动效后，摄像头缩放大小变化倍数
        /// </summary>
        [DataMember(Name = "scale")]
        public double scale { get; set; } = 0.8;

        /// <summary>
        /// 摄像头的滤镜效果
        /// </summary>
        [DataMember(Name = "filter")]
        public string filter { get; set; } = "none";

        /// <summary>
        ///借鉴头像布局
        /// </summary>
        [DataMember(Name = "avatarProgress")]
        public double avatarProgress { get; set; } = 0.5;

        /// <summary>
        /// 摄像头美颜强度
        /// </summary>
        [DataMember(Name = "intensity")]
        public double beautyIntensity { get; set; } = 0.3;

        /// <summary>
        /// 从滤镜里面获取ID
        /// </summary>
        /// <returns></returns>
        public int GetFilterID()
        {
            // IndexOf returns -1 when filter is not in ProjectConfigV2.filters, including when it
            // is null. The default "none" resolves only if that list contains it.
            return ProjectConfigV2.filters.ToList().IndexOf(filter);
        }


        /// <summary>
        /// 组件
        /// </summary>
        public int GetDecorID()
        {

            // A missing colour list is treated the same as an unmatched one. -1 means no preset
            // decoration applies.
            if(borderColorStrings == null)
            {
                return -1;
            }
            // The list is copied to an array so it can be compared with the string[] presets in
            // ProjectConfigV2.BorderColors.
            var array = borderColorStrings.ToArray();
            // The first matching preset wins. If two presets hold identical colours, the lower
            // index is returned.
            for (var i=0; i < ProjectConfigV2.BorderColors.Length; i++)
            {
                if (ArraysEqual(ProjectConfigV2.BorderColors[i], array))
                {
                    return i;
                }
            }
            return -1;
        }


        /// <summary>
        /// 判断数组是否相同
        /// </summary>
        private bool ArraysEqual(string[] array1, string[] array2)
        {
            // Arrays of different lengths never match, so a preset must list exactly as many
            // colours as borderColorStrings.
            if (array1.Length != array2.Length)
            {
                return false;
            }
            for (var i = 0; i < array1.Length; i++)
            {
                // The comparison is position by position and case-sensitive. The same colours in
                // another order, or "#ffffff" against "#FFFFFF", do not match.
                if (array1[i] != array2[i])
                {
                    return false;
                }
            }
            return true;
        }

    }

}
