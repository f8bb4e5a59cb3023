using Project.Structure.SModel;

namespace Project.Structure.SModel
{
    /// <summary>
    /// 每个录制器内有的共通属性
    /// </summary>
    public interface IRecordersItemBase
    {
        /// <summary>
        /// 录制器配置，用于参考
        /// </summary>
        public Configuration configuration { get; set; }
        /// <summary>
        /// 录制器id
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 录制器类型
        /// </summary>
        public string type { get; set; }
    }
}
