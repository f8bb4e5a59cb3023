using Project.Structure.SModel;

namespace Project.Structure.SModel
{
    /// <summary>
    /// Input capture writes keystrokes, mouse clicks and mouse moves to three separate files. The
    /// three fields are in addition to the shared timing fields.
    /// </summary>
    public interface IInputSession : ISessionBase
    {
        ///<summary>
        /// 键盘输入流文件
        /// </summary>
        public string keyStrokesFilename { get; set; }
        /// <summary>
        /// 鼠标点击事件输出文件名
        /// </summary>
        public string mouseClicksFilename { get; set; }
        /// <summary>
        /// 鼠标移动输出文件名
        /// </summary>
        public string mouseMovesFilename { get; set; }
        /// <summary>
        /// 输入失去的持续时间
        /// </summary>
        public int loseInputDuration { get; set; } 
    }
}
