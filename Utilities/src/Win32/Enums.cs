namespace Utilities.Win32.Enums
{
    [Flags]
    public enum DeviceContextValues : uint
    {
        DCX_WINDOW = 0x00000001,
        DCX_CACHE = 0x00000002,
        DCX_INTERSECTRGN = 0x00000080,
        DCX_LOCKWINDOWUPDATE = 0x00000400,
    }

    public enum TernaryRasterOperations : uint
    {
        SRCCOPY = 0x00CC0020,
    }

    [Flags]
    public enum SetWindowPosFlags : uint
    {
        SWP_NOSIZE = 0x0001,
        SWP_NOZORDER = 0x0004,
    }

    public enum WindowDisplayAffinity : uint
    {
        WDA_EXCLUDEFROMCAPTURE = 0x11,
    }

    public enum CaptureExcludeType : uint
    {
        WDA_EXCLUDEFROMCAPTURE = 0x11,
    }

    public enum GeoClass : int
    {
        Nation = 16,
    }

    public enum MonitorDpiType
    {
        MDT_EFFECTIVE_DPI = 0,
    }
}
