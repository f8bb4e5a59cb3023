/*
 * Tip window that, once loaded, hides itself from screen capture on Windows 10 build 19041 or
 * later and clips itself to a rounded rectangle.
 */
using Utilities.Win32;

using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace AllaZo.View.Windows
{
    /// <summary>
    /// Interaction logic for RecordingGuideTip.xaml
    /// </summary>
    public partial class RecordingGuideTip : Window
    {
        public RecordingGuideTip()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Scale from WPF units to device pixels: a DpiX of 144 gives 1.5, so a window 200
            // units wide gets a region 300 pixels wide.
            var dpi = System.Drawing.Graphics.FromHwnd(new WindowInteropHelper(this).Handle).DpiX / 96;

            var hwnd = new WindowInteropHelper(this).Handle;
            if (OSVersionHelper.IsWindowsVersionOrGreater1(10, 0, 0, 19041))
            {
                Win32API.SetWindowDisplayAffinity(hwnd, Win32API.WindowDisplayAffinity.WDA_EXCLUDEFROMCAPTURE);
            }

            Native.RECT lprect = new Native.RECT();
            Win32API.GetClientRect(hwnd, out lprect);
            // The region is in device pixels, with 5 by 5 pixel corner ellipses.
            var hrgn = GDI.CreateRoundRectRgn(0, 0, (int)(ActualWidth * dpi), (int)(ActualHeight * dpi), 5, 5);
            NativeSharedMethods.SetWindowRgn(hwnd, hrgn, true);
        }
    }
}
