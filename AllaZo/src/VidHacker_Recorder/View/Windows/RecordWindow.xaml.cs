using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using AllaZo.Uitilities;
using Core.Contracts.JsonContracts;
using NamePipe.Core.IPC;
using Project.Structure.SEnum;
using SPrism = Project.Structure.SPrism;
using Resource.Utilities;
using Utilities.Config;
using Utilities.Extensions;
using Utilities.Win32;
using VidHacker_Common.Model;
using VidHacker_Common.ViewModel;
using VidHacker_Recorder.Uitilities;
using WinForms = System.Windows.Forms;

namespace VidHacker_Recorder.View.Windows
{
    /// <summary>
    /// Screen overlay of a screen recording: it picks the area (the whole screen, a dragged
    /// rectangle or a window found by RectDectector), then frames it, counts down and hands the
    /// recording to the RecorderTools toolbar it owns. It closes when the toolbar closes.
    /// </summary>
    public partial class RecordWindow : Window
    {
        private readonly RecordType _type;
        private readonly string _from;
        private readonly MainWindow _mainWindow;
        private readonly WinForms.Screen _screen;
        private List<InRECT> _windows;
        private InRECT _window;
        private Point? _dragStart;
        private Rect _area;
        private bool _picked, _closed;
        private int _count;
        private DispatcherTimer _countTimer;
        private VideoQuality _quality;

        internal RecorderTools RecordTool { get; private set; }
        public IntPtr Handle { get; private set; }

        public RecordWindow(RecordType type, string from)
        {
            InitializeComponent();
            _type = type;
            _from = from;
            _mainWindow = SPrism.ServiceLocator.GetInstance<MainWindow>();
            Win32API.GetCursorPos(out Native.POINT p);
            _screen = WinForms.Screen.FromPoint(new System.Drawing.Point(p.X, p.Y));
            SourceInitialized += (s, e) =>
            {
                Handle = new WindowInteropHelper(this).Handle;
                var b = _screen.Bounds;
                NativeSharedMethods.SetWindowPos(Handle, new IntPtr(-1), b.X, b.Y, b.Width, b.Height, SWPFlags.SHOWWINDOW);
                if (OSVersionHelper.IsWindowsVersionOrGreater1(10, 0, 0, 19041))
                {
                    Win32API.SetWindowDisplayAffinity(Handle, Win32API.WindowDisplayAffinity.WDA_EXCLUDEFROMCAPTURE);
                }
            };
        }

        private double Scale => VisualTreeHelper.GetDpi(this).DpiScaleX;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _mainWindow.isCanOparateWindow = false;
            string method = _type == RecordType.Custom ? "Custom" : _type == RecordType.Window ? "Window" : "Full";
            SPrism.ServiceLocator.GetInstance<Core.GA4Tracing.IGA4Service>().Tracing("Create_Video", "CV_Preparation",
                "Way:{0}".FormatEx(_from) + ";" + "Method:{0}".FormatEx(method));
            if (_type == RecordType.FullScreen)
            {
                Pick(new Rect(0, 0, _screen.Bounds.Width, _screen.Bounds.Height));
                return;
            }
            TB_Hint.SetResourceReference(TextBlock.TextProperty, _type == RecordType.Custom ? "Record_Custom_Model" : "Record_Window_Model");
            if (_type == RecordType.Window)
            {
                _windows = RectDectector.Instance.GetRect1();
            }
            Activate();
        }

        /// <summary>Mouse position in pixels, relative to the top left of the screen.</summary>
        private Point PixelPosition(MouseEventArgs e)
        {
            var p = e.GetPosition(this);
            return new Point(p.X * Scale, p.Y * Scale);
        }

        private void ShowFrame(Rect pixels)
        {
            Frame.Visibility = Visibility.Visible;
            Canvas.SetLeft(Frame, pixels.X / Scale);
            Canvas.SetTop(Frame, pixels.Y / Scale);
            Frame.Width = pixels.Width / Scale;
            Frame.Height = pixels.Height / Scale;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!_picked && _type == RecordType.Custom)
            {
                _dragStart = PixelPosition(e);
                CaptureMouse();
            }
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (_picked)
            {
                return;
            }
            var p = PixelPosition(e);
            if (_type == RecordType.Custom && _dragStart.HasValue)
            {
                ShowFrame(new Rect(_dragStart.Value, p));
            }
            else if (_type == RecordType.Window)
            {
                int x = (int)p.X + _screen.Bounds.X, y = (int)p.Y + _screen.Bounds.Y;
                _window = _windows?.FirstOrDefault(w => x >= w.rECT.Left && x < w.rECT.Right && y >= w.rECT.Top && y < w.rECT.Bottom);
                if (_window != null)
                {
                    ShowFrame(ToScreen(_window.rECT));
                }
            }
        }

        private Rect ToScreen(Native.RECT r) => Rect.Intersect(new Rect(r.Left - _screen.Bounds.X, r.Top - _screen.Bounds.Y, r.Width, r.Height),
            new Rect(0, 0, _screen.Bounds.Width, _screen.Bounds.Height));

        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_picked)
            {
                return;
            }
            if (_type == RecordType.Custom && _dragStart.HasValue)
            {
                ReleaseMouseCapture();
                var area = new Rect(_dragStart.Value, PixelPosition(e));
                _dragStart = null;
                if (area.Width >= 10 && area.Height >= 10)
                {
                    Pick(area);
                }
                else
                {
                    Frame.Visibility = Visibility.Collapsed;
                }
            }
            else if (_type == RecordType.Window && _window != null && !ToScreen(_window.rECT).IsEmpty)
            {
                Pick(ToScreen(_window.rECT));
            }
        }

        private void Window_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_picked)
            {
                Cancel();
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                IfExit();
            }
        }

        /// <summary>
        /// Fixes the area, lets the mouse pass through the overlay to the programs below and opens
        /// the toolbar for it.
        /// </summary>
        private void Pick(Rect area)
        {
            _picked = true;
            _area = area;
            ShowFrame(area);
            TB_Hint.Visibility = Visibility.Collapsed;
            Background = Brushes.Transparent;
            Cursor = null;
            var style = NativeSharedMethods.GetWindowLong(Handle, WindowsStyleValues.GWL_EXSTYLE);
            NativeSharedMethods.SetWindowLong(Handle, WindowsStyleValues.GWL_EXSTYLE, style | WindowsStyleValues.WS_EX_TRANSPARENT | WindowsStyleValues.WS_EX_LAYERED);

            var b = _screen.Bounds;
            RecordTool = new RecorderTools
            {
                recordType = _type,
                Owner = this,
                displayInitial = new DisplayInitial
                {
                    Custom = _type == RecordType.Custom,
                    hwnd = _type == RecordType.Window ? (int)_window.hwnd : 0,
                    rect = area,
                    screenRect = new Rect(0, 0, b.Width, b.Height),
                    screenLTPoint = new Point(b.X, b.Y),
                },
                WindowName = _window?.Name,
                ProjectPrefix = "AllaZo Project",
            };
            if (_window != null)
            {
                var appName = RectDectector.GetAppName(_window.hwnd);
                RecordTool.ProjectPrefix = string.IsNullOrWhiteSpace(appName) ? _window.Name : appName;
            }
            RecordTool.RecorderStart += RecordTool_RecorderStart;
            RecordTool.Closed += RecordTool_Closed;
            RecordTool.Show();
        }

        /// <summary>
        /// Start pressed on the toolbar: quality from the settings, countdown from the toolbar's
        /// menu (0 = 3 s, 1 = 5 s, 2 = none), then the toolbar starts the capture.
        /// </summary>
        private void RecordTool_RecorderStart()
        {
            var quality = (EnumRecodingQuality)ConfigTool.Instance.GetValueOfNode<long>(CRootKey.UserSetting, CSecondNodeKey.SelectedRecoding);
            // Mapped as the phone path maps it (RecordDeviceWindow.RecorderTool_RecorderStart).
            _quality = quality switch { EnumRecodingQuality.High => VideoQuality.P1VPhoto, EnumRecodingQuality.Original => VideoQuality.follower4x, EnumRecodingQuality.Medium => VideoQuality.follower6x, _ => VideoQuality.auto };
            var countdown = (EnumCountdown)ConfigTool.Instance.GetValueOfNode<long>(CRootKey.BaseSetting, CSecondNodeKey.CountDownType);
            _count = countdown == EnumCountdown.Five ? 5 : countdown == EnumCountdown.Zero ? 0 : 3;
            if (_count == 0)
            {
                StartRecord(false);
                return;
            }
            RecordTool.HidePosition();
            TB_Counter.Text = _count.ToString();
            TB_Counter.Margin = new Thickness((_area.X + _area.Width / 2) / Scale - 35, (_area.Y + _area.Height / 2) / Scale - 80, 0, 0);
            TB_Counter.Visibility = Visibility.Visible;
            _countTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _countTimer.Tick += (s, e) =>
            {
                if (--_count > 0)
                {
                    TB_Counter.Text = _count.ToString();
                    return;
                }
                StopCountdown();
                RecordTool.Show();
                RecordTool.ShowPosition();
                RecordTool.IsEnabled = true;
                StartRecord(true);
            };
            _countTimer.Start();
        }

        private void StopCountdown()
        {
            _countTimer?.Stop();
            _countTimer = null;
            TB_Counter.Visibility = Visibility.Collapsed;
        }

        private void StartRecord(bool countedDown)
        {
            if (ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.BaseSetting, CSecondNodeKey.IsHideTaskBar))
            {
                WindowCache.HideTaskBar();
            }
            if (ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.UserSetting, CSecondNodeKey.IsHideDesktop))
            {
                WindowCache.HideDesktopIcons();
            }
            _mainWindow.UpdateTaskbarMenu((int)TaskbarMode.TaskbarRecordMenu);
            RecordTool.PreStartRecord(_quality, null, countedDown);
        }

        /// <summary>Back to the main window without recording.</summary>
        private void Cancel()
        {
            StopCountdown();
            if (RecordTool != null)
            {
                RecordTool.B_CounterCancel_Click(null, null);
                return;
            }
            _mainWindow.isCanOparateWindow = true;
            _mainWindow.Showfrom = 4;
            _mainWindow.UpdateTaskbarMenu((int)TaskbarMode.TaskbarHomeMenu);
            _mainWindow.WindowState = WindowState.Normal;
            _mainWindow.InitialWindowPosition();
            _mainWindow.Show();
            Close();
        }

        private void RecordTool_Closed(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The toolbar, an owned window, closes with the overlay; the app's one camera window, which
        /// the toolbar hands to this window, is let go so it outlives the recording.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            foreach (var camera in OwnedWindows.OfType<CameraWindow>().ToList())
            {
                camera.Owner = null;
            }
            if (RecordTool != null)
            {
                RecordTool.RecorderStart -= RecordTool_RecorderStart;
                RecordTool.Closed -= RecordTool_Closed;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            StopCountdown();
            _closed = true;
            _mainWindow.isCanOparateWindow = true;
        }

        /// <summary>
        /// Tray "Open" or Esc: leaves the overlay before the start or during the countdown; once the
        /// capture starts only the toolbar ends it.
        /// </summary>
        internal bool IfExit()
        {
            if (_closed || RecordTool?.EnterRecoding == true && _countTimer == null)
            {
                return false;
            }
            Cancel();
            return true;
        }

        public void Pause() => RecordTool?.SetPause();

        public void Stop() => RecordTool?.SetStop();

        public void Resume() => RecordTool?.SetResume();

        /// <summary>A monitor went away: stops the recording if it was the recorded screen.</summary>
        internal void CheckIsSelectMonitor(string path)
        {
            if (WinForms.Screen.AllScreens.Any(s => s.DeviceName == _screen.DeviceName))
            {
                return;
            }
            if (RecordTool?.Recording == true)
            {
                RecordTool.OpenMonitorWindow(_screen.DeviceName);
                return;
            }
            Cancel();
            ModuleBase.OpenConfirm(ResourceManager.GetResourceValue("Record_Illegal_Title"), ResourceManager.GetResourceValue("Record_Illegal_Screen_DisConnected"),
                DialogWindowButtonType.OK, helpTag: "fs_general_tipspage_remindDrawingImage");
        }

        /// <summary>A microphone (1), speaker (2) or camera (3) in use was unplugged: shows a short notice.</summary>
        internal async void ShowAudioTip(int kind)
        {
            TB_Tip.Visibility = Visibility.Visible;
            await Task.Delay(3000);
            TB_Tip.Visibility = Visibility.Collapsed;
        }
    }
}
