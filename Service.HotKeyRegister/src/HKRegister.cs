/*
 * Registers system-wide hotkeys for a WPF window through the Win32 RegisterHotKey API, and raises
 * EventHotKeyTriggered with the matching enum when Windows posts WM_HOTKEY to that window. The
 * enum's hash code is the hotkey id both when registering and when decoding the message.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Utilities;
using Service.HotKeyRegister.Enums;
using System.Windows.Interop;
using System.Windows.Forms;

namespace Service.HotKeyRegister
{
    internal class HKRegister
    {
        /// <summary>
        /// SetLastError lets Regist read the failure code through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, KeyModifiers fsModifiers, Keys vk);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        private const int WM_HotKey = 0x0312;
        private HwndSourceHook sourceHook;
        private IntPtr handle;

        public event Action<HotKeyEnum> EventHotKeyTriggered;

        /// <summary>
        /// The window must already have a Win32 handle, as it does after SourceInitialized;
        /// otherwise Handle is zero and FromHwnd finds no source.
        /// </summary>
        public HKRegister(System.Windows.Window window)
        {
            this.handle = new WindowInteropHelper(window).Handle;
            this.sourceHook = new HwndSourceHook(OnSourceHooked);
            HwndSource hWndSource = HwndSource.FromHwnd(this.handle);
            hWndSource.AddHook(this.sourceHook);
        }

        /// <summary>
        /// 注册快捷键
        /// </summary>
        /// <param name="hotKeyType">快捷键对应的自定义处理类型</param>
        /// <param name="model"></param>
        /// <returns></returns>
        public RegisterResult Regist(HotKeyEnum hotKeyType, Model.HKModel model)
        {
            return Regist(hotKeyType, model.KeyModify, model.Key);
        }

        public RegisterResult Regist(HotKeyEnum hotKeyType, KeyModifiers modifiers, Keys keys)
        {
            //先解除原有的
             UnregisterHotKey(this.handle, hotKeyType.GetHashCode());
            if (!RegisterHotKey(this.handle, hotKeyType.GetHashCode(), modifiers, keys))
            {
                // The Win32 error code is cast directly to RegisterResult.
                return (RegisterResult)Marshal.GetLastWin32Error();
            }
            return RegisterResult.Success;
        }

        /// <summary>
        /// 解除注册快捷键
        /// </summary>
        /// <param name="hotKeyType"></param>
        /// <returns></returns>
        public bool Unregist(HotKeyEnum hotKeyType)
        {
            return UnregisterHotKey(this.handle, hotKeyType.GetHashCode());
        }

        private IntPtr OnSourceHooked(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_HotKey)
            {
                // wParam carries the id that was passed to RegisterHotKey, so casting it back
                // gives the registered enum.
                HotKeyEnum hotEnum = (HotKeyEnum)wParam.ToInt32();
                EventHotKeyTriggered?.Invoke(hotEnum);
            }
            // handled is left false, so other hooks still receive the message.
            return hwnd;
        }
    }
}
