/*
 * Declares cdecl entry points of the native Mp3LameEncode.dll. Two of them bind to differently
 * named exports through EntryPoint, and startRecordEx takes byte arrays, so callers pass
 * null-terminated UTF-8 text.
 */
using System.Runtime.InteropServices;

namespace Service.Encoding
{
    internal class Mp3LameApi
    {
        [DllImport("Mp3LameEncode.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int startRecordEx(byte[] path, byte[] artwork, byte[] title);
        [DllImport("Mp3LameEncode.dll", EntryPoint = "writeAudioPCMDataEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern int writeAudioDataEx(byte[] buffer, int size);
        [DllImport("Mp3LameEncode.dll", EntryPoint = "stopRecordAudioEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern void stopRecordEx();
    }
}
