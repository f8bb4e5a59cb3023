using System;
using System.Runtime.InteropServices;

namespace NamePipe.Core.IPC;

/// <summary>
/// The native side of the helper that hands this process the decoded preview frames of a
/// mirrored iPhone or Android device. Only the function pointer is kept natively, so the caller
/// must hold the delegate for as long as it is set; passing null removes it.
/// </summary>
public static class RecordShellNative
{
    private const string Dll = "RecordShellNative.dll";

    /// <summary>
    /// uData and vData are zero for a packed (BGRA) frame.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void AppleFrameCallback(int width, int height, IntPtr yData, int yPitch, IntPtr uData, int uPitch, IntPtr vData, int vPitch, ulong timestamp);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern void RecordShell_SetAppleCallback(AppleFrameCallback callback);

    [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
    public static extern void RecordShell_SetAndroidCallback(AppleFrameCallback callback);
}
