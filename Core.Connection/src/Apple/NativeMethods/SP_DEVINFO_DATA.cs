/*
 * SetupAPI device information record; DevInst is the device instance handle and cbSize its size.
 */
using System;

namespace Core.Connection.Apple.NativeMethods
{
    public struct SP_DEVINFO_DATA
    {
        public int cbSize;

        public Guid ClassGuid;

        public UInt32 DevInst;

        public IntPtr Reserved;
    }
}
