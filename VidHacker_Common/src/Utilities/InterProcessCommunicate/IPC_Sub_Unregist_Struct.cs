/*
 * Packed eight-byte payload with an unsigned type at offset 0 and a success value at offset 4.
 */
using System.Runtime.InteropServices;

namespace VidHacker_Common.Utilities.InterProcessCommunicate
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct IPC_Sub_Unregist_Struct
    {
        public uint type;
        public int success;
    }
}
