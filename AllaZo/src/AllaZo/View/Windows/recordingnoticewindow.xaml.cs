/*
 * A notice window during recording that stays off the taskbar and, on Windows 10 build 19041 or
 * later, is excluded from screen capture. Callers hand it a screen's pixel bounds and a tip
 * resource key. It centres itself horizontally on that screen. Hiding moves it far off-screen
 * instead of closing it. The native handle is captured at SourceInitialized, and the extended
 * style is changed at Loaded.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Utilities.Win32;
using Utilities.Win32.Enums;

namespace AllaZo.View.Windows
{
    /// <summary>
    /// RecordingNoticeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RecordingNoticeWindow : Window
    {
        private Rect _rect;

        public RecordingNoticeWindow()
        {
            InitializeComponent();
            this.SourceInitialized += RecordingNoticeWindow_SourceInitialized;
            this.Loaded += RecordingNoticeWindow_Loaded;
        }

        private void RecordingNoticeWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // WS_EX_TOOLWINDOW keeps the window out of the taskbar and Alt+Tab; this needs the
            // handle saved in SourceInitialized.
            int exStyle = NativeSharedMethods.GetWindowLong(_Handle, WindowsStyleValues.GWL_EXSTYLE);
            NativeSharedMethods.SetWindowLong(_Handle, WindowsStyleValues.GWL_EXSTYLE, exStyle | WindowsStyleValues.WS_EX_TOOLWINDOW);
            if (OSVersionHelper.IsWindowsVersionOrGreater1(10, 0, 0, 19041))
            {
                // Display affinity is applied again after the style change, as well as at
                // SourceInitialized.
                Win32API.SetWindowDisplayAffinity(_Handle, Win32API.WindowDisplayAffinity.WDA_EXCLUDEFROMCAPTURE);
            }
        }

        private nint _Handle;
        private void RecordingNoticeWindow_SourceInitialized(object sender, EventArgs e)
        {
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(this);
            _Handle = windowInteropHelper.Handle;
            if (OSVersionHelper.IsWindowsVersionOrGreater1(10, 0, 0, 19041))
            {
                Win32API.SetWindowDisplayAffinity(_Handle, Win32API.WindowDisplayAffinity.WDA_EXCLUDEFROMCAPTURE);
            }
        }

        /// <summary>
        /// Setting the tip also clears the hidden flag, so a hidden window comes back on screen
        /// through SetCenter. An empty key keeps the previous text.
        /// </summary>
        internal void SetTipContent(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                TB_Tip.Text = Resource.Utilities.ResourceManager.GetResourceValue(key);
            }
            isHide = false;
            SetCenter();
        }

        private void B_CounterCancel_Click(object sender, RoutedEventArgs e)
        {
            HidePosition();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Size changes before SourceInitialized are ignored because there is no handle yet.
            if(_Handle == IntPtr.Zero)
            {
                return;
            }
            SetCenter();
        }
        private System.Drawing.Rectangle LastScreenBounds;
        private bool isHide = false;
        /// <summary>
        /// Does nothing until bounds have been given or while hidden. The pixel bounds are divided
        /// by the horizontal DPI scale to get WPF units. Example: Left 1920, Width 2880 at scale
        /// 1.5 gives 1280 and 1920, so a 400-wide window gets Left 2040. Top is 10% of the logical
        /// width, here 192.
        /// </summary>
        private void SetCenter() {

            if (!LastScreenBounds.IsEmpty && !isHide)
            {
                double windowWidth = this.ActualWidth;
                PresentationSource source = PresentationSource.FromVisual(this);
                double dpiScaleX = 1.0;
                if (source?.CompositionTarget != null)
                {
                    dpiScaleX = source.CompositionTarget.TransformToDevice.M11;
                }
                double logicalX = LastScreenBounds.Left / dpiScaleX;
                double logicalWidth = LastScreenBounds.Width / dpiScaleX;
                Top = logicalWidth * 0.10;
                Left = logicalX + (logicalWidth - windowWidth) / 2;
            }
        }

        internal void SetPosition(System.Drawing.Rectangle bounds)
        {
            this.LastScreenBounds = bounds;

            SetCenter();
        }

        /// <summary>
        /// The window stays open and shown but sits at x = -10000, out of view; SetCenter is
        /// blocked until SetTipContent clears the flag.
        /// </summary>
        internal void HidePosition()
        {
            isHide = true;
            Left = -10000;
            Top = 0;
        }
    }
}
