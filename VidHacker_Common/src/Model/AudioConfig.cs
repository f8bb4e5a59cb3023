using System.Runtime.Serialization;

namespace VidHacker_Common.Model
{
    /// <summary>
    /// 音频信息 - 主要是录制的视频中的OriginAudioConfig这个属性 
    /// </summary>
    [DataContract]
    public class AudioConfig
    {
        /// <summary>
        /// 静音模式
        /// </summary>
        [DataMember(Name = "isMuted")]
        public bool isMuted { get; set; }

        /// <summary>
        /// 静音模式：设备音频
        /// </summary>
        [DataMember(Name = "isMutedSystem")]
        public bool isMutedSystem { get; set; }

        /// <summary>
        /// 静音模式：麦克风声音
        /// </summary>
        [DataMember(Name = "isMutedDevice")]
        public bool isMutedDevice { get; set; }

        /// <summary>
        /// 视频降噪
        /// </summary>
        [DataMember(Name = "isDenoise")]
        public bool isDenoise { get; set; }

        /// <summary>
        /// 美声
        /// </summary>
        [DataMember(Name = "isBeauty")]
        public bool isBeauty { get; set; }

        /// <summary>
        /// 视频总音量
        /// </summary>
        [DataMember(Name = "volumeEnhancer")]
        public double volumeEnhancer { get; set; } = 1;

        /// <summary>
        /// 视频音量：设备音频
        /// </summary>
        [DataMember(Name = "volumeEnhancerSystem")]
        public double volumeEnhancerSystem { get; set; } = 1;

        /// <summary>
        /// 视频音量：麦克风声音
        /// </summary>
        [DataMember(Name = "volumeEnhancerDevice")]
        public double volumeEnhancerDevice { get; set; } = 1;
    }




    /// <summary>
    /// 背景音效的配置
    /// </summary>
    [DataContract]
    public class BackgroundAudioConfig
    {

        /// <summary>
        /// 音频长度范围
        /// </summary>
        [DataMember(Name = "audioRange")]
        public AudioRangeCofig audioRange { get; set; } 

        /// <summary>
        /// 音频淡入-ms
        /// </summary>
        [DataMember(Name = "fadeIn")]
        public double fadeIn { get; set; } 

        /// <summary>
        /// 音频淡出-ms
        /// </summary>
        [DataMember(Name = "fadeOut")]
        public double fadeOut { get; set; } 

        /// <summary>
        /// 播放范围
        /// </summary>
        [DataMember(Name = "playbackRange")]
        public PlaybackRangeCofig playbackRange { get; set; } 

        /// <summary>
        /// 循环播放
        /// </summary>
        [DataMember(Name = "isLoop")]
        public bool isLoop { get; set; } = true;

        /// <summary>
        /// 音频名字
        /// </summary>
        [DataMember(Name = "audioShowName")]
        public string audioShowName { get; set; } = "";

        /// <summary>
        /// 音频音量
        /// </summary>
        [DataMember(Name = "volume")]
        public double volume { get; set; } = 10;

        /// <summary>
        /// 唯一ID
        /// </summary>
        [DataMember(Name = "uniqueId")]
        public int uniqueId { get; set; } = -1;

        /// <summary>
        /// 是否开启音频增强？
        /// </summary>
        [DataMember(Name = "isBeauty")]
        public bool isBeauty { get; set; } = false;

    }
     

    /// <summary>
    /// 播放范围
    /// </summary>
    [DataContract]
    public class PlaybackRangeCofig
    {
        /// <summary>
        /// 播放范围的结束
        /// </summary>
        [DataMember(Name = "playbackRangeEnd")]
        public double playbackRangeEnd { get; set; }

        /// <summary>
        /// 播放范围的开始
        /// </summary>
        [DataMember(Name = "playbackRangeStart")]
        public double playbackRangeStart { get; set; }

    }

    /// <summary>
    /// 音频长度范围
    /// </summary>
    [DataContract]
    public class AudioRangeCofig
    {
        /// <summary>
        /// 音频长度范围 - 音频原长度范围结束位置
        /// </summary>
        [DataMember(Name = "audioRangeEnd")]
        public double audioRangeEnd { get; set; }

        /// <summary>
        /// 音频长度范围 - 音频原长度范围起始位置
        /// </summary>
        [DataMember(Name = "audioRangeStart")]
        public double audioRangeStart { get; set; }
    }

}
