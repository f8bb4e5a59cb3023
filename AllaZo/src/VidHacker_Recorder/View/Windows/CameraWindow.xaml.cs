/*
 * Hosts a small, round, topmost camera preview fed by an ICameraServer in IPC mode. StartupCamera
 * picks a capture format, starts a 30 ms DispatcherTimer and asks the server to start the device;
 * each tick copies the server's preview bitmap into IMGV and, on the first frame, sets
 * IsOpenSuccess and moves the window to the lower left of the working area under the cursor. A
 * server OpenError sets IsOpenError and hides the window, and OpenSuccess polls those two flags to
 * report the outcome. HidePosition and CloseCamera stop the timer and the device; hiding parks the
 * window at Top -10000, which HidePosition also checks to skip repeat calls.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Threading;
using VidHacker_Recorder.Models;
using Core.GA4Tracing;
using Core.Contracts.JsonContracts;
using Core.Connection;
using Project.Structure;
using Project.Structure.SPrism;
using Project.Structure.SModel;
using Core.UMS;
using Service.CameraCapture;
using Service.ProjectManager;
using Utilities.Win32;
using Utilities.Win32.Enums;
using static Utilities.Win32.Native;
using Utilities.ThreadInvoke;
using Utilities.Extensions;
using VidHacker_Common;
using System.Windows.Controls;
using VidHacker_Common.ViewModel;
using System.Drawing;
using System.Windows.Controls.Primitives;

using Color = System.Windows.Media.Color;
using Point = Utilities.Win32.Native.POINT;
using WinForms = System.Windows.Forms;

namespace VidHacker_Recorder.View.Windows
{
    /// <summary>
    /// CameraWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CameraWindow : Window
    {
        /// <summary>
        /// Device to open; StartupCamera returns false without it and CloseCamera sets it to null.
        /// </summary>
        internal CameraModel camera;
        private ICameraServer cameraServer;
        private int width = 0;
        private int height = 0;
        private FrameYuvModel frameYuvModel;
        private string deviceId;

        /// <summary>
        /// Started in StartupCamera and stopped in CloseCamera and HidePosition.
        /// </summary>
        private DispatcherTimer _updateTimer;

        private bool waitCloneData = false;

        WriteableBitmap CaptureIMG1 = null;
        public double DefaultW = 250;
        public double DefaultH = 250;
        private double AspectRatio;
        private int id;

        /// <summary>
        /// The error handler is attached before any start call so a failure during StartupCamera is
        /// caught; the timer is configured here but not started.
        /// </summary>
        public CameraWindow(ICameraServer cameraServer)
        {
            InitializeComponent();
            this.cameraServer = cameraServer;
            this.cameraServer.OpenError += CameraServer_OpenError;
            _updateTimer = new DispatcherTimer();
            _updateTimer.Interval = TimeSpan.FromMilliseconds(30);
            _updateTimer.Tick += _updateTimer_Tick;
        }
        private void CompositionTarget_Rendering(
            object sender,
            EventArgs e)
        {
        }

        /// <summary>
        /// Only IPC mode is handled. For a CameraServer, UpdateIpcPreview runs first and the tick
        /// ends until a frame has arrived; the bitmap is assigned only when it differs, so the
        /// source is not reset every tick.
        /// </summary>
        private void _updateTimer_Tick(object sender, EventArgs e)
        {
            if (cameraServer != null && cameraServer.IsIpcMode)
            {
                var cs = cameraServer as CameraServer;
                if (cs != null)
                {
                    cs.UpdateIpcPreview();

                    if (!cs.HasReceivedIpcFrame)
                    {
                        return;
                    }
                }

                var bitmap = cameraServer.IpcPreviewBitmap;
                if (bitmap != null)
                {
                    // First frame: the window goes 40 px right of the working area's left edge
                    // with its bottom on the working area's bottom. ActualHeight is scaled by
                    // DPI/96, so at 144 DPI a height of 290 becomes 435 device pixels. SWP_NOSIZE
                    // keeps the size, and SWP_NOZORDER keeps the stacking order.
                    if (IsOpenSuccess == false)
                    {
                        IsOpenSuccess = true;

                        var mp = new System.Windows.Point();
                        POINT pp;
                        if (NativeSharedMethods.GetCursorPos(out pp))
                        {
                            mp = new System.Windows.Point
                            {
                                X = pp.X,
                                Y = pp.Y
                            };
                        }
                        var rtgMetric = WinForms.Screen.GetWorkingArea(new System.Drawing.Point((int)mp.X, (int)mp.Y));

                        var dpiRatio = Graphics.FromHwnd(new System.Windows.Interop.WindowInteropHelper(this).Handle).DpiX / 96;
                        NativeSharedMethods.SetWindowPos(new System.Windows.Interop.WindowInteropHelper(this).Handle, new IntPtr(-1), rtgMetric.Left + 40, (int)(rtgMetric.Top + (rtgMetric.Height - ActualHeight * dpiRatio)), 0, 0,
                           (int)SetWindowPosFlags.SWP_NOZORDER | (int)SetWindowPosFlags.SWP_NOSIZE);
                    }

                    if (IMGV.Source != bitmap)
                        IMGV.Source = bitmap;
                }
                return;
            }


        }
        /// <summary>
        /// IsOpenError is set at once so OpenSuccess stops polling; hiding is marshalled to the
        /// main thread because it changes window properties.
        /// </summary>
        private void CameraServer_OpenError(string errorStr)
        {
            IsOpenError = true;
            System.Diagnostics.Trace.TraceWarning("Camera Open Error" + errorStr);
            FunctionInvoke.InvokeByMainThread(() =>
            {

                HidePosition();

            });
        }
        /// <summary>
        /// Fixes the window at 290x290 and adds the topmost and tool-window extended styles; the
        /// tool-window style keeps it off the taskbar and Alt+Tab. On Windows 10 build 19041 or
        /// later the preview is also excluded from screen capture, so it does not show up in
        /// recordings. The window is then placed 40 px inside the left edge of the screen
        /// containing point (0,0), with its bottom at that screen's Top plus its working-area
        /// height.
        /// </summary>
        private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            B_tip.Visibility = Visibility.Collapsed;
            var dpiRatio = Graphics.FromHwnd(new System.Windows.Interop.WindowInteropHelper(this).Handle).DpiX / 96;

            IntPtr hwnd = new WindowInteropHelper(this).Handle;

            Topmost = true;
            this.Width = 290;
            this.Height = 290;

            int ex_style = NativeSharedMethods.GetWindowLong(hwnd, WindowsStyleValues.GWL_EXSTYLE);

            NativeSharedMethods.SetWindowLong(hwnd, WindowsStyleValues.GWL_EXSTYLE, ex_style | WindowsStyleValues.WS_EX_TOPMOST | WindowsStyleValues.WS_EX_TOOLWINDOW);



            if (OSVersionHelper.IsWindowsVersionOrGreater1(10, 0, 0, 19041))
            {
                Win32API.SetWindowDisplayAffinity(hwnd, (uint)WindowDisplayAffinity.WDA_EXCLUDEFROMCAPTURE);
            }

            RECT rc;
            Win32API.GetClientRect(hwnd, out rc);
            var toValue = (int)(250 * dpiRatio);
            GDI.CreateRoundRectRgn(0, 0, toValue, toValue, toValue, toValue);

            var mp = new System.Windows.Point(0, 0);
            var screen = WinForms.Screen.FromPoint(new System.Drawing.Point((int)mp.X, (int)mp.Y));

            NativeSharedMethods.SetWindowPos(hwnd, new IntPtr(-1), screen.WorkingArea.Left + 40, (int)(screen.Bounds.Top + (screen.WorkingArea.Height - this.ActualHeight * dpiRatio)), 0, 0, (int)SetWindowPosFlags.SWP_NOZORDER | (int)SetWindowPosFlags.SWP_NOSIZE);
        }
        /// <summary>
        /// Lower is better: exactly 30 scores 0, a higher rate scores 100 plus the rate (60 gives
        /// 160), and a lower rate scores 1000 minus the rate (15 gives 985). Any rate above 30
        /// therefore beats any rate below it.
        /// </summary>
        private int FpsScore(int fps)
        {
            if (fps == 30) return 0; // 最高分
            if (fps > 30) return 100 + fps; // 超过30的
            return 1000 - fps; // 小于30的
        }
        public async Task<bool> StartupCamera()
        {
            // Both flags are reset first so OpenSuccess waits on this attempt, not on an earlier
            // one.
            IsOpenSuccess = false;
            IsOpenError = false;

            POINT pp;
            System.Windows.Point mp;
            mp = new System.Windows.Point();
            if (NativeSharedMethods.GetCursorPos(out pp))
            {
                mp = new System.Windows.Point(pp.X, pp.Y);
            }
            var rtgMetric = System.Windows.Forms.Screen.GetWorkingArea(new System.Drawing.Point((int)mp.X, (int)mp.Y));

            if (camera != null)
            {
                CameraCapbility deviceSize = null;
                if (capbility == null)
                {
                    #region 确定最大_minheight
                    // Without a preset capability, only formats with a positive frame rate and a
                    // height of at least 720 count. Among them it takes the smallest height, then
                    // exact 16:9, then the best FpsScore, then the widest; given 1280x720@60 and
                    // 1280x720@30, the 30 fps one wins. If none qualifies, the first listed format
                    // is used; with no list at all, 1280x720 at 30 fps.
                    if (camera.SupportResolution != null && camera.SupportResolution.Any())
                    {
                        // 选择最接近16:9的较小分辨率
                        deviceSize = camera.SupportResolution
                            .Where(r => r.frameRate > 0 && r.Resolution.height >= 720)
                            .GroupBy(r => r.Resolution.height) // 按height值分组
                            .OrderBy(g => g.Key) // 按height从小到大排序
                            .FirstOrDefault()?
                            .OrderByDescending(r =>
                                // 优先选择宽高比接近16:9的
                                Math.Abs((double)r.Resolution.width / r.Resolution.height - (16.0 / 9.0)) < 0.001 ? 1 : 0)
                            .ThenBy(r => this.FpsScore(r.frameRate)) // 帧率排序
                            .ThenByDescending(r => r.Resolution.width)
                            .FirstOrDefault();

                        // 回退策略
                        deviceSize = deviceSize ?? camera.SupportResolution.FirstOrDefault();
                    }
                    // AspectRatio is updated only from a listed format; the built-in 1280x720
                    // default leaves the previous value.
                    if (deviceSize != null)
                    {
                        AspectRatio = deviceSize.AspectRatio;
                    }
                    else
                    {
                        deviceSize = new CameraCapbility();
                        deviceSize.Resolution = new Core.Contracts.JsonContracts.Size();
                        deviceSize.Resolution.width = 1280;
                        deviceSize.Resolution.height = 720;
                        deviceSize.frameRate= 30;

                    }
                    #endregion
                }
                else
                {
                    // A preset capability supplies the resolution and frame rate directly.
                    deviceSize = new CameraCapbility();
                    deviceSize.Resolution = capbility.Resolution;
                    deviceSize.frameRate = capbility.frameRate;
                }

                System.Diagnostics.Trace.TraceInformation("[CameraWindow] StartupCamera in IPC mode - preview from subprocess");
                // The timer starts before StartDirect so frames are polled as soon as they arrive;
                // the callback stores the format the server passes back, which GetForceSize
                // returns.
                _updateTimer.Start();
                if (cameraServer.StartDirect(camera.ID, false, deviceSize.Resolution.width, deviceSize.Resolution.height, deviceSize.frameRate, ((s) =>
                {
                    _forceCapbility = s;
                })))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }
        public bool IsOpenSuccess { get; private set; }
        public bool IsOpenError { get; private set; }
        public RecorderTools RecordTool { get; internal set; }

        /// <summary>
        /// Always resets DefaultW/DefaultH to 250 and the frame size to 0. With a camera, it clears
        /// frame state, stops the timer and awaits StopDirect on a worker thread. It then drops the
        /// forced format and the camera, so a later StartupCamera needs camera assigned again.
        /// </summary>
        public async Task CloseCamera()
        {
            var nw = 250;
            var nh = 250;

            DefaultW = nw;
            DefaultH = nh;

            width = 0;
            height = 0;

            if (camera != null)
            {
                frameYuvModel = null;

                IsOpenSuccess = false;

                waitCloneData = false;

                // 1. Stop the update timer
                _updateTimer.Stop();

                await Task.Run(() =>
                {
                    if (camera != null)
                    {
                        cameraServer.StopDirect(camera.ID);
                    }
                    Task.Delay(1000);
                });

                // 3. Clear resolution
                _forceCapbility = null;
                camera = null;
            }
        }
        internal CapbilityModel capbility;

        /// <summary>
        /// Holding the left button while the mouse moves drags the window.
        /// </summary>
        private void CustomWindow_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void CustomWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        /// <summary>
        /// Same drag handling in the preview phase, so child elements cannot handle the move first.
        /// </summary>
        private void B_Root_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        /// <summary>
        /// Top -10000 marks the window as already hidden, so a repeat call only collapses the tip.
        /// Otherwise it clears success and frame state and stops the timer. A background task, not
        /// awaited, then stops the device and force-stops the IPC camera. Finally the window is
        /// moved off screen rather than hidden.
        /// </summary>
        internal void HidePosition()
        {

            B_tip.Visibility = Visibility.Collapsed;
            if (this.Top == -10000)
                return;

            this.IsOpenSuccess = false;
            _updateTimer.Stop();
            _forceCapbility = null;
            frameYuvModel = null;
            width = 0; height = 0;
            _ = Task.Factory.StartNew(() =>
            {

                if (camera != null)
                {
                    cameraServer.StopDirect(camera.ID);
                }
                CameraServer cs = cameraServer as CameraServer;
                if (cs != null)
                {
                    cs.ForceStopIpcCamera();
                }
            });


            this.Top = -10000;
            this.Left = 0;

        }
        /// <summary>
        /// Sizes the round region from the new width in device pixels, as Loaded does; 290 px at
        /// 120 DPI gives 362.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            HwndSource hwndSource = System.Windows.PresentationSource.FromVisual(this) as HwndSource;
            var hWndb = hwndSource.Handle;

            var dpiRatio = Graphics.FromHwnd(hWndb).DpiX / 96;

            RECT rc;
            Win32API.GetClientRect(hWndb, out rc);
            var toValue = (int)(e.NewSize.Width * dpiRatio);
            GDI.CreateRoundRectRgn(0, 0, toValue, toValue, toValue, toValue);

        }
        /// <summary>
        /// Resets the size to 290x290 and activates the window. Topmost is toggled on the owner if
        /// there is one, otherwise on the window itself, to raise it above other topmost windows.
        /// </summary>
        internal void RestorePosition()
        {
            B_tip.Visibility = Visibility.Collapsed;

            var mp = new System.Windows.Point(0, 0);
            POINT pp;
            if (NativeSharedMethods.GetCursorPos(out pp))
            {
                mp = new System.Windows.Point(pp.X, pp.Y);
            }
            this.Width = 290;
            this.Height = 290;
            this.Activate();
            if (this.Owner != null)
            {
                this.Owner.Topmost = false;
                this.Owner.Topmost = true;
            }
            else
            {
                this.Topmost = false;
                this.Topmost = true;
            }
        }
        /// <summary>
        /// Checks every 100 ms and returns only once an error or the first frame has set one of the
        /// flags; the result is true only for success.
        /// </summary>
        internal async Task<bool> OpenSuccess()
        {
            while (true)
            {
                if (IsOpenError)
                    break;
                if (IsOpenSuccess)
                    break;
                await Task.Delay(100);
            }
            return IsOpenSuccess;
        }
        /// <summary>
        /// HidePosition, RestorePosition and Loaded collapse the tip again.
        /// </summary>
        internal void ShowTip(string v)
        {
            B_tip.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Format reported by the server when the camera started; null while no camera is running.
        /// </summary>
        CameraCapbility _forceCapbility;
        internal CameraCapbility GetForceSize()
        {
            return _forceCapbility;
        }
    }
}
