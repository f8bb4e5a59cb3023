/*
 * Shows a live preview of a connected Android or iOS device and drives recording of it through a
 * separate toolbar window. On load it subscribes to the frame, preview-bitmap and disconnect
 * events of both connection singletons; frame callbacks keep only the latest frame under a lock,
 * and a 30 ms dispatcher timer pushes that frame to the renderer. The first frame creates and
 * positions the toolbar, whose start event reads quality and countdown settings, runs an optional
 * per-second countdown, then starts recording and arms a 10-second check that aborts if no frame
 * arrives. A disconnect either ends the recording with a notice or cancels capture, and closing
 * the window unsubscribes everything and restores the main window.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Autofac;
using Core.Connection;
using Core.Contracts.JsonContracts;
using Core.GA4Tracing;
using Core.MD.Render;
using Core.MD.Render.Model;
using Core.MirroringConnection.Connection;
using AllaZo.ViewModel.Windows.Device;
using NamePipe.Core.IPC;
using SPrism = Project.Structure.SPrism;
using Project.Structure.SEnum;
using Resource.Utilities;
using UI.Controls.Controls;
using Utilities;
using Utilities.Config;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using Utilities.Win32;
using static Utilities.Win32.Native;
using VidHacker_Common;
using VidHacker_Common.Model;
using VidHacker_Common.View;
using VidHacker_Common.ViewModel;
using VidHacker_Recorder;
using VidHacker_Recorder.Uitilities;
using VidHacker_Recorder.View.Windows;
using Cursors = System.Windows.Input.Cursors;
using Service.Encoding;
using NamePipe.Core;
using System.Diagnostics;

namespace AllaZo.View.Windows.Device
{
    /// <summary>
    /// RecordDeviceWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RecordDeviceWindow : CustomWindow
    {
        /// <summary>
        /// Static, so once the tip is dismissed in any instance it stays collapsed for every later
        /// window in the process.
        /// </summary>
        static bool isCloseTip;
        private RecorderTools recorderTool;
        internal RecorderTools RecordTool => recorderTool;

        RecordDeviceViewModel Data;
        /// <summary>
        /// Seconds left in the countdown; replaced from settings on each start, but kept as it was
        /// when the setting matches none of the known values.
        /// </summary>
        int count = 3;
        VideoQuality quality = VideoQuality.P1VPhoto;
        /// <summary>
        /// Per-second countdown timer, created for each countdown and disposed and set to null when
        /// the count reaches zero.
        /// </summary>
        System.Timers.Timer timer;
        /// <summary>
        /// One-shot watchdog, restarted by SetRecoderStatus; if no frame or bitmap has arrived when
        /// it fires, the recording is aborted.
        /// </summary>
        System.Timers.Timer stopTimer;
        /// <summary>
        /// Set by the first frame or preview bitmap that arrives after recording starts; the
        /// watchdog reads it.
        /// </summary>
        bool isFrameCallBack = false;
        ICaptureDataWriteService captureDataWriteService;
        IGA4Service _gA4;
        object _lockCancel = new object();
        internal bool isRecodering = false;
        /// <summary>
        /// Set when closing proceeds; it stops tick work and keeps the toolbar's Closed handler
        /// from calling Close again.
        /// </summary>
        bool _isClosing;
        System.Windows.Forms.Screen CurrentScreen;
        /// <summary>
        /// Screen the window was on at load, compared against the current screens in
        /// CheckIsSelectMonitor.
        /// </summary>
        System.Windows.Forms.Screen StartScreen;
        string wayLable;
        bool CountingDown;
        /// <summary>
        /// Latest frame, written by the connection callback and read by the tick, both under
        /// _frameLock; the default value, with both pointers zero, means nothing to render.
        /// </summary>
        VideoFreamArgs videoFreamArgs;
        readonly DispatcherTimer _updateTimer;
        bool waitCloneData;
        readonly object _frameLock = new();
        /// <summary>
        /// Reset on disconnect, so the first frame of the next connection sets up the toolbar
        /// again.
        /// </summary>
        bool _isDeviceFirstFrameReceived;

        public RecordDeviceWindow()
        {
            InitializeComponent();
            Trace.TraceInformation("Enter RecordDeviceWindow!");

            // AutoReset is false, so each Start gives exactly one Elapsed after 10 seconds.
            stopTimer = new System.Timers.Timer(10000);
            stopTimer.AutoReset = false;
            stopTimer.Elapsed += StopRecoderTimer_Elapsed;
            captureDataWriteService = SPrism.ServiceLocator.GetInstance<ICaptureDataWriteService>();
            _gA4 = SPrism.ServiceLocator.GetInstance<IGA4Service>();
            this.DataContext = Data = new RecordDeviceViewModel(this);
            // 30 ms gives roughly 33 ticks per second; the timer is started only after the first
            // device frame.
            _updateTimer = new()
            {
                Interval = TimeSpan.FromMilliseconds(30)
            };
            _updateTimer.Tick += _updateTimer_Tick;
        }

        private void _updateTimer_Tick(object sender, EventArgs e)
        {
            if (_isClosing) return;
            // Both connections are asked to update their preview on every tick, whichever one is
            // in use.
            AppleUSBConnection.Instance.UpdatePreview();
            AndroidScrcpyConnection.Instance.UpdatePreview();
            VideoFreamArgs tmp;
            // The frame is copied under the lock so the callback can replace it while this tick
            // renders the copy.
            lock (_frameLock)
            {
                tmp = videoFreamArgs;
            }
            // Skips rendering until a callback has stored a frame, and also right after the
            // first-frame setup resets it.
            if (tmp.Buffer == nint.Zero && tmp.Yplane == nint.Zero)
            {
                return;
            }
            RenderEntry.Instance.SetSync(true);
            // Removing before adding keeps exactly one subscription, even though this runs on
            // every tick.
            RenderEntry.Instance.FrameSizeChagedEvent -= Instance_FrameSizeChagedEvent;
            RenderEntry.Instance.FrameSizeChagedEvent += Instance_FrameSizeChagedEvent;
            lock (RenderEntry.GlobalBufferLock)
            {
                RenderEntry.Instance.PushFrame(tmp);
            }

        }

        /// <summary>
        /// Passes each new frame size from the renderer to the view model.
        /// </summary>
        private void Instance_FrameSizeChagedEvent(FrameSize frameSize)
        {
            if (Data != null)
            {
                Data.FrameSize = frameSize;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread 10 seconds after recording starts; no frame by then means
        /// the recording is stopped with an error notice.
        /// </summary>
        private void StopRecoderTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!isFrameCallBack)
            {
                AboutRecoder();
            }
        }

        public RecordDeviceWindow(string wayLable) : this()
        {
            this.wayLable = wayLable;
        }

        /// <summary>
        /// Blocks main-window operations until the close handler sets the flag back, then wires the
        /// same handlers to both connections.
        /// </summary>
        private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            SPrism.ServiceLocator.GetInstance<MainWindow>().isCanOparateWindow = false;
            _gA4.Tracing("Create_Video", "CV_Preparation",
                "Way:{0}".FormatEx(wayLable) + ";" +
                "Method:{0}".FormatEx("Device"));
            Data.StartMonitor();
            ImgFrame.Source = null;
            AndroidScrcpyConnection.Instance.OnConnected += Instance_OnConnected;
            AppleUSBConnection.Instance.OnConnected += Instance_apple_OnConnected;
          
            AndroidScrcpyConnection.Instance.OnDisConnected += Instance_OnDisConnected;
            AndroidScrcpyConnection.Instance.OnFrameCallback += Instance_OnFrameCallback;
            AndroidScrcpyConnection.Instance.OnPreviewBitmapReady += Instance_OnPreviewBitmapReady;

            AppleUSBConnection.Instance.OnDisConnected += Instance_OnDisConnected;
            AppleUSBConnection.Instance.OnFrameCallback += Instance_OnFrameCallback;
            AppleUSBConnection.Instance.OnPreviewBitmapReady += Instance_OnPreviewBitmapReady;

            // Screen.FromHandle returns the screen holding the largest part of the window.
            StartScreen = System.Windows.Forms.Screen.FromHandle(this.Handle);
        }

        /// <summary>
        /// The bitmap can arrive off the UI thread, so the assignment is marshalled, and it is
        /// skipped when the same image is already shown.
        /// </summary>
        private void Instance_OnPreviewBitmapReady(ImageSource bmp)
        {
            if (isRecodering && !isFrameCallBack)
            {
                isFrameCallBack = true;
            }
            FunctionInvoke.InvokeByMainThread(() =>
            {
                if (ImgFrame.Source != bmp)
                    ImgFrame.Source = bmp;
            });
        }

        /// <summary>
        /// The flag is set on the calling thread before the UI work runs, so later frames do not
        /// queue the setup again. If the window is hidden, the flag stays set and no toolbar is
        /// made until a disconnect resets it.
        /// </summary>
        private void Instance_OnFrameCallback(VideoFreamArgs obj)
        {
            if (!_isDeviceFirstFrameReceived)
            {
                _isDeviceFirstFrameReceived = true;
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    if (Visibility != Visibility.Hidden)
                    {
                        ShowTip();
                        InitionRecordToolBar();
                        recorderTool?.Show();
                        SetRecorderToolPosition();
                        // Clears the stored frame before the render timer starts, so the first
                        // tick skips until the next callback stores a frame.
                        videoFreamArgs = default;
                        _updateTimer.Start();
                    }
                });
            }
            if (isRecodering && !isFrameCallBack)
            {
                isFrameCallBack = true;
            }
            // Only the newest frame is kept; any frame not yet rendered by the tick is replaced.
            lock (_frameLock)
            {
                videoFreamArgs = obj;
            }
        }

        void ShowTip()
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                BorderTip.Visibility = isCloseTip ? Visibility.Collapsed : Visibility.Visible;
            });
        }
        void CloseTip()
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                BorderTip.Visibility = Visibility.Collapsed;
            });
        }

        /// <summary>
        /// Acts only while recording with a toolbar. ShowDialog blocks, so the toolbar's About call
        /// runs only after the user closes the notice.
        /// </summary>
        void AboutRecoder()
        {
            if (isRecodering == true && recorderTool != null)
            {
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    recorderTool.SetPause();
                    ConfirmView confirmView = new ConfirmView
                    {
                        Owner = this,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    };
                    ConfirmViewModel confirmViewModel = new ConfirmViewModel(confirmView);
                    confirmViewModel.TitleStr = ResourceManager.GetResourceValue("Recording_Illegal_Stoped_Title");
                    confirmViewModel.descrip = ResourceManager.GetResourceValue("Alert_Record_Device_Start_Error_Tip");
                    confirmViewModel.bt = DialogWindowButtonType.OK;
                    confirmView.DataContext = confirmViewModel;
                    confirmView.ShowDialog();

                    recorderTool.About();
                });
            }
        }

        /// <summary>
        /// The flag is reset at once on the calling thread; everything else runs on the UI thread.
        /// </summary>
        private void Instance_OnDisConnected()
        {
            _isDeviceFirstFrameReceived = false;
            FunctionInvoke.InvokeByMainThread(() =>
            {
                _updateTimer.Stop();
                // While recording: pause, report the platform (iPhone as iOS, anything else as
                // Android) with the device name and elapsed time, hide the toolbar, show a modal
                // notice, then stop and recheck devices.
                if (isRecodering == true)
                {
                    recorderTool.SetPause();
                    // Falls back to the device the view model is waiting to disconnect when none
                    // is selected.
                    var disconnectDevice = Data.SelectedDevice ?? Data.GetWaitDisconnectDevice();
                    if (disconnectDevice != null)
                    {
                        if (disconnectDevice.DeviceType == DeviceType.iPhone)
                        {
                            _gA4.Tracing("Create_Video", "CV_Stop_Pop", (
                                $"{"System:{0}".Format("iOS")};" +
                                $"{"Model:{0}".Format(disconnectDevice?.DeviceName)};" +
                                $"{"Time:{0}".Format(recorderTool.GetTimeLable())}"));
                        }
                        else
                        {
                            _gA4.Tracing("Create_Video", "CV_Stop_Pop", (
                                $"{"System:{0}".Format("Android")};" +
                                $"{"Model:{0}".Format(disconnectDevice?.DeviceName)};" +
                                $"{"Time:{0}".Format(recorderTool.GetTimeLable())}"));
                        }
                    }

                    recorderTool.Visibility = Visibility.Collapsed;
                    ConfirmView confirmView = new ConfirmView
                    {
                        Owner = this,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    };
                    ConfirmViewModel confirmViewModel = new ConfirmViewModel(confirmView);
                    confirmViewModel.TitleStr = ResourceManager.GetResourceValue("Recording_Illegal_Stoped_Title");
                    confirmViewModel.descrip = ResourceManager.GetResourceValue("Recording_Illegal_Stoped_DeviceLost_Tip");
                    confirmViewModel.bt = DialogWindowButtonType.OK;
                    confirmView.DataContext = confirmViewModel;
                    confirmView.ShowDialog();

                    recorderTool?.SetStop();

                    Data.CheckDevice();
                }
                else
                {
                    // When not recording, any countdown is cancelled and capture is stopped on
                    // another thread with the same call used by the cancel button, then the
                    // toolbar is closed.
                    this.DP_CountDonw.Visibility = Visibility.Collapsed;
                    timer?.Stop();
                    FunctionInvoke.InvokeByThread(async () =>
                    {
                        await captureDataWriteService.StopCapture(true);
                    });
                    CloseToolBar();
                }
            });        
        }

        private void Instance_apple_OnConnected(string obj)
        {
        }

        private void Instance_OnConnected()
        {
        }

        /// <summary>
        /// Needs a selected device. A toolbar that is still visible is closed first, and then a new
        /// one is built for the device's platform and owned by this window.
        /// </summary>
        void InitionRecordToolBar()
        {
            if (Data.SelectedDevice == null) return;
            if (recorderTool != null && recorderTool.Visibility == Visibility.Visible)
            {
                CloseToolBar();
            }

            recorderTool = new RecorderTools();

            if (Data.SelectedDevice.DeviceType == DeviceType.iPhone)
            {
                recorderTool.recordType = RecordType.iOS;
            }
            else
            {
                recorderTool.recordType = RecordType.Android;
            }
            recorderTool.SetDeviceVM(Data);
            recorderTool.RecorderStart += RecorderTool_RecorderStart;
            recorderTool.Closed += RecorderTool_Closed;
            recorderTool.Topmost = true;
            recorderTool.Owner = this;
            recorderTool.displayInitial = new DisplayInitial();
            recorderTool.deviceInitial = new DeviceInitial() { id = Data.SelectedDevice.SerialNumber };
        }
        /// <summary>
        /// Closing the toolbar closes this window unless this window is already closing, which
        /// prevents a loop since CloseToolBar closes the toolbar during window close.
        /// </summary>
        private void RecorderTool_Closed(object sender, EventArgs e)
        {
            if (!_isClosing)
            {
                _updateTimer.Stop();
                Close();
            }
        }
        void RemoveToolBarEvent()
        {
            if (recorderTool != null)
            {
                recorderTool.RecorderStart -= RecorderTool_RecorderStart;
                recorderTool.Closed -= RecorderTool_Closed;
            }
        }

        /// <summary>
        /// Events are removed before the toolbar is closed, so its Closed handler cannot close this
        /// window again, and the field is nulled so later calls see no toolbar.
        /// </summary>
        void CloseToolBar()
        {
            CloseTip();

            DeviceManager.Instance.HideCamara();

            RemoveToolBarEvent();
            recorderTool?.Close();
            recorderTool = null;
        }

        /// <summary>
        /// Maps the saved quality (High to P1VPhoto, Original to follower4x, Medium to follower6x,
        /// anything else to auto) and the saved countdown (0, 3 or 5 seconds), then starts the
        /// countdown.
        /// </summary>
        private async void RecorderTool_RecorderStart()
        {
            CloseTip();

            var qualityValue = ConfigTool.Instance.GetValueOfNode<long>(CRootKey.UserSetting, CSecondNodeKey.SelectedRecoding);

            switch ((VidHacker_Common.Model.EnumRecodingQuality)qualityValue)
            {   
                case VidHacker_Common.Model.EnumRecodingQuality.High:
                    {
                        quality = VideoQuality.P1VPhoto;
                        break;
                    }
                case VidHacker_Common.Model.EnumRecodingQuality.Original:
                    {
                        quality = VideoQuality.follower4x;
                        break;
                    }
                case VidHacker_Common.Model.EnumRecodingQuality.Medium:
                    {
                        quality = VideoQuality.follower6x;
                        break;
                    }
                default:
                    {
                        quality = VideoQuality.auto;
                        break;
                    }
            }
            var countdownValue = ConfigTool.Instance.GetValueOfNode<long>(CRootKey.BaseSetting, CSecondNodeKey.CountDownType);

            switch ((VidHacker_Common.Model.EnumCountdown)countdownValue)
            {
                case VidHacker_Common.Model.EnumCountdown.Zero:
                    count = 0;
                    break;
                case VidHacker_Common.Model.EnumCountdown.Three:
                    count = 3;
                    break;
                case VidHacker_Common.Model.EnumCountdown.Five:
                    count = 5;
                    break;
                default:
                    break;
            }
            TB_Counter.Text = $"{count}";
            await SetFullCountdown();
        }

        /// <summary>
        /// Stop then Start restarts the full 10-second watchdog. The frame flag is cleared before
        /// recording is marked so only frames after this point count, and device switching and
        /// window closing are disabled.
        /// </summary>
        void SetRecoderStatus()
        {
            stopTimer.Stop();
            stopTimer.Start();
            isFrameCallBack = false;
            isRecodering = true;
            this.ComBoxSelectDevice.IsEnabled = false;
            this.IsEnableClose = false;
        }

        /// <summary>
        /// With a count above zero, the toolbar is hidden and a one-second auto-reset timer drives
        /// Timer_Elapsed; recording then starts in the panel's visibility handler once the
        /// countdown ends.
        /// </summary>
        private async Task SetFullCountdown()
        {
            if (count > 0)
            {
                CountingDown = true;
                System.Diagnostics.Trace.TraceInformation("Begin Count Down!");
                DP_CountDonw.Visibility = Visibility.Visible;
                recorderTool.HidePosition();
                timer = new System.Timers.Timer(1000);
                timer.Elapsed += Timer_Elapsed;
                timer.AutoReset = true;
                timer.Start();
            }
            else
            {
                System.Diagnostics.Trace.TraceInformation("Count Down Zero!");
                // For a zero countdown, after 100 ms Timer_Elapsed is called directly to show and
                // position the toolbar, and recording is started here with false as the last
                // argument instead of waiting for the visibility handler.
                await Task.Delay(100);
                Timer_Elapsed(null, null);               
                SPrism.ServiceLocator.GetInstance<MainWindow>().UpdateTaskbarMenu((int)TaskbarMode.TaskbarRecordMenu);
                recorderTool.PreStartRecord(quality, Data.GetDeviceName(), false);
                SetRecoderStatus();
            }
        }

        /// <summary>
        /// Also called from CheckIsSelectMonitor with null event arguments; it stops the countdown,
        /// stops capture on another thread and closes the window.
        /// </summary>
        private void B_CounterCancel_Click(object sender, MouseButtonEventArgs e)
        {
            DP_CountDonw.Visibility = Visibility.Collapsed;
            timer?.Stop();
            FunctionInvoke.InvokeByThread(async () =>
            {
                await captureDataWriteService.StopCapture(true);
            });
            Close();
        }

        /// <summary>
        /// One-shot handler: it removes itself first, then starts recording with true as the last
        /// argument and sets the recording state.
        /// </summary>
        private void DP_CountDonw_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DP_CountDonw.IsVisibleChanged -= DP_CountDonw_IsVisibleChanged;
            SPrism.ServiceLocator.GetInstance<MainWindow>().UpdateTaskbarMenu((int)TaskbarMode.TaskbarRecordMenu);

            recorderTool.PreStartRecord(quality, Data.GetDeviceName(), true);
            SetRecoderStatus();
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {

            // Runs once per second on a pool thread. When count is 3 the display shows 2, 1,
            // and the tick that makes count 0 ends the countdown, so a 3-second setting lasts
            // three ticks. With no countdown, SetFullCountdown calls this directly with
            // count 0, so the first branch runs at once.
            if (--count <= 0)
            {
                if (timer != null)
                {
                    timer.Stop();
                    timer.Dispose();
                    timer = null;
                }
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    lock (_lockCancel)
                    {
                        recorderTool.Show();
                        SetRecorderToolPosition();
                        recorderTool.IsEnabled = true;

                        DP_CountDonw.IsVisibleChanged += DP_CountDonw_IsVisibleChanged;
                        DP_CountDonw.Visibility = Visibility.Hidden;

                        if (!ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.UserSetting, CSecondNodeKey.RecorderMaskShown))
                        {
                            var recorderPoint = recorderTool.B_EndRecord.PointToScreen(new Point(0, 0));                           
                        }
                        TB_Counter.Text = $"{count}";
                    }
                });
            }
            else
            {
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("en-GB");
                    System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
                    TB_Counter.Text = $"{count}";
                });

            }
        }

        /// <summary>
        /// Returns without moving anything when there is no toolbar or the window is far above the
        /// screen, as with a minimized window.
        /// </summary>
        private void SetRecorderToolPosition()
        {
            if (recorderTool == null) return;
            RECT windowRect = new RECT();
            Win32API.GetWindowRect(Handle, ref windowRect);
            if (windowRect.Top < -100)
            {
                return;
            }
            CurrentScreen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)Left, (int)Top));
            RECT toolRect = new RECT();
            Win32API.GetWindowRect(recorderTool.Handle, ref toolRect);



            // On Windows 10 build 19041 or later, the affinity is first cleared and then set to
            // exclude the toolbar from screen capture.
            if (OSVersionHelper.IsWindowsVersionOrGreater1(10, 0, 0, 19041))
            {
                Win32API.SetWindowDisplayAffinity(recorderTool.Handle, 0);
                Win32API.SetWindowDisplayAffinity(recorderTool.Handle, Win32API.WindowDisplayAffinity.WDA_EXCLUDEFROMCAPTURE);
            }



            var offsetPoint = new Point(CurrentScreen.Bounds.X, CurrentScreen.Bounds.Y);
            var offsetBottomPoint = new Point(CurrentScreen.Bounds.X + CurrentScreen.Bounds.Width, CurrentScreen.Bounds.Y + CurrentScreen.Bounds.Height);
            // This is the window's bottom edge (top plus height).
            var windowHeight = windowRect.Top + (windowRect.Bottom - windowRect.Top);
            var currentScreenHeight = CurrentScreen.Bounds.Height;
            // Centres the toolbar under the window: a window from 200 to 1000 with a 300-wide
            // toolbar gives 200 + 400 - 150 = 450.
            double leftPosition = windowRect.Left + (windowRect.Right - windowRect.Left) / 2 - toolRect.Width / 2;

            double top;
            // On a 1080-high screen at Y 0 with a 60-high toolbar: a window bottom of 700 gives
            // 770, which fits, so top is 710; a bottom of 1050 gives 1120, so top is 1080 - 60 -
            // 50 = 970.
            if ((windowHeight + toolRect.Height + 10) <= currentScreenHeight)
            {
                top = windowHeight + 10 + offsetPoint.Y;
            }
            else
            {
                top = currentScreenHeight - toolRect.Height - 50 + offsetPoint.Y;
            }
            // Clamps both coordinates so the whole toolbar stays within the current screen's
            // bounds.
            leftPosition = Math.Max(offsetPoint.X, leftPosition);
            leftPosition = Math.Min(offsetBottomPoint.X - toolRect.Width, leftPosition);

            top = Math.Max(offsetPoint.Y, top);
            top = Math.Min(offsetBottomPoint.Y - toolRect.Height, top);

            recorderTool.SetPosition(leftPosition, top, false);
        }

        /// <summary>
        /// Stop, Pause and Resume pass straight to the toolbar and do nothing when there is none.
        /// </summary>
        public void Stop()
        {
            recorderTool?.SetStop();
        }

        public void Pause()
        {
            recorderTool?.SetPause();
        }

        public void Resume()
        {
            recorderTool?.SetResume();
        }

        protected override void OnClosed(EventArgs e)
        {
            // The render timer is stopped before the view model is disposed.
            _updateTimer.Stop();
            Data.Dispose();           
            base.OnClosed(e);
        }

        /// <summary>
        /// Removes every connection handler added on load, closes the connection and lets the main
        /// window accept operations again.
        /// </summary>
        private void CustomWindow_Close(object sender, EventArgs e)
        {
            AndroidScrcpyConnection.Instance.OnConnected -= Instance_OnConnected;
            AndroidScrcpyConnection.Instance.OnDisConnected -= Instance_OnDisConnected;
            AndroidScrcpyConnection.Instance.OnFrameCallback -= Instance_OnFrameCallback;
            AndroidScrcpyConnection.Instance.OnPreviewBitmapReady -= Instance_OnPreviewBitmapReady;

            AppleUSBConnection.Instance.OnConnected -= Instance_apple_OnConnected;
            AppleUSBConnection.Instance.OnDisConnected -= Instance_OnDisConnected;
            AppleUSBConnection.Instance.OnPreviewBitmapReady -= Instance_OnPreviewBitmapReady;
            AppleUSBConnection.Instance.OnFrameCallback -= Instance_OnFrameCallback;

            Data.CloseConnection();

            var mainWindow = SPrism.ServiceLocator.GetInstance<MainWindow>();
            mainWindow.isCanOparateWindow = true;
            // Only when not recording is the main window restored to the home taskbar menu;
            // Window.Show throws InvalidOperationException in some states, such as after that
            // window has closed, and that is ignored here.
            if (!isRecodering)
            {
                try
                {
                    mainWindow.UpdateTaskbarMenu((int)TaskbarMode.TaskbarHomeMenu);
                    mainWindow.Showfrom = 4;
                    mainWindow.WindowState = WindowState.Normal;
                    mainWindow.Show();
                }
                catch (InvalidOperationException)
                {
                }
            }

            // By now _isClosing is set, so closing the toolbar does not close this window again.
            CloseToolBar();
        }

        /// <summary>
        /// Applies only when the screen the window opened on is gone. During a countdown it cancels
        /// the countdown and shows a notice. Otherwise it forwards to the toolbar.
        /// </summary>
        internal void CheckIsSelectMonitor(string path)
        {
            // Screens are matched by device name against the one captured at load.
            if (System.Windows.Forms.Screen.AllScreens.Any(s => s.DeviceName == StartScreen.DeviceName)) { return; }

            try
            {
                // During a countdown, the timer is disabled and the cancel handler closes the
                // window before the notice is shown.
                if (CountingDown)
                {
                    if (timer != null)
                    {
                        timer.Enabled = false;
                    }
                    B_CounterCancel_Click(this.B_CounterCancel, null);
                    ModuleBase.OpenConfirm(ResourceManager.GetResourceValue("Record_Illegal_Title"),
                                                  ResourceManager.GetResourceValue("Record_Illegal_Screen_DisConnected"),
                                                  DialogWindowButtonType.OK, helpTag: "fs_general_tipspage_remindDrawingImage");
                    return;
                }

                // After the countdown, the toolbar handles the lost screen; any exception in this
                // method is swallowed.
                recorderTool?.OpenMonitorWindow("");
            }
            catch { }
        }

        private void CustomWindow_LocationChanged(object sender, EventArgs e)
        {
            SetRecorderToolPosition();
        }


        /// <summary>
        /// A close while Alt+F4 is held, judged by the current key state, is cancelled; any other
        /// close marks the window as closing before it proceeds.
        /// </summary>
        private void CustomWindow_Closing(object sender, CancelEventArgs e)
        {
            if ((Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.F4)) ||
                (Keyboard.IsKeyDown(Key.RightAlt) && Keyboard.IsKeyDown(Key.F4)))
            {
                e.Cancel = true;
                return;
            }
            _isClosing = true;
        }

        private void CustomWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetRecorderToolPosition();
        }

        /// <summary>
        /// The flag is static, so the tip stays dismissed for later windows.
        /// </summary>
        private void BtnCloseTip_Click(object sender, RoutedEventArgs e)
        {
            isCloseTip = true;
            BorderTip.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Looks up the combo item under the click; clicks outside any item pass through. If the
        /// view model rejects the device, the event is marked handled so the item is not selected.
        /// </summary>
        private void ComBoxSelectDevice_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            var item = ItemsControl.ContainerFromElement(comboBox, e.OriginalSource as DependencyObject) as ComboBoxItem;
            if (item == null)
            {
                return;
            }
            var selectItem = item.DataContext as AllaZo.Models.DeviceModel;
            if (selectItem != null)
            {
                var flag = Data.CanSelectDevice(selectItem);
                if (!flag)
                {
                    e.Handled = true;
                    return;
                }
            }

        }
    }


   
}
