using System.Runtime.Serialization;

namespace VidHacker_Common.Model
{
    /// <summary>
    /// 鼠标相关的效果:鼠标效果，点击音效，闲置相关
    /// </summary>
    [DataContract]
    public class CursorConfig
    {
        /// <summary>
        /// 是否开启鼠标增强
        /// </summary>
        [DataMember(Name = "isEnable")]
        public bool isEnable { get; set; } = true;

        /// <summary>
        /// 自定义鼠标大小：2~6的范围值
        /// </summary>
        [DataMember(Name = "size")]
        public double size { get; set; } = 3;

        /// <summary>
        /// 自定义鼠标类型: 比如：1001 浅灰色圆点， 1002 黑色空心圆点，1003 白色空心圆点
        /// </summary>
        [DataMember(Name = "styleId")]
        public string styleId { get; set; } = "1001";

        /// <summary>
        /// 鼠标效果：比如 单色偏移（offset没用于干嘛，就是颜色偏移相关的参数） ，透明度，大小倍数等
        /// </summary>
        [DataMember(Name = "effect")]
        public CursorEffect effect { get; set; } = new CursorEffect();

        /// <summary>
        /// 鼠标点击音效
        /// </summary>
        [DataMember(Name = "clickSound")]
        public CursorClickSoundV2 clickSound { get; set; } = new CursorClickSoundV2();

        /// <summary>
        /// 闲置时是否隐藏鼠标
        /// </summary>
        [DataMember(Name = "isHideWhenIdle")]
        public bool isHideWhenIdle { get; set; }
    }

   

    /// <summary>
    /// 鼠标效果：比如 单色偏移（offset没用于干嘛，就是颜色偏移相关的参数） ，透明度，大小倍数等
    /// </summary>
    [DataContract]
    public class CursorEffect
    {
        /// <summary>
        /// 鼠标效果：比如 单色偏移（offset没用于干嘛，就是颜色偏移相关的参数） ，透明度，大小倍数等
        /// </summary>
        [DataMember(Name = "info")]
        public CursorEffectInfo info { get; set; }

        /// <summary>
        /// 鼠标效果的类型  none regular(单色偏移) 
        /// </summary>
        [DataMember(Name = "style")]
        public string style { get; set; } = "regular";
    }

    /// <summary>
    /// 效果信息
    /// </summary>
    [DataContract]
    public class CursorEffectInfo
    {
        /// <summary>
        /// 鼠标颜色
        /// </summary>
        [DataMember(Name = "colorString")]
        public string colorString { get; set; }

        /// <summary>
        /// 透明度
        /// </summary>
        [DataMember(Name = "alpha")]
        public double alpha { get; set; }

        /// <summary>
        /// 鼠标大小倍数
        /// </summary>
        [DataMember(Name = "size")]
        public double size { get; set; }
    }

    /// <summary>
    /// 鼠标点击音效
    /// </summary>
    [DataContract]
    public class CursorClickSoundV2
    {
        /// <summary>
        /// 鼠标音效是否启用
        /// </summary>
        [DataMember(Name = "isEnable")]
        public bool isEnable { get; set; }

        /// <summary>
        /// 鼠标时效的音量
        /// </summary>
        [DataMember(Name = "volume")]
        public double volume { get; set; } = 1;

        /// <summary>
        /// 点击时效的类型
        /// </summary>
        [DataMember(Name = "soundID")]
        public int soundID { get; set; } = 1;
    }

}
