using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Utilities.Win32;
using Utilities.Win32.Enums;

namespace UI.Controls.Controls
{
    /// <summary>
    /// Base of the program's windows: its native handle, the DPI of the monitor it is on, the
    /// caption buttons (hidden by VisibilityTopSystemButton, closing refused by IsEnableClose while
    /// code may still call Close), device change notice and resource lookup.
    /// </summary>
    public class CustomWindow : Window
    {
        private const int GWL_STYLE = -16, WS_SYSMENU = 0x80000, WM_SYSCOMMAND = 0x0112, SC_CLOSE = 0xF060;

        public static readonly DependencyProperty VisibilityTopSystemButtonProperty = DependencyProperty.Register(nameof(VisibilityTopSystemButton), typeof(Visibility), typeof(CustomWindow), new PropertyMetadata(Visibility.Visible, (d, e) => ((CustomWindow)d).UpdateSystemButton()));
        public Visibility VisibilityTopSystemButton
        {
            get { return (Visibility)GetValue(VisibilityTopSystemButtonProperty); }
            set { SetValue(VisibilityTopSystemButtonProperty, value); }
        }

        public static readonly DependencyProperty IsEnableCloseProperty = DependencyProperty.Register(nameof(IsEnableClose), typeof(bool), typeof(CustomWindow), new PropertyMetadata(true));
        public bool IsEnableClose
        {
            get { return (bool)GetValue(IsEnableCloseProperty); }
            set { SetValue(IsEnableCloseProperty, value); }
        }

        /// <summary>Zero until the window has been shown.</summary>
        public IntPtr Handle => new WindowInteropHelper(this).Handle;

        /// <summary>DPI of the monitor nearest the window; null values before Windows 8.1.</summary>
        public DpiInformation DpiInformation
        {
            get
            {
                var info = new DpiInformation();
                if (OSVersionHelper.IsWindows8Point1OrGreater)
                {
                    var monitor = NativeSharedMethods.MonitorFromWindow(Handle, 2);// MONITOR_DEFAULTTONEAREST
                    if (NativeSharedMethods.GetDpiForMonitor(monitor, MonitorDpiType.MDT_EFFECTIVE_DPI, out uint x, out uint y) == 0)
                    {
                        info.MonitorDpiX = x;
                        info.MonitorDpiY = y;
                    }
                }
                return info;
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource.FromHwnd(Handle)?.AddHook(WndProc);
            UpdateSystemButton();
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == User32.WM_DEVICECHANGE)
            {
                OnSystemDeviceChanged();
            }
            else if (msg == WM_SYSCOMMAND && (wParam.ToInt64() & 0xFFF0) == SC_CLOSE && !IsEnableClose)
            {
                handled = true;
            }
            return IntPtr.Zero;
        }

        /// <summary>Called when a device is added to or removed from the system.</summary>
        protected virtual void OnSystemDeviceChanged()
        {
        }

        private void UpdateSystemButton()
        {
            var hwnd = Handle;
            if (hwnd == IntPtr.Zero)
            {
                return;
            }
            int style = NativeSharedMethods.GetWindowLong(hwnd, GWL_STYLE);
            NativeSharedMethods.SetWindowLong(hwnd, GWL_STYLE, VisibilityTopSystemButton == Visibility.Visible ? style | WS_SYSMENU : style & ~WS_SYSMENU);
        }

        /// <summary>The resource as text, "" when it is missing.</summary>
        public string GetResourceStringValue(string rescourceKey)
        {
            return (string.IsNullOrEmpty(rescourceKey) ? null : TryFindResource(rescourceKey))?.ToString() ?? "";
        }

        /// <summary>The brush resource, black when it is missing or no brush.</summary>
        public Brush GetResourceBrushValue(string rescourceKey)
        {
            return (string.IsNullOrEmpty(rescourceKey) ? null : TryFindResource(rescourceKey)) as Brush ?? Brushes.Black;
        }
    }

    public class DpiInformation
    {
        public double? MonitorDpiX { get; internal set; }
        public double? MonitorDpiY { get; internal set; }
    }
}
