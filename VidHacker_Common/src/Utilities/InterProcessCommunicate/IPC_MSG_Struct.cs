/*
 * Byte-packed message header holding one unsigned 32-bit type, so its layout is exactly four
 * bytes.
 */
using System.Runtime.InteropServices;

namespace VidHacker_Common.Utilities.InterProcessCommunicate
{
    #region new version
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct IPC_Msg_Struct
    {
        public uint MsgType;
    }
    #endregion
}
