using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Utilities.Win32;

namespace Service.HotKeyRegister.Hook
{
    /// <summary>
    /// 全局键盘钩子
    /// </summary>
    class KeyBoardHook
    {
        /// <summary>
        /// Keyboard hook identifier (13)
        /// </summary>
        public const int WH_KEYBOARD_LL = 13;

        /// <summary>
        /// QUERYENDSESSION消息 ( 17):
        /// 用户选择结束Windows会话.
        /// </summary>
        protected const int WM_QUERYENDSESSION = 0x0011;

        /// <summary>
        /// KEYDOWN消息 (256):
        /// 当键被按下.
        /// </summary>
        protected const int WM_KEYDOWN = 0x0100;

        /// <summary>
        /// KEYUP 消息 (257):
        /// 当一个按下的键被释放了.
        /// </summary>
        protected const int WM_KEYUP = 0x0101;

        /// <summary>
        /// SYSKEYDOWN 消息 (260):
        /// 当一个键被按下, 在Windows控制 ALT 一般以 F10 并激活菜单栏.
        /// </summary>
        protected const int WM_SYSKEYDOWN = 0x0104;

        /// <summary>
        /// SYSKEYUP 消息 (261):
        /// 当一个被按下的键被释放了, 在Windows控制 ALT 一般以 F10 并激活菜单栏.
        /// </summary>
        protected const int WM_SYSKEYUP = 0x0105;


        /// <summary>
        /// 键盘钩子句柄
        /// </summary>
        private int m_pKeyboardHook;

        /// <summary>
        /// 钩子回调函数
        /// </summary>
        private NativeSharedMethods.HookProc m_KeyboardHookProcedure;

        /// <summary>
        /// 是否安装过钩子
        /// </summary>
        private bool isInstall;

        /// <summary>
        /// 当按键被按下后产生的事件
        /// </summary>
        public event KeyEventHandler KeyDown;

        /// <summary>
        /// 当按键被释放后产生的事件
        /// </summary>
        public event KeyEventHandler KeyUp;

        /// <summary>
        /// 当按键被按下在按释放之前产生的事件
        /// </summary>
        public event KeyEventHandler KeyPress;

        /// <summary>
        /// 按键信息对象
        /// </summary>
        public struct KeyMSG
        {
            public int vkCode;			// 按键码
            public int scanCode;		// 扫描码
            public int flags;			// 功能按键
            public int time;			// 消息时间戳
            public int dwExtraInfo;		// 附加的消息
        }

        /// <summary>
        /// 键盘钩子的钩子回调函数
        /// </summary>
        /// <param name="nCode">标志位</param>
        /// <param name="wParam">按键码</param>
        /// <param name="lParam">按键信息</param>
        /// <returns>返回1表示拦截按键, 否则返回0</returns>
        private int KeyboardHookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            int result = 0;
            if (nCode > -1)
            {
                if (KeyDown != null || KeyUp != null || KeyPress != null)
                {
                    KeyMSG keyMSG = (KeyMSG)Marshal.PtrToStructure(lParam, typeof(KeyMSG));
                    KeyEventArgs e = new KeyEventArgs((Keys)keyMSG.vkCode);

                    switch ((int)wParam)
                    {
                        case WM_KEYDOWN:
                        case WM_SYSKEYDOWN:
                            if (KeyDown != null)
                            {
                                KeyDown(this, e);
                            }
                            break;
                        case WM_KEYUP:
                        case WM_SYSKEYUP:
                            if (KeyUp != null)
                            {
                                KeyUp(this, e);
                            }

                            break;
                    }

                    // The masks 160–163 are the left and right Shift and Ctrl codes; the test lets
                    // only keys whose bits fit inside one of these masks through.
                    if (HKService.IsHotKeyHandled && ((int)e.KeyCode & 162) != (int)e.KeyCode && ((int)e.KeyCode & 163) != (int)e.KeyCode && ((int)e.KeyCode & 160) != (int)e.KeyCode && ((int)e.KeyCode & 161) != (int)e.KeyCode)
                    {
                        result = 1;
                    }

                    if (e.Handled)
                    {
                        result = 1;
                    }

                }
            }

            return result;
        }

        /// <summary>
        /// 启动钩子
        /// </summary>
        /// <returns>成功返回true 失败返回false</returns>
        public bool Start()
        {
            //安装键盘钩子
            if (m_pKeyboardHook == 0)
            {
                // The delegate is kept in a field so the GC cannot collect it while native code
                // still calls it.
                m_KeyboardHookProcedure = new NativeSharedMethods.HookProc(KeyboardHookProc);
                //获取模块句柄
                IntPtr module = Marshal.GetHINSTANCE(Assembly.GetEntryAssembly().GetModules()[0]);
                // Thread id 0 with WH_KEYBOARD_LL installs a system-wide hook.
                m_pKeyboardHook = NativeSharedMethods.SetWindowsHookEx(WH_KEYBOARD_LL, m_KeyboardHookProcedure, module, 0);
                //如果设置钩子失败.
                if (m_pKeyboardHook == 0)
                {
                    Stop();
                    return false;
                }
            }
            isInstall = true;
            return true;
        }

        /// <summary>
        /// 解除钩子
        /// </summary>
        /// <returns>成功返回true 失败返回false</returns>
        public bool Stop()
        {
            // Returns true with nothing to release if Start has never succeeded.
            if (!isInstall)
            {
                return true;
            }
            bool result = true;

            if (m_pKeyboardHook != 0)
            {
                result = NativeSharedMethods.UnhookWindowsHookEx(m_pKeyboardHook) && result;
                m_pKeyboardHook = 0;
            }

            return result;
        }
    }
}
