/*
 * Wraps a native FFmpeg shell library. Main turns managed arguments into unmanaged UTF-8 strings,
 * runs the native entry point and frees that memory afterwards. RegisterLogCallback hands a
 * managed delegate to native code to receive log lines, and CancelTask asks the native side to
 * stop.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Core.FFmpegShellLib
{
    public class FFmpegShellAPI
    {
        // 全局变量，保存回调的引用，防止被垃圾回收
        private static AVLogCallback _logCallbackReference;

        [UnmanagedFunctionPointer(CallingConvention.StdCall,
            CharSet = CharSet.Ansi)]
        public delegate void AVLogCallback(IntPtr ptr, int level, string time, string line);

        [DllImport("FFmpeg\\FFmpegShell.dll", CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Ansi, EntryPoint = "main_dll")]
        private static extern int main_dll(int argc, IntPtr[] argv);

        [DllImport("FFmpeg\\FFmpegShell.dll", CallingConvention = CallingConvention.Cdecl,
            CharSet = CharSet.Ansi, EntryPoint = "ffmpeg_av_log_callback")]
        private static extern int ffmpeg_av_log_callback(AVLogCallback callback);

        [DllImport("FFmpeg\\FFmpegShell.dll", CallingConvention = CallingConvention.Cdecl,
          CharSet = CharSet.Ansi, EntryPoint = "cancel")]
        private static extern void cancel();

        // 提供一个方法来注册回调
        public static void RegisterLogCallback(AVLogCallback callback)
        {
            // Stored in a static field first so the delegate stays reachable while native code
            // holds its pointer; a later registration replaces it.
            _logCallbackReference = callback;
            ffmpeg_av_log_callback(_logCallbackReference);
        }

        public static int Main(int argc, string[] argv)
        {
            // 将字符串数组转换为指针数组
            var argvPtr = new IntPtr[argv.Length];
            try
            {
                for (var i = 0; i < argv.Length; i++)
                {
                    // The appended '\0' makes each copy null-terminated, so "-i" becomes three
                    // bytes.
                    byte[] bytes = Encoding.UTF8.GetBytes(argv[i] + '\0');
                    var pTemp = Marshal.AllocHGlobal(bytes.Length);
                    Marshal.Copy(bytes, 0, pTemp, bytes.Length);
                    argvPtr[i] = pTemp;
                }

                // argc is passed as given, separately from the array's own length.
                return main_dll(argc, argvPtr);
            }
            finally
            {
                // 释放所有分配的内存
                foreach (IntPtr ptr in argvPtr)
                {
                    // Slots stay IntPtr.Zero if an allocation throws partway, so only allocated
                    // strings are freed.
                    if (ptr != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(ptr);
                    }
                }
            }
        }

        public static void CancelTask()
        {
            cancel();
        }
    }
}
