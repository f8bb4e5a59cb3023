using Project.Structure.SModel;

namespace Project.Structure.SModel
{
    /// <summary>
    /// Two separate time bases are kept: process time and Unix time. Compare start and end only
    /// within the same base. Double values allow fractional milliseconds.
    /// </summary>
    public interface ISessionBase
    {
        /// <summary>
        /// 会话总持续时间（毫秒）
        /// </summary>
        public double durationMs { get; set; }
        /// <summary>
        /// 会话结束时的处理时间戳（毫秒）
        /// </summary>
        public double processTimeEndMs { get; set; }
        /// <summary>
        /// 会话开始时的处理时间戳（毫秒）
        /// </summary>
        public double processTimeStartMs { get; set; }
        /// <summary>
        /// 会话结束时的Unix时间戳（毫秒）
        /// </summary>
        public double unixEndMs { get; set; }
        /// <summary>
        /// 会话开始时的Unix时间戳（毫秒）
        /// </summary>
        public double unixStartMs { get; set; }
    }
}
