using Project.Structure.SModel;

namespace Project.Structure.SModel
{
    /// <summary>
    /// Base for the microphone and system audio sessions, which inherit the frame rate and video
    /// size. Frame rate is a double, so fractional rates are possible.
    /// </summary>
    public interface IWebcamSession : ISessionBase
    {
        /// <summary>
        /// 摄像头视频输出文件名
        /// </summary>
        public string outputFilename { get; set; }
        /// <summary>
        /// 设备帧率（帧/秒）
        /// </summary>
        public double deviceFrameRate { get; set; }
        /// <summary>
        /// 视频尺寸（宽度和高度）
        /// </summary>
        public SSize videoSize { get; set; }
    }
}
