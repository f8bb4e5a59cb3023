/*
 * Declares stdcall delegate signatures and a packed struct of function pointers, so managed
 * handlers can be passed to unmanaged code as callbacks.
 */
using System;
using System.Runtime.InteropServices;

namespace NamePipe.Core.IPC;

[UnmanagedFunctionPointer(CallingConvention.StdCall)]
public delegate void processprogressCallback(float cls);


[UnmanagedFunctionPointer(CallingConvention.StdCall)]
public delegate void readDatacallback(IntPtr str, int len, float dur);


[UnmanagedFunctionPointer(CallingConvention.StdCall)]
public delegate int getscalecallback(long len);


/// <summary>
/// Sequential layout with Pack = 1 keeps fields in declared order without padding, so reordering or
/// adding fields changes what unmanaged code reads.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct mediaio_callbacks_s
{
    public IntPtr cls;

    [MarshalAs(UnmanagedType.FunctionPtr)] public outfileIOComplete outfile;
    [MarshalAs(UnmanagedType.FunctionPtr)] public mediamuxer_compelete complete;
    [MarshalAs(UnmanagedType.FunctionPtr)] public mediamuxer_update_ts update_ts;
}


/// <summary>
/// url arrives as a raw pointer plus len, not a marshaled string.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.StdCall)]
public delegate void outfileIOComplete(IntPtr cls, IntPtr url, int len,
    long duration);

[UnmanagedFunctionPointer(CallingConvention.StdCall)]
public delegate void mediamuxer_compelete(IntPtr cls);

[UnmanagedFunctionPointer(CallingConvention.StdCall)]
public delegate void mediamuxer_update_ts(IntPtr cls, long totalDuration);
