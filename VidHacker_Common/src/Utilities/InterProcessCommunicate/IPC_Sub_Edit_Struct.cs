/*
 * Packed payload of two 32-bit fields, isBegin then saveChange, taking eight bytes with no
 * padding.
 */
using System.Runtime.InteropServices;

namespace VidHacker_Common.Utilities.InterProcessCommunicate
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct IPC_Sub_Edit_Struct
    {
        public uint isBegin;
        public int saveChange;
    }
}
