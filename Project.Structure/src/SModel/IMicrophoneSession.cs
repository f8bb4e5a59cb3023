/*
 * Describes a microphone audio session, reusing every webcam session member and declaring its own
 * output filename.
 */
using Project.Structure.SModel;

namespace Project.Structure.SModel
{
    public interface IMicrophoneSession : IWebcamSession
    {
        ///<summary>
        /// 麦克风音频会话输出文件名
        /// </summary>
        public string outputFilename { get; set; }
    }
}
