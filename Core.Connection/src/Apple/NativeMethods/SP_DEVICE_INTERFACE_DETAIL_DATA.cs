/*
 * SetupAPI interface detail record whose DevicePath is marshaled inline as a fixed 256-character
 * buffer, with the Auto charset choosing ANSI or Unicode.
 */
using System.Runtime.InteropServices;

namespace Core.Connection.Apple.NativeMethods
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct SP_DEVICE_INTERFACE_DETAIL_DATA
    {
        public int cbSize;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string DevicePath;
    }
}
