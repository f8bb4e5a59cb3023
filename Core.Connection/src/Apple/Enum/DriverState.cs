/*
 * Flag set of driver problems; zero means Success, and the other values combine bitwise.
 */
using System;

namespace Core.Connection.Apple.Enum
{
    [Flags]
    public enum DriverState
    {
        Success = 0,
        NotDeviceSupport = 1,
        NotAppleDriver = 2,
        NotLibusb0 = 4,
        NeedUninstall = 8,
    }
}
