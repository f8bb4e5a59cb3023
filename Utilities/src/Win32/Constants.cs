namespace Utilities.Win32
{
    /// <summary>
    /// 窗口消息
    /// </summary>
    public static class Constants
    {
        public const int WM_MOUSEACTIVATE = 0x0021;
        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_LBUTTONUP = 0x0202;
        public const int WM_MOVING = 0x0216;
    }

    /// <summary>
    /// 窗口样式值（GetWindowLong/SetWindowLong）
    /// </summary>
    public static class WindowsStyleValues
    {
        public const int GWL_EXSTYLE = -20;
        public const int WS_EX_TOPMOST = 0x00000008;
        public const int WS_EX_TRANSPARENT = 0x00000020;
        public const int WS_EX_TOOLWINDOW = 0x00000080;
        public const int WS_EX_LAYERED = 0x00080000;
    }

    /// <summary>
    /// SetWindowPos 标志
    /// </summary>
    public static class SWPFlags
    {
        public const uint SWP_NOSIZE = 0x0001;
        public const uint SWP_NOZORDER = 0x0004;
        public const uint SHOWWINDOW = 0x0040;
        // Adds no bit: the topmost z-order comes from hWndInsertAfter = HWND_TOPMOST (-1).
        public const uint TOPMOST = 0;
    }

    [Flags]
    public enum WindowStyles : uint
    {
        WS_DISABLED = 0x08000000,
    }

    public enum WindowLongIndexFlags : int
    {
        GWL_EXSTYLE = -20,
    }

    /// <summary>
    /// ShowWindow 显示方式
    /// </summary>
    public enum SwpOption : int
    {
        Restore = 9,
    }
}
