// Stand-in for EasyHook (not served), the native API hooking library, with the members the
// recorder's USB error watch calls. Plain stand-in: it finds the function's address but patches
// no native code, so the detour it is given is never entered.
using System;
using System.Runtime.InteropServices;

namespace EasyHook
{
    public class HookAccessControl
    {
        public int[] Threads { get; private set; } = Array.Empty<int>();
        public bool IsExclusive { get; private set; }

        public void SetExclusiveACL(int[] threadIds)
        {
            Threads = threadIds ?? Array.Empty<int>();
            IsExclusive = true;
        }
    }

    public class LocalHook : IDisposable
    {
        public IntPtr TargetProc { get; private set; }
        public Delegate Detour { get; private set; }
        public object Callback { get; private set; }
        public HookAccessControl ThreadACL { get; } = new HookAccessControl();

        /// <summary>Address of an exported function; throws when the module or export is missing.</summary>
        public static IntPtr GetProcAddress(string module, string symbol)
            => NativeLibrary.GetExport(NativeLibrary.Load(module), symbol);

        public static LocalHook Create(IntPtr targetProc, Delegate detour, object callback)
        {
            if (targetProc == IntPtr.Zero) throw new ArgumentException("No target address.", nameof(targetProc));
            if (detour == null) throw new ArgumentNullException(nameof(detour));
            HookRuntimeInfo.Callback = callback;
            return new LocalHook { TargetProc = targetProc, Detour = detour, Callback = callback };
        }

        public void Dispose()
        {
            if (HookRuntimeInfo.Callback == Callback) HookRuntimeInfo.Callback = null;
            Detour = null;
        }
    }

    public static class HookRuntimeInfo
    {
        /// <summary>The callback object given to the hook whose detour is running.</summary>
        public static object Callback { get; internal set; }
    }
}
