/*
 * Shows a borderless, topmost window spanning every monitor, so a click anywhere picks the color
 * under the cursor. The constructor sizes the window to the union of all screen bounds, passes
 * those bounds to the view model and starts a 10 ms timer that moves the preview through
 * RefreshMouse. Once the native window exists, the DPI scale is passed to the view model and the
 * extended style is changed. Releasing the left button stores the sampled color in result and
 * closes the window; Escape closes it with result left unset.
 */
namespace AllaZo.ColorPicker
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Utilities.Win32;
    using Utilities.Win32.Enums;
    using Application = System.Windows.Application;
    using Cursors = System.Windows.Input.Cursors;
    using Cursor = System.Windows.Input.Cursor;

    /// <summary>

    /// MainWindow.xaml 的交互逻辑

    /// </summary>

    public partial class ColorTakeWindow : Window
    {
        /// <summary>
        /// Set only on a left-button release; a caller reads it after the window closes.
        /// </summary>
        public Color result { get; set; }

        /// <summary>

        /// 性能不是很好也是没办法，用这一组方法就已经把普通电脑拖成幻灯片了，只好用定时器每100毫秒刷新一次，看着好多了

        /// </summary>

        private ColorTakeViewModel Data;

        /// <summary>

        /// 定时控件

        /// </summary>

        DispatcherTimer time;



        /// <summary>
        /// Bounds of each monitor, also handed to the view model as its Screens.
        /// </summary>
        private Native.RECT[] screens;

        public ColorTakeWindow()
        {
            // Subscribed before the handle exists, so the DPI and style code runs once the native
            // window is created.
            this.SourceInitialized += this.ColorTakeWindow_SourceInitialized;
            InitializeComponent();
            this.DataContext = Data = new ColorTakeViewModel();

            this.Owner = null;
            this.WindowStyle = WindowStyle.None;
            this.ResizeMode = ResizeMode.NoResize;
            this.ShowInTaskbar = false;
            this.Topmost = true;
            this.AllowsTransparency = true;
            {
                // Alpha 1 leaves the window nearly invisible, but unlike a fully transparent
                // background it still receives mouse input over its whole area.
                this.Background = new SolidColorBrush()
                {
                    Color = new Color
                    {
                        A = 1,
                        R = 255,
                        G = 255,
                        B = 255
                    }
                };
            }
            {
                var uri = new Uri("pack://application:,,,/fs_edit_colorpicker_cur_big.cur"); //注意这个路径

                var stream = Application.GetResourceStream(uri).Stream;
                this.Cursor = new Cursor(stream);
            }
            {
                // With one monitor at -1920,0 to 0,1080 left of another at 0,0 to 1920,1080, the
                // window gets Left -1920 and Width 3840.
                this.screens = System.Windows.Forms.Screen.AllScreens.Select(p => new Native.RECT(p.Bounds.X, p.Bounds.Y, p.Bounds.Right, p.Bounds.Bottom)).ToArray();

                int left = this.screens.Min(s => s.Left);
                int top = this.screens.Min(s => s.Top);
                int right = this.screens.Max(s => s.Right);
                int bottom = this.screens.Max(s => s.Bottom);

                Data.Screens = this.screens;
                this.Width = right - left;
                this.Height = bottom - top;
                this.Left = left;
                this.Top = top;
            }

            //建立计时器

            this.time = new DispatcherTimer();
            this.time.Tick += Time_Tick;
            // Moves the preview every 10 ms, which is faster than the 100 ms capture in the view
            // model.
            this.time.Interval = TimeSpan.FromMilliseconds(10);
            this.time.Start();
        }

        private void ColorTakeWindow_SourceInitialized(object sender, EventArgs e)
        {
            PresentationSource source = PresentationSource.FromVisual(this);
            if (source is not null)
            {
                double dpiX = 96.0 * source.CompositionTarget.TransformToDevice.M11;
                double dpiY = 96.0 * source.CompositionTarget.TransformToDevice.M22;

                // Only the horizontal factor is passed, and the view model divides both offsets by
                // it.
                Data.SetDpiScale(source.CompositionTarget.TransformToDevice.M11);

                System.Console.WriteLine($"DPI: {dpiX} x {dpiY}");
            }

            //交互操作的代码
            {
                var hwnd = new WindowInteropHelper(this).Handle;
                // WS_EX_TOOLWINDOW keeps the window out of the taskbar and Alt+Tab, and
                // WS_EX_TOPMOST keeps it above other windows while picking.
                if (hwnd != IntPtr.Zero)
                {
                    int extendedStyle = NativeSharedMethods.GetWindowLong(hwnd, WindowsStyleValues.GWL_EXSTYLE);
                    NativeSharedMethods.SetWindowLong(
                        hwnd,
                        WindowsStyleValues.GWL_EXSTYLE,
                        extendedStyle | 
                        WindowsStyleValues.WS_EX_TOPMOST | 
                        WindowsStyleValues.WS_EX_TOOLWINDOW 
                        );
                }

            }
        }

        private void Time_Tick(object sender, EventArgs e)
        {
            Data.RefreshMouse(new System.Windows.Size(this.ActualWidth, this.ActualHeight));
        }



        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //保持窗口焦点，否则会闪烁

            this.Activate();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            //退出点击，保存颜色

            this.result = this.Data.GetResult();
            System.Console.WriteLine($"Picked:{this.result}");

            this.Close();
            base.OnMouseLeftButtonUp(e);

        }

        protected override void OnClosed(EventArgs e)
        {
            // Stops only the 10 ms position timer.
            this.time.Stop();
            this.time = null;
            base.OnClosed(e);
        }


        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes without calling GetResult, so result keeps its default value.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }

        }
    }
}
