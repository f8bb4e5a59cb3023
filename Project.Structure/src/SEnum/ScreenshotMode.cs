namespace Project.Structure.SEnum
{
    public enum ScreenshotMode
    {
        /// <summary>
        /// AutoDetect is 0 and is the default value.
        /// </summary>
        AutoDetect, //自动检测区域
        Resizing, //调整区域
        Fixed, //固定区域
        Moving   //移动区域
    }
}
