/*
 * Packed eight-byte payload: enabled and then handled, each a 32-bit int in this order.
 */
using System.Runtime.InteropServices;

namespace VidHacker_Common.Utilities.InterProcessCommunicate
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct IPC_Sub_EnableHotkey_Struct
    {
        public int enabled;
        public int handled;
    }
}
