using System;

namespace Service.HotKeyRegister.Enums
{
    /// <summary>
    /// Values match the MOD_ALT, MOD_CONTROL, MOD_SHIFT and MOD_WIN flags of Win32 RegisterHotKey.
    /// </summary>
    [Flags]
    public enum KeyModifiers : int
    {
        None = 0,
        Alt = 1,
        Ctrl = 2,
        Shift = 4,
        WindowsKey = 8,
    }
}
