using System.Runtime.Serialization;

namespace VidHacker_Common.Model
{
    /// <summary>
    /// 沿用配置视频生成中的特效轨道,打字机效果
    /// </summary>
    [DataContract]
    public class TypingTrackItem : ConfigTrackBase
    {

    }
}
