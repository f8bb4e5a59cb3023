/*
 * Intercepts every OutputDebugStringA call made in the current process through an EasyHook local
 * hook. Strings containing "libusb0-dll" are reported through OnErrorDetected, and then every
 * string is passed on to the kernel32 function. Nothing is intercepted until Install succeeds, and
 * Dispose removes the hook.
 */
using System;
using EasyHook;
using System.Runtime.InteropServices;

namespace AllaZo
{
    public class LibUsbHooker : IDisposable
    {
        // 定义我们要劫持的目标函数签名
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi, SetLastError = true)]
        delegate void dOutputDebugStringA(string lpOutputString);

        // 为了触发原函数，我们需要导入原始的 API
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        static extern void OutputDebugStringA(string lpOutputString);

        /// <summary>
        /// Stays null when Install was never called or threw, which is why Dispose uses a
        /// null-conditional call.
        /// </summary>
        private LocalHook _hook;

        // 事件：当发现错误时通知外部
        public event Action<string> OnErrorDetected;

        public void Install()
        {
            // Any failure is only written to the console and swallowed, so the caller gets no
            // exception and no report is ever raised.
            try
            {
                // 找到 OutputDebugStringA 的内存地址
                IntPtr origPtr = LocalHook.GetProcAddress("kernel32.dll", "OutputDebugStringA");

                // 创建钩子，指向我们的替代函数 MyOutputDebugStringA_Hook
                _hook = LocalHook.Create(
                    origPtr,
                    new dOutputDebugStringA(MyOutputDebugStringA_Hook),
                    this);

                // 设置钩子对除当前线程外的所有线程生效
                _hook.ThreadACL.SetExclusiveACL(new Int32[] { 0 });

                Console.WriteLine("钩子已安装，正在监控 libusb0 日志...");
            }
            catch (Exception ex)
            {
                Console.WriteLine("安装钩子失败: " + ex.Message);
            }
        }

        // 这是我们的替代函数（Detour）
        static void MyOutputDebugStringA_Hook(string lpOutputString)
        {
            // 获取实例
            LibUsbHooker instance = (LibUsbHooker)HookRuntimeInfo.Callback;

            // 检查是否包含 libusb0-dll 关键字
            if (lpOutputString != null && lpOutputString.Contains("libusb0-dll"))
            {
                // Runs on whatever thread wrote the debug string, so subscribers may be called off
                // the UI thread.
                instance.OnErrorDetected?.Invoke(lpOutputString);
            }

            // 必须调用原始函数，继续让日志输出到其他地方
            OutputDebugStringA(lpOutputString);
        }

        public void Dispose()
        {
            _hook?.Dispose();
        }
    }
}
