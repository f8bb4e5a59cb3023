using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Utilities.Win32
{
    /// <summary>
    /// Win32 API 调用
    /// </summary>
    public static class Win32API
    {
        public const int WM_COPYDATA = 0x004A;

        public enum WindowDisplayAffinity : uint
        {
            WDA_EXCLUDEFROMCAPTURE = 0x11,
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct USER_INFO_0
        {
            public string UserName;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public string lpData;
        }

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int NetUserEnum(string servername, int level, int filter, out IntPtr bufptr, int prefmaxlen, out int entriesread, out int totalentries, out int resume_handle);

        [DllImport("netapi32.dll")]
        public static extern int NetApiBufferFree(IntPtr buffer);

        [DllImport("advapi32.dll", EntryPoint = "GetUserNameA")]
        public static extern bool GetUserName(byte[] lpBuffer, int[] nSize);

        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int flags, int reserved);

        /// <summary>
        /// 检测是否联网
        /// </summary>
        public static bool VerifyInternetConnected()
        {
            return InternetGetConnectedState(out _, 0);
        }

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// 以 WM_COPYDATA 向窗口发送字符串，接收方用 GetMessage 读取
        /// </summary>
        public static IntPtr SendMessage(IntPtr hWnd, string message, int wParam)
        {
            COPYDATASTRUCT cds = new COPYDATASTRUCT { dwData = IntPtr.Zero, cbData = (message.Length + 1) * 2, lpData = message };
            return SendMessage(hWnd, WM_COPYDATA, new IntPtr(wParam), ref cds);
        }

        /// <summary>
        /// 读取 WM_COPYDATA 携带的字符串，其他消息返回 null
        /// </summary>
        public static string GetMessage(int msg, IntPtr lParam)
        {
            if (msg != WM_COPYDATA || lParam == IntPtr.Zero)
            {
                return null;
            }
            COPYDATASTRUCT cds = Marshal.PtrToStructure<COPYDATASTRUCT>(lParam);
            return cds.lpData;
        }

        [DllImport("user32.dll")]
        public static extern bool PostThreadMessage(int idThread, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// 将已运行实例的主窗口还原并置前
        /// </summary>
        public static void HandleRunningInstanceForeground(Process instance)
        {
            IntPtr hWnd = instance.MainWindowHandle;
            if (NativeSharedMethods.IsIconic(hWnd))
            {
                NativeSharedMethods.ShowWindow(hWnd, SwpOption.Restore);
            }
            SetForegroundWindow(hWnd);
        }

        [DllImport("user32.dll")]
        public static extern bool SetWindowDisplayAffinity(IntPtr hWnd, int dwAffinity);

        [DllImport("user32.dll")]
        public static extern bool SetWindowDisplayAffinity(IntPtr hWnd, uint dwAffinity);

        [DllImport("user32.dll")]
        public static extern bool SetWindowDisplayAffinity(IntPtr hWnd, WindowDisplayAffinity dwAffinity);

        [DllImport("user32.dll")]
        public static extern bool GetClientRect(IntPtr hWnd, out Native.RECT lpRect);

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, ref Native.RECT lpRect);

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out Native.POINT lpPoint);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern int GetWindowThreadProcessId(IntPtr hWnd, ref int lpdwProcessId);

        [DllImport("user32.dll")]
        public static extern bool AttachThreadInput(int idAttach, int idAttachTo, bool fAttach);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool BringWindowToTop(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, nuint dwExtraInfo);
    }
}
