namespace Project.Structure.SEnum
{
    public enum ScreenRectMode
    {
        /// <summary>
        /// Create is 0 and is the default value.
        /// </summary>
        Create, //创建
        Modify, //修改
        Commit, //提交，用于自动化控制同步至GUI
    }
}
