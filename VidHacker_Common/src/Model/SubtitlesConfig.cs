using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace VidHacker_Common.Model
{
    /// <summary>
    /// 字幕效果
    /// </summary>
    [DataContract]
    public class SubtitlesConfig
    {
        /// <summary>
        /// 字幕是否开启
        /// </summary>
        [DataMember(Name = "isEnable")]
        public bool isEnable { get; set; } =  true;

        /// <summary>
        /// 字幕语言
        /// </summary>
        [DataMember(Name = "language")]
        public string language { get; set; } 

        /// <summary>
        /// 字幕列表：比如   [{"end": 1.965, "start": 0.735, "text": "人类作为地球的主宰",… ,{"end": 5.75, "start": 4.125, "text": "由19块岩石构成的板块组成",…]}
        /// </summary>
        [DataMember(Name = "items")]
        public List<SubtitleItemV2> items { get; set; } 

        /// <summary>
        /// 字幕文本V2效果
        /// </summary>
        [DataMember(Name = "pageStyle")]
        public PageStyle pageStyle { get; set; } = new PageStyle();
    }

    /// <summary>
    /// 单个字幕
    /// </summary>
    [DataContract]
    [DebuggerDisplay("id:{GetHashCodetHashCode()()}{start}->{end}")]
    public class SubtitleItemV2
    {
        /// <summary>
        /// The backing fields hold values already rounded to milliseconds by the setters below.
        /// </summary>
        private double _start;
        private double _end;

        /// <summary>
        /// 文本开始时间：比如8.08
        /// </summary>
        [DataMember(Name = "start")]
        public double start
        {
            get => _start;
            // The setter rounds to 3 decimals, half away from zero. 11.89666666666667 is stored as
            // 11.897 and 0.0005 as 0.001. DataContractSerializer sets the value through this
            // property, so loaded values are rounded too.
            set => _start = Math.Round(value, 3, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 文本结束时间 比如 11.89666666666667
        /// </summary>
        [DataMember(Name = "end")]
        public double end
        {
            get => _end;
            set => _end = Math.Round(value, 3, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 语音识别文本
        /// </summary>
        [DataMember(Name = "text")]
        public string text { get; set; }

        /// <summary>
        /// 每个文字的开始结束时间
        /// </summary>
        [DataMember(Name = "wordTimings")]
        public List<WordTrim> wordTimings { get; set; } = new List<WordTrim>();

        /// <summary>
        /// This has no DataMember, so it is not written out. It is false on every loaded item.
        /// </summary>
        public bool support { get; set; }

        /// <summary>
        /// 文本开始时间：比如8080.000026315789
        /// </summary>
        public double startMs => start * 1000;

        /// <summary>
        /// 文本结束时间 比如11890.00052631579
        /// </summary>
        public double endMs => end * 1000;
    }





    /// <summary>
    /// 文本内容里的字幕轨道
    /// </summary>
    [DataContract]
    public class WordTrim
    {
        private double _start;
        private double _end;

        /// <summary>
        /// 文本开始时间：比如8.08
        /// </summary>
        [DataMember(Name = "start")]
        public double start
        {
            get => _start;
            // Same millisecond rounding as SubtitleItemV2, so word timings line up with the item
            // start/end after a save and reload.
            set => _start = Math.Round(value, 3, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 文本结束时间 比如 11.89666666666667
        /// </summary>
        [DataMember(Name = "end")]
        public double end
        {
            get => _end;
            set => _end = Math.Round(value, 3, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 文本
        /// </summary>
        [DataMember(Name = "text")]
        public string text { get; set; }

        /// <summary>
        /// 某个文字在整个字幕文本中的起始位置
        /// </summary>
        [DataMember(Name = "location")]
        public int location { get; set; }

        /// <summary>
        /// 这个字幕中文本文字的
        /// </summary>
        [DataMember(Name = "length")]
        public int length { get; set; }

        /// <summary>
        /// 是否删除
        /// </summary>
        [IgnoreDataMember]
        public bool IsDeleted { get; set; }
    }


    /// <summary>
    /// 字幕文本效果
    /// </summary>
    [DataContract]
    public class PageStyle
    {
        private bool _isOldVersion = false;

        /// <summary>
        /// v1字幕 - 字幕文本：文本显示到页面的位置：
        /// </summary>
        [DataMember(Name = "aligment")]
        public int aligment { get; set; }

        /// <summary>
        /// bottom padding
        /// </summary>
        [DataMember(Name = "bottomPadding")]
        public double bottomPadding { get; set; } = 5.0;

        /// <summary>
        /// up padding
        /// </summary>
        [DataMember(Name = "upPadding")]
        public double upPadding { get; set; } = 5.0;

        /// <summary>
        /// v1字幕：文本效果  字体大小： subtitles.pageStyle.fontSize
        /// </summary>
        [DataMember(Name = "fontSize")]
        public double fontSize { get; set; } = 48;

        /// <summary>
        /// v1字幕：文本效果  字体大小：
        /// </summary>
        [DataMember(Name = "padding")]
        public double padding { get; set; } = 0.05;

        /// <summary>
        /// 如果字体丢了的话则为旧版
        /// </summary>
        [IgnoreDataMember]
        public bool IsInValid =>
            defaultStyle == null || combinedStyle == null || highlightBackgroundStyle == null || highlightForegroundStyle == null || shadowStyle == null
            || !defaultStyle.IsValid() || !combinedStyle.IsValid() || !highlightBackgroundStyle.IsValid() || !highlightForegroundStyle.IsValid() || !shadowStyle.IsValid();

        /// <summary>
        /// 选择样式：比如 shadow
        /// </summary>
        [DataMember(Name = "selectedStyleOption")]
        public string selectedStyleOption { get; set; } 

        /// <summary>
        /// 默认样式：subtitles.pageStyle.defaultStyle  :  subtitles.pageStyle.combinedStyle  :  subtitles.pageStyle.highlightBackgroundStyle   :     subtitles.pageStyle.highlightForegroundStyle   :     subtitles.pageStyle.shadowStyle
        /// </summary>
        [DataMember(Name = "defaultStyle")]
        public PageStyleTextDefaultStyle defaultStyle { get; set; }

        /// <summary>
        /// 组合样式：
        /// </summary>
        [DataMember(Name = "combinedStyle")]
        public PageStyleTextCombinedStyle combinedStyle { get; set; }

        /// <summary>
        /// 高亮背景：
        /// </summary>
        [DataMember(Name = "highlightBackgroundStyle")]
        public PageStyleTextHighLightingStyle highlightBackgroundStyle { get; set; }

        /// <summary>
        ///高亮文本： 
        /// </summary>
        [DataMember(Name = "highlightForegroundStyle")]
        public PageStyleTextHighLightingStyle highlightForegroundStyle { get; set; }

        /// <summary>
        ///阴影样式： 
        /// </summary>
        [DataMember(Name = "shadowStyle")]
        public PageStyleTextShadowStyle shadowStyle { get; set; }

        /// <summary>
        /// 新的样式
        /// </summary>
        /// <returns></returns>
        public void CreateDefaultData()
        {
            // This overwrites selectedStyleOption, padding and all five styles, discarding any
            // values already set. Afterwards every style passes IsValid, so IsInValid is false.
            selectedStyleOption = "default";
            padding = 0.05;
            defaultStyle = new PageStyleTextDefaultStyle
            {
                fontName = "inter-Medium",
                fontSize = 48,
                textColorString = "#FFFFFF",
                background = new PageStyleTextBackgroundItem
                {
                    colorString = "#000000",
                    opacity = 0.8f,
                    cornerRadius = 0.2f
                }
            };

            // The two highlight styles share one type and differ only in font and highlight
            // colour/opacity. This one uses 0.8 opacity and the foreground one uses 1.
            highlightBackgroundStyle = new PageStyleTextHighLightingStyle
            {
                fontName = "Rubik-Medium",
                fontSize = 48,
                textColorString = "#FFFFFF",
                stroke = new PageStyleTextStrokeItem
                {
                    colorString = "#000000",
                    width = 6f
                },
                highlight = new PageStyleTextHighLightingItem
                {
                    colorString = "#68FBE7",
                    opacity = 0.8f
                }
            };

            highlightForegroundStyle = new PageStyleTextHighLightingStyle
            {
                fontName = "Oswald-Medium",
                fontSize = 48,
                textColorString = "#FFFFFF",
                stroke = new PageStyleTextStrokeItem
                {
                    colorString = "#000000",
                    width = 6f
                },
                highlight = new PageStyleTextHighLightingItem
                {
                    colorString = "#FF31F8",
                    opacity = 1f
                }
            };

            // Combined needs both projection and stroke colours to pass IsValid. Dropping either
            // colour here makes the defaults themselves invalid.
            combinedStyle = new PageStyleTextCombinedStyle
            {
                fontName = "inter-Medium",
                fontSize = 48,
                textColorString = "#FAFF50",
                projection = new PageStyleTextProjectionItem
                {
                    opacity = 0.5f,
                    colorString = "#000000",
                    projectionPosition = 7,
                    size = 10f
                },
                stroke = new PageStyleTextStrokeItem
                {
                    colorString = "#666F1B",
                    width = 6f
                }
            };

            // The shadow style has no stroke, so its validity depends only on font, size and
            // projection colour.
            shadowStyle = new PageStyleTextShadowStyle
            {
                fontName = "inter-Medium",
                fontSize = 48,
                textColorString = "#FFFFFF",
                projection = new PageStyleTextProjectionItem
                {
                    opacity = 0.9f,
                    colorString = "#000000",
                    projectionPosition = 4,
                    size = 18
                }
            };
        }
    }
    


    /// <summary>
    /// 默认样式
    /// </summary>
    [DataContract]
    public class PageStyleTextDefaultStyle : PageStyleTextColorStyle
    {
        /// <summary>
        /// 背景效果
        /// </summary>
        [DataMember(Name = "background")]
        public PageStyleTextBackgroundItem background { get; set; } = new PageStyleTextBackgroundItem();

        /// <summary>
        /// 判断是否有效
        /// </summary>
        public override bool IsValid()
        {
            // Each check runs only if the earlier ones passed, so background.colorString is read
            // only after the font name and size pass. A null background counts as invalid.
            // DataContractSerializer does not run property initializers when it creates objects,
            // so an absent "background" key leaves it null.
            var isValid = true;
            // A null or empty font name fails, and this is the condition IsInValid describes as a
            // lost font.
            isValid &= !string.IsNullOrEmpty(fontName);//字体是否存在
            if (isValid)
                isValid &= fontSize >= 10;
            if (isValid)
                isValid &= !string.IsNullOrEmpty(background?.colorString);//背景颜色不为空
            return isValid;
        }
    }


    /// <summary>
    /// 组合样式 
    /// </summary>
    [DataContract]
    public class PageStyleTextCombinedStyle : PageStyleTextColorStyle
    {
        /// <summary>
        /// 样式：投影的样式
        /// </summary>
        [DataMember(Name = "projection")]
        public PageStyleTextProjectionItem projection { get; set; } = new PageStyleTextProjectionItem();

        /// <summary>
        /// 样式：字体描边的样式
        /// </summary>
        [DataMember(Name = "stroke")]
        public PageStyleTextStrokeItem stroke { get; set; } = new PageStyleTextStrokeItem();

        /// <summary>
        /// 判断是否有效
        /// </summary>
        public override bool IsValid()
        {
            // The same short-circuit order applies here. projection and stroke are read only once
            // the font checks pass, and a null one counts as invalid.
            var isValid = true;
            isValid &= !string.IsNullOrEmpty(fontName);//字体是否存在
            if (isValid)
                isValid &= fontSize >= 10;//字体大小不小于10
            if (isValid)
                isValid &= !string.IsNullOrEmpty(projection?.colorString);//投影颜色不为空
            if (isValid)
                isValid &= !string.IsNullOrEmpty(stroke?.colorString);//描边颜色不为空
            return isValid;
        }

    }


    /// <summary>
    /// 阴影样式
    /// </summary>
    [DataContract]
    public class PageStyleTextShadowStyle : PageStyleTextColorStyle
    {
        /// <summary>
        /// 样式：投影的样式
        /// </summary>
        [DataMember(Name = "projection")]
        public PageStyleTextProjectionItem projection { get; set; } = new PageStyleTextProjectionItem();

        /// <summary>
        /// 判断是否有效
        /// </summary>
        public override bool IsValid()
        {
            // The shadow style is valid when it has a font name, a size of at least 10 and a
            // projection colour.
            var isValid = true;
            isValid &= !string.IsNullOrEmpty(fontName);
            if (isValid)
                isValid &= fontSize >= 10;
            if (isValid)
                isValid &= !string.IsNullOrEmpty(projection?.colorString);
            return isValid;
        }
    }


    /// <summary>
    /// 高亮文本效果
    /// </summary>
    [DataContract]
    public class PageStyleTextHighLightingStyle : PageStyleTextColorStyle
    {
        /// <summary>
        /// 字体描边的样式
        /// </summary>
        [DataMember(Name = "stroke")]
        public PageStyleTextStrokeItem stroke { get; set; } = new PageStyleTextStrokeItem();

        /// <summary>
        /// 字体高亮的样式
        /// </summary>
        [DataMember(Name = "highlight")]
        public PageStyleTextHighLightingItem highlight { get; set; } = new PageStyleTextHighLightingItem();

        /// <summary>
        /// 判断是否有效
        /// </summary>
        public override bool IsValid()
        {
            // Both highlight colour and stroke colour are required. One check serves both
            // highlightBackgroundStyle and highlightForegroundStyle, since they share this type.
            var isValid = true;
            isValid &= !string.IsNullOrEmpty(fontName);
            if (isValid)
                isValid &= fontSize >= 10;
            // The highlight colour is checked before the stroke colour. When either is missing, the
            // result is false.
            if (isValid)
                isValid &= !string.IsNullOrEmpty(highlight?.colorString);
            if (isValid)
                isValid &= !string.IsNullOrEmpty(stroke?.colorString);
            return isValid;
        }
    }

    /// <summary>
    /// 样式父级类
    /// </summary>
    public abstract class PageStyleStyle
    {
        /// <summary>
        /// 判断是否有效
        /// </summary>
        public abstract bool IsValid();
    }


    /// <summary>
    /// 字体样式父级类：设置字体和字体大小
    /// </summary>
    [DataContract]
    public abstract class PageStyleTextFontStyle : PageStyleStyle
    {
        /// <summary>
        /// 默认样式：字体名称
        /// </summary>
        [DataMember(Name = "fontName")]
        public string fontName { get; set; }

        /// <summary>
        /// 默认样式：字体大小
        /// </summary>
        [DataMember(Name = "fontSize")]
        public int fontSize { get; set; }
    }

    /// <summary>
    /// 字体颜色样式父级类
    /// </summary>
    [DataContract]
    public abstract class PageStyleTextColorStyle : PageStyleTextFontStyle
    {
        /// <summary>
        /// 文本颜色
        /// </summary>
        [DataMember(Name = "textColorString")]
        public string textColorString { get; set; } 
    }



    /// <summary>
    /// 高亮分页样式：背景框颜色和不透明度
    /// </summary>
    [DataContract]
    public class PageStyleTextHighLightingItem
    {
        /// <summary>
        /// 高亮颜色
        /// </summary>
        [DataMember(Name = "colorString")]
        public string colorString { get; set; }

        /// <summary>
        /// 高亮不透明度
        /// </summary>
        [DataMember(Name = "opacity")]
        public float opacity { get; set; }

    }

    /// <summary>
    /// 投影分页样式
    /// </summary>
    [DataContract]
    public class PageStyleTextProjectionItem
    {
        /// <summary>
        /// 阴影颜色
        /// </summary>
        [DataMember(Name = "colorString")]
        public string colorString { get; set; }

        /// <summary>
        /// 阴影不透明度
        /// </summary>
        [DataMember(Name = "opacity")]
        public float opacity { get; set; }

        /// <summary>
        /// 阴影大小
        /// </summary>
        [DataMember(Name = "size")]
        public float size { get; set; }

        /// <summary>
        /// 投影位置
        /// </summary>
        [DataMember(Name = "projectionPosition")]
        public int projectionPosition { get; set; }
    }

    /// <summary>
    /// 字体描边的样式
    /// </summary>
    [DataContract]
    public class PageStyleTextStrokeItem
    {
        /// <summary>
        /// 字体描边颜色
        /// </summary>
        [DataMember(Name = "colorString")]
        public string colorString { get; set; }

        /// <summary>
        /// 字体描边宽度
        /// </summary>
        [DataMember(Name = "width")]
        public float width { get; set; }
    }

    /// <summary>
    /// 文本背景的样式
    /// </summary>
    [DataContract]
    public class PageStyleTextBackgroundItem
    {
        /// <summary>
        /// 背景颜色
        /// </summary>
        [DataMember(Name = "colorString")]
        public string colorString { get; set; }

        /// <summary>
        /// 背景不透明度
        /// </summary>
        [DataMember(Name = "opacity")]
        public float opacity { get; set; }

        /// <summary>
        /// 圆角半径
        /// </summary>
        [DataMember(Name = "cornerRadius")]
        public float cornerRadius { get; set; }
    }




}
