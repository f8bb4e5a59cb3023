namespace Project.Structure.SEnum
{
    /// <summary>
    /// Prepare is 0, so an unset value reads as Prepare.
    /// </summary>
    public enum AreaSlectType
    {
        Prepare, //准备选择
        AutoDetect, //自动检测区域
        Confirm, //确定对话框
        Fixed, //固定区域录制
        Moving   //移动录制区域
    }
}
