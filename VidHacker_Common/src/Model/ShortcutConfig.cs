using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VidHacker_Common.Model
{
    /// <summary>
    /// 快捷键显示的配置
    /// </summary>
    [DataContract]
    public  class ShortcutConfig
    {
        /// <summary>
        /// 快捷键是否显示
        /// </summary>
        [DataMember(Name = "isEnable")]
        public bool isEnable { get; set; } =  true;

        /// <summary>
        /// 显示风格 type  ：  0：黑色底  1：透明 2 ：白色底
        /// </summary>
        [DataMember(Name = "style")]
        public int style { get; set; } 

        /// <summary>
        /// 快捷键下面的透明底部的透明度
        /// </summary>
        [DataMember(Name = "backgroundOpacity")]
        public double backgroundOpacity { get; set; } = 0.8;

        /// <summary>
        /// 快捷键字体大小
        /// </summary>
        [DataMember(Name = "fontSize")]
        public double fontSize { get; set; } = 24;

        /// <summary>
        /// 是否开启单按键快捷键显示
        /// </summary>
        [DataMember(Name = "isSingleKeyEnable")]
        public bool isSingleKeyEnable { get; set; }

        /// <summary>
        /// 快捷键字体颜色
        /// </summary>
        [DataMember(Name = "textColorString")]
        public string textColor { get; set; } 

        /// <summary>
        /// 快捷键底部的背景颜色
        /// </summary>
        [DataMember(Name = "backgroundColorString")]
        public string backgroundColor { get; set; }

        /// <summary>
        /// 显示的位置，0：上左，1：上右，2：下左， 3：下右
        /// </summary>
        [DataMember(Name = "position")]
        public int position { get; set; } = -1;

        /// <summary>
        /// 快捷键展示的开关
        /// </summary>
        [DataMember(Name = "hiddenShortcuts")]
        public Dictionary<string, bool> hiddenShortcuts { get; set; } = new Dictionary<string, bool>();

    }

}
