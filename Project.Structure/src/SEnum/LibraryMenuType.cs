namespace Project.Structure.SEnum
{
    /// <summary>
    /// Cloud is 0, so an unset menu type means Cloud.
    /// </summary>
    public enum LibraryMenuType
    {
        Cloud, // 云端视频
        Failed, // 上传失败
        Local,  // 录制视频
    }
}
