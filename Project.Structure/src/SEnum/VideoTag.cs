namespace Project.Structure.SEnum
{
    /// <summary>
    /// 定义视频标签分类
    /// </summary>
    public enum VideoTag
    {
        /// <summary>
        /// The numeric values may be stored, so they must not be reordered.
        /// </summary>
        Filad = 0,  // 失败
        Cloud = 1,  // 云端
        Local = 2   // 本地

    }
}
