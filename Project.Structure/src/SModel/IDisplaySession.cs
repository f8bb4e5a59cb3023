using Project.Structure.SModel;
using System;

namespace Project.Structure.SModel
{
    /// <summary>
    /// Display capture session. recordingScale is marked obsolete as an error, so any code that
    /// reads or writes it will not compile. New code should use videoSize and bounds instead.
    /// </summary>
    public interface IDisplaySession : ISessionBase
    {
        /// <summary>
        /// 视频的输出文件名
        /// </summary>
        public string outputFilename { get; set; }

        /// <summary>
        /// display refresh rate
        /// </summary>
        public double displayRefreshRate { get; set; }

        /// <summary>
        /// 录制屏幕的边界信息，相对于鼠标位置
        /// </summary>
        public Bounds bounds { get; set; }

        /// <summary>
        /// 录制屏幕的缩放比例
        /// </summary>
        [Obsolete("mac已弃用，该值即将弃用",true)]
        public double recordingScale { get; set; }

        /// <summary>
        /// 视频分辨率
        /// </summary>
        public SSize videoSize { get; set; }

        /// <summary>
        /// 设备厂家，是一个json对象序列化后进行base64编码的字符串
        /// </summary>
        public string manufactor { get; set; }

        /// <summary>
        /// 屏幕变化的输出文件名
        /// </summary>
        public string changesFilename { get; set; }

        public string videoOrientation { get; set; }

    }
}
