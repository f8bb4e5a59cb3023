/*
 * Recording source kinds; alias names share values, e.g. FullScreen and Fullscreen both equal
 * Full, 0.
 */
namespace Project.Structure.SEnum
{
    public enum RecordType
    {
        Full,
        Custom,
        Window,
        Device_Android,
        Device_IOS,
        Touch,
        FullScreen = Full,
        Fullscreen = Full,
        Windows = Window,
        Android = Device_Android,
        iOS = Device_IOS,
    }
}
