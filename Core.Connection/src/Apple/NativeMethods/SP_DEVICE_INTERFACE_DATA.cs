/*
 * Managed layout of the SetupAPI device interface record; callers set cbSize to its marshaled size
 * before use.
 */
using System;
using System.Runtime.InteropServices;

namespace Core.Connection.Apple.NativeMethods
{
    public struct SP_DEVICE_INTERFACE_DATA
    {
        public int cbSize;

        public Guid InterfaceClassGuid;

        public int Flags;

        private IntPtr Reserved;
    }
}
