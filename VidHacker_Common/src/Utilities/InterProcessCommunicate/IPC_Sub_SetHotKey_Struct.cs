/*
 * Packed hotkey payload of five 32-bit fields, twenty bytes in total; field order sets each
 * offset, so Key sits at byte 8.
 */
using System.Runtime.InteropServices;

namespace VidHacker_Common.Utilities.InterProcessCommunicate
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct IPC_Sub_SetHotKey_Struct
    {
        public uint type;
        public int KeyModifiers;
        public int Key;
        public int IsOccupied;
        public int replacetype;
    }
}
