/*
 * Runs the floating recording toolbar. Before a recording it lets the user choose the camera,
 * microphone, system audio, zoom and countdown options. During a recording it pauses, resumes,
 * restarts, deletes or ends the capture through the shared capture-write service. The start button
 * builds the analytics labels and raises RecorderStart. PreStartRecord then fills the shared
 * initial JSON (webcam, display, output path, device) before PrepareCapture and StartRecord, and
 * StartRecord hooks the hotkeys and starts the on-screen clock. The flags Recording, PreEnding and
 * restart, plus the stopwatch, carry the state between handlers, and a window hook keeps the
 * toolbar inside the monitor it is dragged on.
 */
using AllaZo.Uitilities;
using AllaZo.View.Windows;
using AllaZo.ViewModel.UserControls;
using AllaZo.ViewModel.Windows.Device;
using NamePipe.Core.IPC;
using Project.Structure.SPrism;
using Resource.Animations;
using Resource.Controls;
using Resource.Utilities;
using Service.CameraCapture;
using Service.Encoding.Capture;
using Service.GFFMediaPlayer;
using Service.HotKeyRegister;
using Service.HotKeyRegister.Enums;
using Service.MultiMediaRecord;
using Service.ProjectManager;
using Service.ProjectManager.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using UI.Controls.Controls.IElement;
using Utilities;
using Utilities.Config;
using Utilities.Converts;
using Utilities.Extensions;
using Utilities.FileOperation;
using Utilities.ThreadInvoke;
using Utilities.Win32;
using Utilities.Win32.Enums;
using static Utilities.Win32.Native;
using VidHacker_Common.Utilities;
using VidHacker_Common.View;
using VidHacker_Common.ViewModel;
using VidHacker_Recorder.Models;
using VidHacker_Recorder.Uitilities;

namespace VidHacker_Recorder.View.Windows
{
    /// <summary>
    /// RecorderTools.xaml 的交互逻辑
    /// </summary>
    public partial class RecorderTools : Window
    {
        private const long CURRENT_SETINGMENU_REVISION = 1;
        #region VidHacker_Recorder
        private ICameraServer cameraServer;
        private CameraWindow _cameraWindow;
        private IMultiMediaRecord _multiMedia;
        private Service.Encoding.ICaptureDataWriteService captureDataWriteService;
        private IProjectManager projectManager;
        private Core.GA4Tracing.IGA4Service gA;
        private AutoResetEvent _SpeakerTaskWaiter = new AutoResetEvent(true), _MicrophoneTaskWaiter = new AutoResetEvent(true), _CameraTaskWaiter = new AutoResetEvent(true);
        internal Project.Structure.SEnum.RecordType recordType;
        private LoadingWindow _loading;
        private GMediaPlayer gMedia;
        private List<global::Utilities.MonitorTool.MonitorInfo> monitorInfos = new List<global::Utilities.MonitorTool.MonitorInfo>();
        private List<Core.Contracts.JsonContracts.Camera> _Cameras;
        public List<Core.Contracts.JsonContracts.Camera> Cameras
        {
            get
            {
                return _Cameras;
            }
            set
            {
                _Cameras = value;
            }
        }
        private List<AudioModeModel> _MicrophoneModes;
        public List<AudioModeModel> MicrophoneModes
        {
            get
            {
                return _MicrophoneModes;
            }
            set
            {
                _MicrophoneModes = value;
            }
        }
        private bool countDown;
        private int deviceWidth = 0;
        private int deviceHeight = 0;
        #endregion
        /// <summary>
        /// Set to true only by WatchTime, once the capture has started. It is cleared by end,
        /// delete and cancel. B_EndRecord_Click returns at once while it is false, so a second end
        /// request (hotkey, error event, SetStop) does nothing.
        /// </summary>
        public bool Recording { get; private set; }
        /// <summary>
        /// Set by each error path (capture crash or disk full, monitor loss, camera error) before
        /// it pauses and ends the recording. It makes those paths and SetPause, SetResume and
        /// SetStop ignore later calls. Only SuspendByCameraError clears it again, when the user
        /// chooses to continue.
        /// </summary>
        public bool PreEnding { get; private set; }
        /// <summary>
        /// True from the start click until PreStartRecord runs, which covers the gap in which
        /// RecorderStart subscribers run before preparation begins.
        /// </summary>
        public bool CountingDown { get; private set; }
        /// <summary>
        /// The default empty handler means raising the event needs no subscriber.
        /// </summary>
        public event Action RecorderStart = () => { };
        private System.Timers.Timer clockTimer;
        private Stopwatch _sw;
        /// <summary>
        /// Its rect width and height become the Resolution part of the analytics label, and
        /// PreStartRecord passes it on as the VideoContaxt of the capture request.
        /// </summary>
        internal Core.Contracts.JsonContracts.DisplayInitial displayInitial;
        /// <summary>
        /// PreStartRecord sets its os field from recordType and passes it on as the DeviceContaxt.
        /// It may be null for screen recordings.
        /// </summary>
        internal Core.Contracts.JsonContracts.DeviceInitial deviceInitial;
        private AudioModeModel microphone;
        private AudioModeModel audio;
        /// <summary>
        /// While true, the WM_MOVING handler skips its clamping. HidePosition sets it, and
        /// ShowPosition and SetPosition(x, y, ...) clear it.
        /// </summary>
        private bool isHide;

        public string WindowName { get; set; }
        public string ProjectPrefix { get; set; }

        /// <summary>
        /// Services come from the service locator. The capture service events are hooked here and
        /// unhooked in Window_Closed, so their handlers must not outlive the window. Init loads the
        /// start-button video before the window is shown.
        /// </summary>
        public RecorderTools()
        {
            InitializeComponent();
            this.SourceInitialized += RecorderTools_SourceInitialized;
            _mainWindow = ServiceLocator.GetInstance<MainWindow>();
            cameraServer = ServiceLocator.GetInstance<ICameraServer>();
            _cameraWindow = ServiceLocator.GetInstance<CameraWindow>();
            _multiMedia = ServiceLocator.GetInstance<IMultiMediaRecord>();
            captureDataWriteService = ServiceLocator.GetInstance<Service.Encoding.ICaptureDataWriteService>();
            captureDataWriteService.RecordingEvent += CaptureDataWriteService_RecordingEvent;
            captureDataWriteService.DeviceResolutionChange += CaptureDataWriteService_DeviceResolutionChange;
            gA = ServiceLocator.GetInstance<Core.GA4Tracing.IGA4Service>();
            _loading = new LoadingWindow();
            Init();
            this.Unloaded += RecorderTools_Unloaded;
        }

        /// <summary>
        /// 设备分辨率变化，获取设备分辨率
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void CaptureDataWriteService_DeviceResolutionChange(int arg1, int arg2)
        {
            // The size is kept for the pause, resume, restart, delete and stop labels, which swap
            // the "Resolution:0*0" placeholder for it.
            deviceWidth = arg1;
            deviceHeight = arg2;
            // For phone recordings, B_StartRecord_Click and PreStartRecord skip the CV_REC and
            // CV_Countdown events. They are sent here instead, once a real device size is known.
            // The replacement only changes the label while the placeholder is still there, but
            // both events are sent on every size change.
            if (recordType == Project.Structure.SEnum.RecordType.iOS || recordType == Project.Structure.SEnum.RecordType.Android)
            {
                {
                    lable = lable.Replace("Resolution:0*0", $"Resolution:{arg1}*{arg2}");
                    gA.Tracing("Create_Video", "CV_Countdown", lable, false, lable1);
                    gA.Tracing("Create_Video", "CV_REC", lable, false, lable1);
                }
            }
        }

        #region Method


        /// <summary>
        /// When the bundled start video exists, a player is created and put in ME. The video panel
        /// only replaces the plain button once the player raises Load. When the file is missing,
        /// the plain button stays and the video panel is hidden.
        /// </summary>
        private void Init()
        {
            string gifPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources\\Videos\\fs_record_rec_video.mp4");
            if (StringExtension.IsExistsFile(gifPath))
            {
                gMedia = new GMediaPlayer(false, true);
                gMedia.Load += GMedia_Load;
                gMedia.createPlayer(gifPath, Codec.gff_video_h264, true, true);
                ME.Content = gMedia;
            }
            else
            {
                this.B_StartRecord_VideoPanel.Visibility = Visibility.Hidden;
                this.B_StartRecord.Visibility = Visibility.Visible;
            }
        }

        private void GMedia_Load(object sender, EventArgs e)
        { 
            // Runs on the player's Load event, so the animated button is shown only after the
            // video has actually loaded.
            this.B_StartRecord_VideoPanel.Visibility = Visibility.Visible;
            this.B_StartRecord.Visibility = Visibility.Hidden;
        }

        private void RecorderTools_Unloaded(object sender, RoutedEventArgs e)
        {
            // The player may not exist when the video file was missing, hence the null-conditional
            // call.
            gMedia?.Dispose();
        }

        /// <summary>
        /// Capture-service callbacks can arrive off the UI thread, so handling is posted to the
        /// application dispatcher. Only a stop for lack of disk space and a crash of the recording
        /// helper end the recording here. Any other state is ignored.
        /// </summary>
        private void CaptureDataWriteService_RecordingEvent(Service.Encoding.Capture.RecordingState obj)
        {
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (obj.state == RecordingStateEnum.SpaceCritical || obj.state == RecordingStateEnum.CrashStop)
                {
                    // Stop Capture
                    if (PreEnding)
                    {
                        // Another stop path has already begun ending the recording, so this event
                        // is ignored and the dialog is not shown twice.
                        return;
                    }
                    if (obj.state == RecordingStateEnum.CrashStop)
                    {
                        gA.Tracing("CV_REC", "CV_record_error_reason", "Reason:{0}".Format("CrashStop"));
                    }
                    else
                    {
                        gA.Tracing("CV_REC", "CV_record_error_reason", "Reason:{0}".Format("no_disk"));
                    }

                    // Set before the pause and the end call, so SetPause, SetResume, SetStop,
                    // OpenMonitorWindow and SuspendByCameraError stay idle while the dialog is
                    // open.
                    PreEnding = true;
                    // Checked means paused. The toggle is set and its click handler called by
                    // hand, because setting IsChecked in code does not raise Click. This stops the
                    // stopwatch and pauses the capture before the message is shown.
                    if (TB_StartPause.IsChecked == false)
                    {
                        TB_StartPause.IsChecked = true;
                        TB_StartPause_Click(TB_StartPause, null);
                    }
                    // Unhooked here so a hotkey pressed while the dialog is open cannot resume or
                    // end the recording a second time.
                    Service.HotKeyRegister.HKService.Instance.EventHotKeyTriggered -= Instance_EventHotKeyTriggered;
                    this.Visibility = Visibility.Hidden;
                    // A crash stop is reported as a device disconnect. Every other error
                    // is reported as a lack of disk space.
                    if (obj.state == RecordingStateEnum.CrashStop)
                    {
                        ModuleBase.OpenConfirm(ResourceManager.GetResourceValue("Alert_Record_Exception_Title"), ResourceManager.GetResourceValue("Recording_Illegal_Device_DisConnected"), Project.Structure.SEnum.DialogWindowButtonType.Ok, "", "", this.Owner, false, false, showIcon: true, showIconFlag: Project.Structure.SEnum.DialogTitleFlags.Warning_Icon, titileIcon: "fs_general_tipspage_remindDrawingImage");
                    }
                    else
                    {
                        ModuleBase.OpenConfirm(ResourceManager.GetResourceValue("Alert_NoEnough_Space_To_Record_Title"), ResourceManager.GetResourceValue("Alert_NoEnough_Space_To_Record_Stop"), Project.Structure.SEnum.DialogWindowButtonType.Ok, "", "", this.Owner, false, false, showIcon: true, showIconFlag: Project.Structure.SEnum.DialogTitleFlags.Warning_Icon, titileIcon: "fs_general_tipspage_remindDrawingImage");
                    }
                    // B_EndRecord_Click does the real stop and save. It returns at once if
                    // Recording is already false.
                    this.B_EndRecord_Click(B_EndRecord, null);
                }
            }));
        }
        private void RecorderTools_SourceInitialized(object sender, EventArgs e)
        {
            // The native handle is only available once the HWND exists, which is why it is read in
            // SourceInitialized and not in the constructor.
            this.Handle = new WindowInteropHelper(this).Handle;
        }

        private void LisentMicVolume(float level)
        {
            FunctionInvoke.InvokeByMainThread(new Action(() =>
            {
                if (microphone != null && !microphone.IsConstant)
                {
                    CB_Microphone.IAdditionValue = level;
                }
                else
                {
                    CB_Microphone.IAdditionValue = 0 - 1.2;
                }
            }));
        }
        private void Instance_EventHotKeyTriggered(HotKeyEnum hotKeyType)
        {
            // Hotkeys are hooked in StartRecord, so this runs only during a recording. Keys other
            // than start_pause and stop are ignored.
            switch (hotKeyType)
            {
                case HotKeyEnum.start_pause:
                    // The toggle is flipped first and the click handler is then called by hand, so
                    // the handler sees the new state. Checked pauses, unchecked resumes.
                    this.TB_StartPause.IsChecked = !this.TB_StartPause.IsChecked;
                    TB_StartPause_Click(TB_StartPause, null);
                    break;
                case HotKeyEnum.stop:
                    {
                        // B_EndRecord_Click guards on Recording, so repeated stop hotkeys are
                        // harmless.
                        B_EndRecord_Click(B_EndRecord, null);
                        break;
                    }
                default:

                    break;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The main analytics label, built in B_StartRecord_Click as
        /// "Way:...;Camera:...;Microphone:...;System Sound:...;Resolution:W*H". A "Resolution:0*0"
        /// part is replaced with the device size before each later event is sent.
        /// </summary>
        private string lable = "";
        /// <summary>
        /// The second analytics label. It holds the autocue part from the main window, followed by
        /// the optional window name, app names and camera resolution, each preceded by ";".
        /// </summary>
        private string lable1 = "";
        /// <summary>
        /// Filled in RecorderTools_SourceInitialized from the window's native handle.
        /// </summary>
        public IntPtr Handle { get; internal set; }
        /// <summary>
        /// Set to true by the start click and never cleared in this class.
        /// </summary>
        public bool EnterRecoding { get; private set; }
        /// <summary>
        /// Set by code outside this class. PreStartRecord checks it once, 500 ms after the capture
        /// starts, and resets it before calling SuspendByCameraError.
        /// </summary>
        public bool CameraErrorFlag { get; internal set; }
        #endregion

        #region Method

        /// <summary>
        /// Marks the recording as running and starts a fresh stopwatch. The stopwatch is stopped on
        /// pause and started again on resume, so the shown time leaves out paused spans.
        /// </summary>
        private void WatchTime()
        {
            Recording = true;

            _sw = Stopwatch.StartNew();

            // The 100 ms period keeps the h:mm:ss text within a tenth of a second of the
            // stopwatch. For example, 1 h 2 min 5 s elapsed shows as "1:02:05".
            clockTimer = new System.Timers.Timer(100);
            clockTimer.Elapsed += new ElapsedEventHandler((object s, ElapsedEventArgs e1) =>
            {
                if (_sw != null)
                {
                    var elapsedTimeSpan = _sw.Elapsed;
                    // System.Timers.Timer raises Elapsed on a thread-pool thread, so the text
                    // block is updated on the UI thread.
                    FunctionInvoke.InvokeByMainThread(new Action(() =>
                    {
                        TB_Time.Text = elapsedTimeSpan.ToString("h\\:mm\\:ss");
                    }));
                }
            });
            clockTimer.Start();
        }

        /// <summary>
        /// Goes back to the main window without saving. The delete confirmation calls this, and so
        /// does a StartCapture failure. Window_Closed then unhooks the hotkeys and service events.
        /// Recording is cleared first so that no end handler runs after the close.
        /// </summary>
        internal void B_CounterCancel_Click(object sender, RoutedEventArgs e)
        {
            var _mainWindow = ServiceLocator.GetInstance<MainWindow>();
            _mainWindow.isCanOparateWindow = true;
            _mainWindow.Showfrom = 4;
            _mainWindow.WindowState = System.Windows.WindowState.Normal;
            _mainWindow.UpdateTaskbarMenu((int)TaskbarMode.TaskbarHomeMenu);
            _mainWindow.InitialWindowPosition();
            _mainWindow.Show();
            Recording = false;
            this.Close();
        }

        /// <summary>
        /// Keeps the camera controls in line with the selected camera. An undetected camera
        /// disables the combo and shows the disabled icon. The camera ID is saved to the config
        /// even when nothing is opened.
        /// </summary>
        private async void DeviceData_SelectedCameraChanged(CameraModel camera, CapbilityModel capbility)
        {
            if (camera == null)
            {
                return;
            }
            this.CB_Camera.IsEnabled = !camera.IsNoDetected;
            this.Camera_disable.Visibility = Visibility.Hidden;
            CameraPath.Visibility = Visibility.Visible;
            if (camera.IsNoDetected)
            {
                CameraPath.Visibility = Visibility.Hidden;
                this.Camera_disable.Visibility = Visibility.Visible;
            }
            else
            {
                if (camera.IsConstant)
                {
                    // The IsConstant entry needs no hardware, so a camera open failure is dropped
                    // from OpenFailedType. Without this, the privacy guide in the start click
                    // would still ask about the camera.
                    DeviceManager.Instance.OpenFailedType &= ~DeviceEnum.Camera;
                }
            }
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.DeviceSetting, CSecondNodeKey.CameraId, camera.ID, false);
            // The camera is only opened or closed once the window is loaded and before recording
            // starts. RetryDevice sets _retry while it reloads the camera list, so the reload does
            // not open the camera a second time.
            if (this.IsLoaded && !Recording && !_retry)
            {
                await DeviceManager.Instance.Operate_Camera_OpenOrClose(camera, capbility);
            }
            // For phone recordings the camera window is owned by the application main window, and
            // otherwise by this toolbar's owner.
            if (recordType == Project.Structure.SEnum.RecordType.Android || recordType == Project.Structure.SEnum.RecordType.iOS)
            {
                this._cameraWindow.Owner = System.Windows.Application.Current?.MainWindow;
            }
            else
            {
                this._cameraWindow.Owner = this.Owner;
            }
        }

        private async void CB_Camera_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        private int FpsScore(int fps)
        {
            if (fps == 30) return 0;
            else if (fps > 30) return 100 + fps;
            else return 1000 - fps;
        }

        /// <summary>
        /// Writes the webcam part of the capture request, in order of preference: a size forced in
        /// the camera window, then the selected capability (only on Windows 10 or later), then a
        /// fixed 29 fps with the camera window defaults. No camera selected means no webcam part.
        /// </summary>
        internal void SetCamaraAgrs()
        {
            CameraModel camera = Data.SelectedCamera;
            if (camera == null)
            {
                Data.initialJson.WebcamContaxt = null;
            }
            else
            {
                // 优先读取用户设置的分辨率
                var securityAdapted = _cameraWindow.GetForceSize();
                // A forced size wins, and the method returns before the capability is read.
                if (securityAdapted != null)
                {
                    if (Data.initialJson.WebcamContaxt == null)
                    {
                        Data.initialJson.WebcamContaxt = new Core.Contracts.JsonContracts.WebcamInitial();
                    }
                    Data.initialJson.WebcamContaxt.deviceId = camera.ID;
                    Data.initialJson.WebcamContaxt.frameRate = securityAdapted.frameRate;
                    Data.initialJson.WebcamContaxt.width = securityAdapted.Resolution.width;
                    Data.initialJson.WebcamContaxt.height = securityAdapted.Resolution.height;
                    return;
                }
                var capbility = Data.SelectedCameraCapbility;
                if (capbility != null)
                {
                    // With a capability selected on an older system, none of the branches writes,
                    // and WebcamContaxt keeps whatever it held before.
                    if (OSVersionHelper.IsWindows10OrGreater)
                    {
                        if (Data.initialJson.WebcamContaxt == null)
                        {
                            Data.initialJson.WebcamContaxt = new Core.Contracts.JsonContracts.WebcamInitial();
                        }
                        Data.initialJson.WebcamContaxt.deviceId = camera.ID;
                        Data.initialJson.WebcamContaxt.frameRate = capbility.frameRate;
                        Data.initialJson.WebcamContaxt.width = capbility.Resolution.width;
                        Data.initialJson.WebcamContaxt.height = capbility.Resolution.height;
                        return;
                    }
                }
                else
                {
                    // 都不支持，使用盲选的
                    Data.initialJson.WebcamContaxt = new Core.Contracts.JsonContracts.WebcamInitial();
                    Data.initialJson.WebcamContaxt.deviceId = camera.ID;
                    // When no capability is known, the fields are filled from fixed values rather
                    // than from the device.
                    Data.initialJson.WebcamContaxt.frameRate = 29;
                    Data.initialJson.WebcamContaxt.width = (int)_cameraWindow.DefaultW;
                    Data.initialJson.WebcamContaxt.height = (int)_cameraWindow.DefaultH;
                }
            }
        }
        /// <summary>
        /// Updates the microphone icon and disabled state, and saves the ID. An undetected or
        /// IsConstant entry drops the microphone from OpenFailedType.
        /// </summary>
        private void CB_Microphone_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            microphone = CB_Microphone.SelectedValue as AudioModeModel;
            if (microphone == null)
            {
                return;
            }
            this.CB_Microphone.IsEnabled = !microphone.IsNoDetected;
            this.Microphone_disable.Visibility = Visibility.Hidden;
            if (microphone.IsNoDetected)
            {
                this.Microphone_disable.Visibility = Visibility.Visible;
                DeviceManager.Instance.OpenFailedType &= ~DeviceEnum.Microphone;
                // The undetected and live cases use the normal microphone image, and only the
                // IsConstant entry uses the "none" image.
                CB_Microphone.IImageNormal = ResourceManager.GetResourceImageValue("fs_home_microphoneDrawingImage");
            }
            else if (microphone.IsConstant)
            {
                DeviceManager.Instance.OpenFailedType &= ~DeviceEnum.Microphone;
                CB_Microphone.IImageNormal = ResourceManager.GetResourceImageValue("fs_home_microphone_noneDrawingImage");
            }
            else
            {
                CB_Microphone.IImageNormal = ResourceManager.GetResourceImageValue("fs_home_microphoneDrawingImage");
            }
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.DeviceSetting, CSecondNodeKey.MicphoneId, microphone.ID, false);
            if (Data.initialJson.AudioContaxt == null)
            {
                Data.initialJson.AudioContaxt = new Core.Contracts.JsonContracts.AudioInitial();
            }
            // Only a live microphone is written into the audio part of the request. The IsConstant
            // entry clears Mic, so the capture gets no microphone input.
            if (!microphone.IsConstant)
            {
                Data.initialJson.AudioContaxt.Mic = new Core.Contracts.JsonContracts.AudioDeviceInitial();
                Data.initialJson.AudioContaxt.Mic.Id = microphone.ID;
            }
            else
            {
                Data.initialJson.AudioContaxt.Mic = null;
            }
        }

        private void CB_Audio_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            audio = null;
            if (audio == null)
            {
                return;
            }
            this.Microphone_disable.Visibility = Visibility.Hidden;
            this.CB_Audio.IsEnabled = !audio.IsNoDetected;
            if (audio.IsNoDetected)
            {
                this.Microphone_disable.Visibility = Visibility.Visible;
                CB_Audio.IImageNormal = ResourceManager.GetResourceImageValue("vidhacker_record_audioDrawingImage");
            }
            else if (audio.IsConstant)
            {
                CB_Audio.IImageNormal = ResourceManager.GetResourceImageValue("vidhacker_record_audio_noneDrawingImage");
            }
            else
            {
                CB_Audio.IImageNormal = ResourceManager.GetResourceImageValue("vidhacker_record_audioDrawingImage");
            }
        }

        #endregion

        #region GUI_Guide

        /// <summary>
        /// Hides the new-feature dot the first time the settings menu opens. The config writes run
        /// on a background task so the UI thread does not wait on them. Setting
        /// CancelClickNewMarkLast to 1 and IsShow3dFunctionPointNew to false keeps ShowFunction3D
        /// from showing the dot again.
        /// </summary>
        private void CloseFunctionTipPoint()
        {
            if (Function3dPointNew.Visibility == Visibility.Visible)
            {
                Function3dPointNew.Visibility = Visibility.Hidden;
                Task.Run(() =>
                {
                    ConfigTool.Instance.SetValueOfSecondNode(CRootKey.BaseSetting, CSecondNodeKey.IsShow3dFunctionPointNew, false);
                    ConfigTool.Instance.SetValueOfSecondNode(CRootKey.BaseSetting, CSecondNodeKey.CancelClickNewMarkLast, (long)1);
                });
            }
        }

        #endregion

        /// <summary>
        /// Handles the start click. It confirms the audio device choice, offers the privacy guide
        /// for devices that failed to open, and builds both analytics labels. It then switches the
        /// toolbar to its waiting state and raises RecorderStart. PreStartRecord later re-enables
        /// the recording buttons.
        /// </summary>
        private async void B_StartRecord_Click(object sender, RoutedEventArgs e)
        {
            if(!await Data.CheckAppDevice())
            {
                var confirmResult = ModuleBase.OpenConfirm(ResourceManager.GetResourceValue("Alert_NonAppAudioDetect_Title"), ResourceManager.GetResourceValue("Alert_NonAppAudioDetect_Tip"), Project.Structure.SEnum.DialogWindowButtonType.YesNo, "", "", this.Owner, false, false, showIcon: true, showIconFlag: Project.Structure.SEnum.DialogTitleFlags.Warning_Icon, titileIcon: "fs_general_tipspage_remindDrawingImage");
                // A result of false cancels back to the main window. Any other result that is not
                // true, such as a closed dialog, leaves the toolbar open without starting.
                if (confirmResult != true)
                {
                    if (confirmResult == false)
                    {
                        this.B_CounterCancel_Click(null, null);
                        gA.Tracing("Create_Video", "CV_REC_Pop", "Click:{0}".Format("Cancel"));
                    }
                    return;

                }
                else
                {
                    gA.Tracing("Create_Video", "CV_REC_Pop", "Click:{0}".Format("OK"));
                }
            }

            // OpenFailedType holds one flag for each device that failed to open. The owner's
            // topmost state is turned off while the guide is shown and turned back on afterwards.
            if (DeviceManager.Instance.OpenFailedType != 0)
            {
                this.Owner.Topmost = false;
                bool? bt = new AllaZo.View.Windows.PrivacyGuideWindow(DeviceManager.Instance.OpenFailedType, this)
                {
                    Owner = this.Owner
                }.ShowDialogEX();
                this.Owner.Topmost = true;
                // 选择取消
                if (bt != true)
                { return; }
                // After the guide is confirmed, each failed device falls back to its first
                // IsConstant entry that is detected. The recording then goes ahead without that
                // input. No matching entry leaves the selection as it was.
                if (DeviceManager.Instance.OpenFailedType.HasFlag(DeviceEnum.Microphone))
                {
                    var first = Data.MicrophoneModes.FirstOrDefault(x => x.IsConstant && !x.IsNoDetected);
                    if (first != null)
                    {
                        Data.SelectedMicrophone = first;
                    }
                }
                if (DeviceManager.Instance.OpenFailedType.HasFlag(DeviceEnum.Camera))
                {
                    var first = Data.Cameras.FirstOrDefault(x => x.IsConstant && !x.IsNoDetected);
                    if (first != null)
                    {
                        Data.SelectedCamera = first;
                    }
                }

            }

            // Closes the first-use guide popup if it is still marked as open.
            SetStep2StateClose();
            // GA上报
            var typeString = "";
            switch (recordType)
            {
                case Project.Structure.SEnum.RecordType.Fullscreen:
                    typeString = "Full_Screen";
                    break;
                case Project.Structure.SEnum.RecordType.Custom:
                    typeString = "Custom";
                    break;
                case Project.Structure.SEnum.RecordType.Window:
                    typeString = "Window";
                    break;
                case Project.Structure.SEnum.RecordType.Android:
                case Project.Structure.SEnum.RecordType.iOS:
                    typeString = "Device";
                    break;
                default:
                    break;
            }

            // Camera is reported as Useless when undetected, None for the IsConstant entry, and
            // Open otherwise. Only an open camera with a capability adds the width*height*fps
            // string used for Ca_Res.
            string GA4_Camera_Device = "Camera:{0}".Format("Open");
            string deiceResolusion = "";
            if (Data.SelectedCamera != null)
            {
                if (Data.SelectedCamera.IsNoDetected)
                {
                    GA4_Camera_Device = "Camera:{0}".Format("Useless");
                }
                else
                {
                    if (Data.SelectedCamera.IsConstant)
                    {
                        GA4_Camera_Device = "Camera:{0}".Format("None");
                    }
                    else
                    {
                        GA4_Camera_Device = "Camera:{0}".Format("Open");
                        if (Data.SelectedCameraCapbility != null)
                        {
                            deiceResolusion = $"{Data.SelectedCameraCapbility.Resolution.width}*{Data.SelectedCameraCapbility.Resolution.height}*{Data.SelectedCameraCapbility.frameRate}";
                        }
                    }
                }
            }

            string GA4_Microphone_Device = "Microphone:{0}".Format("Open");
            var microphone = CB_Microphone.SelectedValue as AudioModeModel;
            if (microphone != null)
            {
                if (microphone.IsNoDetected)
                {
                    GA4_Microphone_Device = "Microphone:{0}".Format("Useless");
                }
                else
                {
                    GA4_Microphone_Device = microphone.IsConstant ? "Microphone:{0}".Format("None") : "Microphone:{0}".Format("Open");
                }
            }

            string GA4_Audio_Device = "System Sound:{0}".Format("Open");
            var audio = Data.SelectedAudio;
            if (audio != null)
            {
                if (audio.IsNoDetected)
                {
                    GA4_Audio_Device = "System Sound:{0}".Format("Useless");
                }
                else
                {
                    GA4_Audio_Device = audio.IsConstant ? "System Sound:{0}".Format("None") : "System Sound:{0}".Format("Open");
                }
            }
            var GA4_Create_Video_Way = "Way:{0}".Format(typeString);

            // For a 1920 by 1080 full-screen recording with an open camera, no microphone and live
            // system sound, the label reads "Way:Full_Screen;Camera:Open;Microphone:None;System
            // Sound:Open;Resolution:1920*1080".
            string GA4_Create_Resolution = "Resolution:{0}".Format($"{displayInitial.rect.Width}*{displayInitial.rect.Height}");
            lable = $"{GA4_Create_Video_Way};{GA4_Camera_Device};{GA4_Microphone_Device};{GA4_Audio_Device};{GA4_Create_Resolution}";
            lable1 = "";

            lable1 +=_mainWindow.Data.GetAutocueGA();

            var name = "";
            // 窗口名称
            if (!String.IsNullOrEmpty(WindowName))
            {
                name = name + ";" + "Name:{0}".Format(WindowName);
            }

            // For app audio, the checked apps' display names are joined with "、" and the trailing
            // separator is removed. Two apps A and B give "AppName:A、B". With no app checked, the
            // value stays "0".
            if (Data.SelectedAudio.IsApp)
            {
                string ApplicationName = "0";
                var selectedItems = Data.SelectedAudio.AppModels.ToList().FindAll(p => p.IsChecked == true);
                if (selectedItems.Count > 0)
                {
                    ApplicationName = "";
                    foreach (var item in selectedItems)
                    {
                        ApplicationName += item.DisplayName;
                        ApplicationName += "、";
                    }
                    ApplicationName = ApplicationName.Remove(ApplicationName.Length - 1, 1);
                }

                name = name + ";" + "AppName:{0}".Format(ApplicationName);
            }
            if (!string.IsNullOrEmpty(deiceResolusion))
            {
                name = name + ";" + "Ca_Res:{0}".FormatEx(deiceResolusion);
            }

            lable1 += name;

            // Phone recordings skip CV_REC here. CaptureDataWriteService_DeviceResolutionChange
            // sends it once the device size is known.
            if (recordType != Project.Structure.SEnum.RecordType.Android && recordType != Project.Structure.SEnum.RecordType.iOS)
            {
                gA.Tracing("Create_Video", "CV_REC", lable, false, lable1);
            }
            // _deviceVM is set through SetDeviceVM, and the device model name is only reported
            // when it is present.
            if (_deviceVM != null)
            {
                if (recordType == Project.Structure.SEnum.RecordType.iOS)
                {
                    gA.Tracing("Create_Video", "CV_Device_REC", "System:{0}".FormatEx("iOS") + ";" + "Model:{0}".Format(_deviceVM.SelectedDevice.DeviceName));
                }
                else
                {
                    gA.Tracing("Create_Video", "CV_Device_REC", "System:{0}".FormatEx("Android") + ";" + "Model:{0}".Format(_deviceVM.SelectedDevice.DeviceName));

                }

            }
            gA.TracingNewUser("Newuser_track", CSecondNodeKey.IfAllazoRecordCount, "");
            DP_RecordSetting.Visibility = Visibility.Hidden;
            DP_Recording.Visibility = Visibility.Visible;
            MainVM.FlootTipVisibility = Visibility.Hidden;
            EnterRecoding = true;

            // The end, pause, delete and restart buttons stay disabled, and a spinner is shown,
            // until PreStartRecord has prepared and started the capture.
            this.B_EndRecord.Visibility = Visibility.Collapsed;
            this.WaitRecord.Visibility = Visibility.Visible;
            WaitRecord.IsLoading = true;
            this.TB_StartPause.IsEnabled = false;
            this.B_Delete.IsEnabled = false;
            this.B_Restart.IsEnabled = false;
            CountingDown = true;
            // Subscribers carry on from here. CountingDown stays true until PreStartRecord runs.
            RecorderStart?.Invoke();
            if (_cameraWindow.camera != null)
                _cameraWindow.Activate();
        }

        /// <summary>
        /// Asks the device data to reconnect the devices in OpenFailedType. If the returned flags
        /// include Camera, the camera list is reloaded and the camera window restarted. On success,
        /// Camera is cleared from both the shared flags and the returned flags, so the caller sees
        /// only the devices that are still failing.
        /// </summary>
        public async Task<DeviceEnum> RetryDevice()
        {
            DeviceEnum DeviceType = await Data.RetryConnectDevice(DeviceManager.Instance.OpenFailedType);
            if (DeviceType.HasFlag(DeviceEnum.Camera))
            {
                var cameraWindow = ServiceLocator.GetInstance<CameraWindow>();
                // While _retry is true, the camera-change handler leaves the camera alone during
                // LoadCarema, and StartupCamera below opens it instead.
                _retry = true;
                Data.LoadCarema(null);
                _retry = false;
                if (await cameraWindow.StartupCamera())
                {
                    DeviceManager.Instance.OpenFailedType &= ~DeviceEnum.Camera;
                    DeviceType &= ~DeviceEnum.Camera;
                    cameraWindow.Show();
                    cameraWindow.RestorePosition();
                }
            }
            return DeviceType;
        }

        /// <summary>
        /// A null sender makes B_Delete_Click skip the confirmation, so this throws the recording
        /// away at once.
        /// </summary>
        public void About()
        {
            B_Delete_Click(null, null);
        }

        /// <summary>
        /// Prepares and starts the capture. It fills the webcam, video, output and device parts of
        /// the shared initial JSON, picks the output folder, calls PrepareCapture and then
        /// StartRecord, and restores the recording buttons.
        /// </summary>
        internal async void PreStartRecord(NamePipe.Core.IPC.VideoQuality quality, string deviceName = null, bool isCountDown = false)
        {
            // B_Restart_Click sets restart and starts the capture itself. The next call to this
            // method only clears the flag and returns, so no second capture is prepared.
            if (restart)
            {
                restart = false;
                return;
            }
            CountingDown = false;
            this.countDown = isCountDown;
            if (countDown && recordType != Project.Structure.SEnum.RecordType.Android && recordType != Project.Structure.SEnum.RecordType.iOS)
            {
                gA.Tracing("Create_Video", "CV_Countdown", lable, false, lable1);
            }
            Trace.TraceInformation("Begin Prepare Record!");
            await Task.Delay(200);
            // The IsConstant camera means no webcam. Otherwise the code waits for the camera
            // window to finish opening if it is still pending, and leaves the webcam out if the
            // open failed.
            if (Data.SelectedCamera.IsConstant)
            {
                Data.initialJson.WebcamContaxt = null;
            }
            else
            {
                if (!_cameraWindow.IsOpenSuccess && !_cameraWindow.IsOpenError)
                {
                    await _cameraWindow.OpenSuccess();
                }
                if (_cameraWindow.IsOpenSuccess)
                {
                    SetCamaraAgrs();
                }
                else
                {
                    Data.initialJson.WebcamContaxt = null;
                }
            }

            var initial = Data.initialJson;
            initial.EncoderInfo = EncoderDetectorClient.Instance.Info;
            initial.VideoContaxt = displayInitial;
            initial.OutputContaxt = new Core.Contracts.JsonContracts.OutputInitial();
            // If the configured workspace folder does not exist, a "AllaZo Projects" folder on
            // the disk with the most space is used and saved back as the new workspace.
            string ParentDic = ConfigTool.Instance.GetValueOfNode<string>(CRootKey.BaseSetting, CSecondNodeKey.WorkPlace);
            if (!StringExtension.IsExistsFolder(ParentDic))
            {
                ParentDic = System.IO.Path.Combine(DirectoryTool.GetMaximumDiskSpaceBackupPath("AllaZo"), "AllaZo Projects");
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.BaseSetting, CSecondNodeKey.WorkPlace, ParentDic);
            }

            // Waits for ProjectPrefix in 200 ms steps. Because of the post-increment, the sixth
            // check (count 5) gives up, so after about 1.2 s the default name is used.
            int count = 0;
            while (String.IsNullOrEmpty(ProjectPrefix))
            {
                await Task.Delay(200);
                if (count++ > 4)
                {
                    Trace.WriteLine("ProjectPrefix is NUll !Use Default Project Name");
                    ProjectPrefix = "AllaZo Project";
                    break;
                }
            }

            // A non-empty deviceName takes the place of the prefix for the project folder name.
            // The adjusted path becomes the save path and is also stored as the project cache
            // folder.
            var (parentPath, result) = DirectoryTool.ValidateAndAdjustPath(ParentDic, string.IsNullOrEmpty(deviceName) ? this.ProjectPrefix : deviceName);
            initial.OutputContaxt.SavePath = parentPath;
            initial.OutputContaxt.quality = quality;
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.BaseSetting, CSecondNodeKey.AllaZoProjectCacheFolder, initial.OutputContaxt.SavePath);
            if (deviceInitial != null && this.recordType == Project.Structure.SEnum.RecordType.Android)
            {
                deviceInitial.os = "Android";
            }
            if (deviceInitial != null && this.recordType == Project.Structure.SEnum.RecordType.iOS)
            {
                deviceInitial.os = "Apple";
            }
            initial.DeviceContaxt = deviceInitial;
            // Each recording gets a new GUID. B_EndRecord_Click later passes it to the analytics
            // service as the project ID.
            initial.UniqueID = Guid.NewGuid().ToString("D");
            captureDataWriteService.SetVersion(ResourceManager.GetResourceValue("Product_Version"));
            await captureDataWriteService.PrepareCapture(initial, recordType, quality);
            // StartRecord is async void and is not awaited, so the buttons below are enabled
            // before StartCapture has finished.
            this.StartRecord();

            this.WaitRecord.Visibility = Visibility.Hidden;
            this.WaitRecord.IsLoading = false;
            this.B_EndRecord.Visibility = Visibility.Visible;
            this.TB_StartPause.IsEnabled = true;
            this.B_Delete.IsEnabled = true;
            this.B_Restart.IsEnabled = true;

            // The camera error flag is checked once, 500 ms later on a worker thread. The flag is
            // cleared before SuspendByCameraError runs on the UI thread, so one error gives one
            // prompt.
            FunctionInvoke.InvokeByThread(new Action(() =>
            {
                Thread.Sleep(500);
                if (CameraErrorFlag)
                {
                    CameraErrorFlag = false;
                    FunctionInvoke.InvokeByMainThread(new Action(() =>
                    {
                        SuspendByCameraError();
                    }));
                }
            }));

            FunctionInvoke.InvokeByThread(new Action(() =>
            {
                ConfigTool.Instance.Refresh();
            }));
        }

        /// <summary>
        /// Starts the capture and the clock. If StartCapture reports failure, the toolbar cancels
        /// back to the main window and the clock is never started.
        /// </summary>
        internal async void StartRecord()
        {
            var hwnd = new WindowInteropHelper(this).Handle;

            // WDA_EXCLUDEFROMCAPTURE needs Windows 10 build 19041 or later. It keeps the toolbar
            // itself out of the recorded image.
            if (OSVersionHelper.IsWindowsVersionOrGreater1(10, 0, 0, 19041))
            {
                Win32API.SetWindowDisplayAffinity(hwnd, Win32API.WindowDisplayAffinity.WDA_EXCLUDEFROMCAPTURE);
            }

            // The hotkeys are hooked before the capture starts, and stay hooked if it fails.
            // B_CounterCancel_Click closes the window, and Window_Closed unhooks them.
            // Restart runs this again, so the handler is taken off first to stay subscribed once.
            HKService.Instance.EventHotKeyTriggered -= Instance_EventHotKeyTriggered;
            HKService.Instance.EventHotKeyTriggered += Instance_EventHotKeyTriggered; // 需要放在RecordTool页面去处理
            // WatchTime, which sets Recording, runs only after a successful start. On failure
            // Recording stays false, so the end handler would ignore a stop.
            if (!await captureDataWriteService.StartCapture())
            {
                this.B_CounterCancel_Click(null, null);
                return;
            }
            MainVM.ReTopMostAutocue(this);
            WatchTime();
        }

        /// <summary>
        /// Hides the toolbar and disables input. isHide makes the WM_MOVING handler skip its
        /// clamping while hidden.
        /// </summary>
        internal void HidePosition()
        {
            isHide = true;
            this.Hide();
            this.IsEnabled = false;

        }

        /// <summary>
        /// Puts the toolbar back in its default spot on the last known screen: centered
        /// horizontally, with its bottom edge 80 px above the screen bottom. It only moves the
        /// window and does not call Show.
        /// </summary>
        internal void ShowPosition()
        {
            isHide = false;

            nint hwnd = new WindowInteropHelper(this).Handle;
            int x = (int)(LastScreenBounds.Left + (LastScreenBounds.Width - this.ActualWidth) / 2);
            int y = (int)(LastScreenBounds.Top + LastScreenBounds.Height - this.ActualHeight - 80);
            NativeSharedMethods.SetWindowPos(hwnd, new IntPtr(-1), x, y,
                (int)this.ActualWidth, (int)this.ActualHeight, SWPFlags.SWP_NOZORDER);
        }

        internal void cancel()
        {
            WindowCache.ResetDesktop();
        }

        /// <summary>
        /// True only while RetryDevice reloads the camera list, so DeviceData_SelectedCameraChanged
        /// does not open the camera during that reload.
        /// </summary>
        private bool _retry = false;
        //删除时的操作和返回给第一个界面时是同一个回调方法所以分开写，如果loading界面出现还要重写
        async void B_Delete_Click(object sender, RoutedEventArgs e)
        {
            var b = false;
            // A real click pauses the recording if it is running and then asks for confirmation. A
            // null sender (About) skips straight to deleting.
            if (sender != null)
            {
                if (this.TB_StartPause.IsChecked == false)
                {
                    this.TB_StartPause.IsChecked = true;
                    TB_StartPause_Click(TB_StartPause, null);
                }
                await Task.Delay(100);
                this.Topmost = false;
                if (this.Owner != null)
                {
                    this.Owner.Topmost = false;
                }

                var view = new ConfirmView()
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                var vm = new ConfirmViewModel(view);
                vm.TitleStr = ResourceManager.GetResourceValue("Alert_Record_Cancel");
                vm.descrip = ResourceManager.GetResourceValue("Alert_Record_Cancel_Tip");
                vm.bt = Project.Structure.SEnum.DialogWindowButtonType.YesNo; ;
                view.DataContext = vm;
                b = view.ShowDialog() == true;
            }
            else
            {
                b = true;
            }
            if (b)
            {
                MainVM.CheckAutocue();
                WindowCache.ResetDesktop();
                lable = lable.Replace("Resolution:0*0", $"Resolution:{deviceWidth}*{deviceHeight}");
                // The elapsed time is read before the stopwatch is cleared below. It falls back to
                // "0m0s" when no stopwatch exists.
                gA.Tracing("Create_Video", "CV_Delete", lable + ";Time:" + (_sw != null ? _sw.Elapsed.ToStringEX("m") : "0m0s"), false, lable1);
                clockTimer?.Stop();
                clockTimer = null;
                _sw?.Stop();
                _sw = null;
                Recording = false;

                // StopCapture(true) runs on a task that is not awaited, so the main window is
                // restored while the capture is still shutting down.
                FunctionInvoke.InvokeByTaskFactory(new Action(() =>
                {
                    captureDataWriteService.StopCapture(true);
                }));
                _mainWindow.UpdateTaskbarMenu((int)TaskbarMode.TaskbarHomeMenu);
                MainWindow mainWindow = ServiceLocator.GetInstance<MainWindow>();
                mainWindow.isCanOparateWindow = true;
                mainWindow.Showfrom = 1;
                mainWindow.WindowState = System.Windows.WindowState.Normal;
                mainWindow.InitialWindowPosition();
                mainWindow.Show();
                gA.Tracing("Create_Video", "CV_Show", "Way:{0}".Format("Delete"));
                this.Close();
                _mainWindow.CloseSelectMicphone();
            }
            else
            {
                // Declined: topmost is restored and the recording resumes if the toggle is still
                // checked, even when it was already paused before the delete click.
                this.Topmost = true;
                if (this.Owner != null)
                {
                    this.Owner.Topmost = true;
                }
                Activate();
                await Task.Delay(100);
                if(TB_StartPause.IsChecked == true)
                {
                    this.TB_StartPause.IsChecked = false;
                    TB_StartPause_Click(TB_StartPause, null);
                }
            }
        }

        /// <summary>
        /// Asks before restarting. On confirm, the capture service restarts, StartRecord runs
        /// again, and the hotkeys and clock are set up anew. On decline, the recording resumes only
        /// if this handler paused it.
        /// </summary>
        private async void B_Restart_Click(object sender, RoutedEventArgs e)
        {
            // Remembers whether this click did the pausing, so a decline does not resume a
            // recording the user had paused on purpose.
            var pausedHere = false;
            if (this.TB_StartPause.IsChecked == false)
            {
                pausedHere = true;
                this.TB_StartPause.IsChecked = true;
                TB_StartPause_Click(TB_StartPause, null);
            }
            await Task.Delay(100);
            this.Topmost = false;
            if (this.Owner != null)
            {
                this.Owner.Topmost = false;
            }

            var view = new ConfirmView()
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            var vm = new ConfirmViewModel(view);
            vm.TitleStr = ResourceManager.GetResourceValue("Alert_Record_Restart");
            vm.descrip = ResourceManager.GetResourceValue("Alert_Record_Restart_Tip");
            vm.bt = Project.Structure.SEnum.DialogWindowButtonType.YesNo; ;
            view.DataContext = vm;
            var b = view.ShowDialog() == true;
            this.Topmost = true;
            if(this.Owner != null)
            {
                this.Owner.Topmost = true;
            }
            Activate();
            if (b)
            {
                lable = lable.Replace("Resolution:0*0", $"Resolution:{deviceWidth}*{deviceHeight}");
                gA.Tracing("Create_Video", "CV_Restart", lable + ";" + (_sw != null ? _sw.Elapsed.ToStringEX("m") : "0m0s"), false, lable1);
                // Makes the next PreStartRecord call return at once, because the restart below
                // already starts the capture.
                restart = true;
                _sw?.Stop();
                this.B_EndRecord.Visibility = Visibility.Collapsed;
                this.WaitRecord.Visibility = Visibility.Visible;
                WaitRecord.IsLoading = true;
                await captureDataWriteService.Restart();
                this.B_EndRecord.Visibility = Visibility.Visible;
                this.WaitRecord.Visibility = Visibility.Hidden;
                this.WaitRecord.IsLoading = false;
                this.StartRecord();
                // The toggle is set directly, without the click handler, so no resume call and no
                // CV_Resume event are sent after the restart.
                this.TB_StartPause.IsChecked = false;
                _mainWindow.UpdateTaskbarMenu((int)TaskbarMode.TaskbarRecordMenu);
            }
            else
            {
                await Task.Delay(100);
                if (pausedHere && TB_StartPause.IsChecked == true)
                {
                    this.TB_StartPause.IsChecked = false;
                    TB_StartPause_Click(TB_StartPause, null);
                }
            }
        }

        /// <summary>
        /// 需要考虑是否正在暂停重新建或则删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TB_StartPause_Click(object sender, RoutedEventArgs e)
        {
            lable = lable.Replace("Resolution:0*0", $"Resolution:{deviceWidth}*{deviceHeight}");
            // Checked means paused. The stopwatch stops on pause and starts again on resume, so
            // the clock and the Time field in the labels leave out paused spans. The taskbar menu
            // follows the state.
            if ((sender as ToggleButton).IsChecked == true)
            {
                gA.Tracing("Create_Video", "CV_Pause", lable + ";" + (_sw != null ? _sw.Elapsed.ToStringEX("m") : "0m0s"),false,lable1);
                _sw?.Stop();
                captureDataWriteService.PauseCapture();
                _mainWindow.UpdateTaskbarMenu((int)TaskbarMode.TaskbarPauseMenu);
            }
            else
            {
                gA.Tracing("Create_Video", "CV_Resume", lable + ";" + (_sw != null ? _sw.Elapsed.ToStringEX("m") : "0m0s"),false,lable1);
                _sw?.Start();
                captureDataWriteService.ResumeCapture();
                _mainWindow.UpdateTaskbarMenu((int)TaskbarMode.TaskbarRecordMenu);
            }
        }

        private void B_EndRecord_Click(object sender, RoutedEventArgs e)
        {
            // Only the first end request goes on. Recording is cleared at once so that later calls
            // return here.
            if (!Recording)
            {
                return;
            }

            System.Diagnostics.Trace.TraceInformation("B_EndRecord_Click Trigged!");
            Recording = false;
            // The toolbar is hidden at once, while the stop and save work goes on in the
            // background.
            this.Hide();
            if (!ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.StatisticKey, CSecondNodeKey.IfAllazoFirstFinishedRecord))
            {
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.StatisticKey, CSecondNodeKey.IfAllazoFirstFinishedRecord, true);
            }
            // Read now because _sw is cleared further down, before the background work that uses
            // this value has run.
            var time = _sw != null ? _sw.Elapsed.ToStringEX("m") : "0m0s";
            gA.SetProjectID(Data.initialJson.UniqueID);
            HKService.Instance.EventHotKeyTriggered -= Instance_EventHotKeyTriggered;
            _mainWindow.UpdateTaskbarMenu((int)TaskbarMode.TaskbarHomeMenu);
            // On a worker thread: await StopCapture(false), send the stop event with the click
            // count, save a project record for the output folder, then open the loading window for
            // that folder on the UI thread.
            FunctionInvoke.InvokeByThread(new Action(async () =>
            {
                Trace.TraceInformation("Call captureDataWriteService StopCapture!");
                await captureDataWriteService.StopCapture(false);
                // 获取鼠标点击数
                var capture = ServiceLocator.GetInstance<Service.InputDeviceCapture.IInputCaptureService>();
                lable = lable.Replace("Resolution:0*0", $"Resolution:{deviceWidth}*{deviceHeight}");
                gA.Tracing("Create_Video", "CV_Stop", lable + $";{"Time:{0}".Format(time)};Click:{capture.GetClickCount()}",false,lable1);
                gA.TracingNewUser("Newuser_track", CSecondNodeKey.IfAllazoCompletedFirstRecording, "");
                // 统计快捷键使用次数
                ProjectModel project = new ProjectModel();
                // The project name is the last folder of the save path, and the created and
                // modified times are both set to now.
                project.FilePath = Data.initialJson.OutputContaxt.SavePath;
                var directoryInfo = new DirectoryInfo(Data.initialJson.OutputContaxt.SavePath);
                project.Filename = directoryInfo.Name;
                project.CreateData = ConvertDateTime.GetTimeStamp;
                project.ModifyData = ConvertDateTime.GetTimeStamp;
                int count = capture.GetShortKeyCount();
                // The shortcut-key count only decides between Use and NoUse. The capture counters
                // are cleared afterwards for the next recording.
                project.OptionalTrackType = count > 0 ? Project.Structure.SEnum.OptionalTrackType.Use.ToString() : Project.Structure.SEnum.OptionalTrackType.NoUse.ToString();
                capture.Clear();
                try
                {
                    // A failure here is only logged. Without a project manager the recording is
                    // not added to the project list.
                    projectManager = ServiceLocator.GetInstance<IProjectManager>();
                }
                catch (Exception ex)
                {
                    Trace.TraceError("projectManager initial failed! " + ex.Message);
                }
                if (projectManager != null)
                {
                    projectManager.InsertProject(project);
                }
                else
                {
                    Trace.TraceError("projectManager is null, failed inser project!");
                }
                FunctionInvoke.InvokeByMainThread(new Action(() =>
                {
                    WindowCache.ResetDesktop();
                    Trace.TraceInformation("Open Loading Window");
                    _loading.SetPath(Data.initialJson.OutputContaxt.SavePath, "-a");
                    _loading.Show();
                }));
            }));

            // These steps run right away on the UI thread, while the background work is still
            // running. They stop the clock, close the helper windows and close this toolbar.
            _sw?.Stop();
            _sw = null;
            clockTimer?.Stop();
            clockTimer = null;
            _mainWindow.CloseSelectMicphone();
            DeviceManager.Instance.HideCamara();
            MainVM.CheckAutocue();
            System.Diagnostics.Trace.TraceInformation("Recording Window Now Close!");
            this.Close();
        }

        /// <summary>
        /// 加载时设置弹窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The toolbar binds to the main window's device data and view model, so selection
            // changes here are shared with the main window.
            this.DataContext = Data = _mainWindow.DeviceData;
            MainVM = _mainWindow.Data;
            Data.SelectedAudioChanged += Data_SelectedAudioChanged;

            var hwnd = new WindowInteropHelper(this).Handle;

            // WS_EX_TOOLWINDOW keeps the toolbar out of the taskbar and the Alt+Tab list.
            var GWLExStyle = NativeSharedMethods.GetWindowLong(hwnd, WindowsStyleValues.GWL_EXSTYLE);
            NativeSharedMethods.SetWindowLong(hwnd, WindowsStyleValues.GWL_EXSTYLE, GWLExStyle | WindowsStyleValues.WS_EX_TOOLWINDOW);

            // The toolbar opens on the monitor under the cursor, centered horizontally with its
            // bottom 80 px above the screen bottom. For a 1920 by 1080 screen and a 400 by 60
            // toolbar, that is x 760 and y 940. The bounds are kept for ShowPosition.
            Win32API.GetCursorPos(out POINT lpPoint);
            var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(lpPoint.X, lpPoint.Y));
            var left = (int)(screen.Bounds.Left + (screen.Bounds.Width - this.ActualWidth) / 2);
            var right = (int)(screen.Bounds.Top + screen.Bounds.Height - this.ActualHeight - 80);
            LastScreenBounds = screen.Bounds;
            NativeSharedMethods.SetWindowPos(hwnd, new IntPtr(-1), left, right, (int)this.ActualWidth, (int)this.ActualHeight, SWPFlags.TOPMOST | SWPFlags.SHOWWINDOW);
            this.Topmost = true;

            // Gives the camera window a back reference to this toolbar.
            _cameraWindow.RecordTool = this;

            if (OSVersionHelper.IsWindowsVersionOrGreater1(10, 0, 0, 19041))
            {
                Win32API.SetWindowDisplayAffinity(hwnd, Win32API.WindowDisplayAffinity.WDA_EXCLUDEFROMCAPTURE);
            }

            // guide
            //根据是否录制过限制新手引导
            if (ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.BaseSetting, CSecondNodeKey.IsAllazoFirstUse))
            {
                SetStep2StateOpen();
            }

            LoadSetting();
            ShowFunction3D();
            // Subscribed after the settings load, then called once by hand so the camera controls
            // match the selection that already exists.
            Data.SelectedCameraChanged += DeviceData_SelectedCameraChanged;
            DeviceData_SelectedCameraChanged(Data.SelectedCamera, Data.SelectedCameraCapbility);
        }

        /// <summary>
        /// Reads the config on a worker thread. The new-feature dot is shown only when NoviceGuides
        /// is off and either CancelClickNewMarkLast is below 1 or IsShow3dFunctionPointNew is still
        /// on.
        /// </summary>
        private void ShowFunction3D()
        {
            FunctionInvoke.InvokeByThread(new Action(() =>
            {
                if (!ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.StatisticKey, CSecondNodeKey.NoviceGuides))
                {
                    var data = ConfigTool.Instance.GetValueOfNode<long>(CRootKey.BaseSetting, CSecondNodeKey.CancelClickNewMarkLast);
                    if (data < 1)
                    {
                        FunctionInvoke.InvokeByMainThread(new Action(() =>
                        {
                            Function3dPointNew.Visibility = Visibility.Visible;
                        }));
                    }
                    else
                    {
                        if( ConfigTool.Instance.GetValueOfNode<bool>(Utilities.Config.CRootKey.BaseSetting, CSecondNodeKey.IsShow3dFunctionPointNew))
                        {
                             FunctionInvoke.InvokeByMainThread(new Action(() =>
                             {
                                 Function3dPointNew.Visibility = Visibility.Visible;
                             }));
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Copies the stored options into the settings menu. It also runs after the settings window
        /// closes, so changes made there show up here.
        /// </summary>
        private void LoadSetting()
        {

            var IsHideIcon = ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.UserSetting, CSecondNodeKey.IsHideDesktop);
            HideIcon.IsChecked = IsHideIcon;

            var IsHideTaskBar = ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.BaseSetting, CSecondNodeKey.IsHideTaskBar);
            HideTaskBar.IsChecked = IsHideTaskBar;

            var IsEnableInputZoom = ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.BaseSetting, CSecondNodeKey.EnableInputZoom);
            EnableInputZoom.IsChecked = IsEnableInputZoom;

            SetZoomFalse();
            // Zoom codes: 0 None, 1 2D, 2 3D. All three are cleared first, so any other value
            // leaves none checked. The zoom click handlers write the same codes back.
            var type_z = ConfigTool.Instance.GetValueOfNode<long>(CRootKey.BaseSetting, CSecondNodeKey.IsOpenZoom);
            switch (type_z)
            {
                case 0:
                    ZoomNone.IsChecked = true;
                    break;
                case 1:
                    Zoom2D.IsChecked = true;
                    break;
                case 2:
                    Zoom3D.IsChecked = true;
                    break;
            }

            SetCountDownFalse();
            // Countdown codes: 0 three seconds, 1 five seconds, 2 none. The countdown click
            // handlers write these same values.
            var type = ConfigTool.Instance.GetValueOfNode<long>(CRootKey.BaseSetting, CSecondNodeKey.CountDownType);
            switch(type)
            {
                case 0:
                    CountDown3.IsChecked = true;
                    break;
                case 1:
                    CountDown5.IsChecked = true;
                    break;
                case 2:
                    CountDown0.IsChecked = true;
                    break;
                default:
                    break;
            }
        }

        private void SetCountDownFalse()
        {
            CountDown3.IsChecked = false;
            CountDown5.IsChecked = false;
            CountDown0.IsChecked = false;
        }

        private void SetZoomFalse()
        {
            ZoomNone.IsChecked = false;
            Zoom2D.IsChecked = false;
            Zoom3D.IsChecked = false;
        }

        /// <summary>
        /// The audio device event may come from another thread, so the disabled marker is updated
        /// on the UI thread.
        /// </summary>
        private void Data_SelectedAudioChanged(AudioModeModel obj)
        {
            FunctionInvoke.InvokeByMainThread(new Action(() =>
            {
                this.Audio_disable.Visibility = Visibility.Hidden;
                if (obj.IsNoDetected)
                {
                    this.Audio_disable.Visibility = Visibility.Visible;
                }
            }));
        }

        #region GuideView


        /// <summary>
        /// Waits 200 ms before opening the first-use guide popup.
        /// </summary>
        private async void SetStep2StateOpen()
        {
            await Task.Delay(200);
            gA.Tracing("Banner", "Banner_Welcome_Show", "Way:{0}".Format("Start_record") ?? "");
            GuideStep2Popup.IsOpen = true;
        }

        /// <summary>
        /// Runs only while NoviceGuides is set. It closes the guide and clears the flag, so the
        /// guide is closed this way once.
        /// </summary>
        private void SetStep2StateClose()
        {
            if (ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.StatisticKey, CSecondNodeKey.NoviceGuides))
            {
                GuideStep2Popup.IsOpen = false;
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.StatisticKey, CSecondNodeKey.NoviceGuides, false);
            }
        }

        #endregion



        private bool _move = false;
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg,IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetCursorPos(out POINT pt);

        [DllImport("user32.dll")]
        public static extern IntPtr WindowFromPoint(POINT Point);

        [DllImport("user32.dll")]
        public static extern bool ClipCursor(ref RECT lpRect);

        private System.Windows.Forms.Screen screen;

        private POINT _mouseDownPos;
        private MainWindow _mainWindow;
        private bool restart;

        /// <summary>
        /// The screen is cached from the window handle before the drag, so WM_MOVING clamps to the
        /// monitor where the drag began. DragMove is only called with the left button down, because
        /// WPF throws otherwise.
        /// </summary>
        private void G_prepare_record_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            CloseAllPopup();
            var hwnd = new WindowInteropHelper(this).Handle;
            screen = System.Windows.Forms.Screen.FromHandle(hwnd);
            _move = true;
            if(e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
            _move = false;
        }
        /// <summary>
        /// Hooks WndProc into the window's message loop as soon as the HWND exists.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(WndProc);
            }
        }


        /// <summary>
        /// While moving, each edge is checked against the cached screen bounds. Any edge that
        /// crosses is snapped back with SetWindowPos, and handled is set. Example: with screen
        /// bounds 0 to 1920 and a 400 px toolbar whose left is 1600, 2000 exceeds 1920, so x
        /// becomes 1520.
        /// </summary>
        protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                //当移动时
                case Constants.WM_MOVING:
                    {
                        // No drag has cached a screen yet, or the toolbar is hidden, so movement
                        // is not limited.
                        if (screen == null || isHide)
                        {
                            return IntPtr.Zero;
                        }
                        //Rectangle 成员保存矩形左上角和右下角的坐标
                        RECT wndRect = new RECT();
                        //GetWindowRect() 函数能取出窗口的矩形
                        NativeSharedMethods.GetWindowRect(hwnd, ref wndRect);
                        if (wndRect.Left < screen.Bounds.Left)
                        {
                            handled = true;

                            NativeSharedMethods.SetWindowPos(hwnd, new IntPtr(-1), screen.Bounds.Left, (int)this.Top,
                    (int)this.ActualWidth, (int)this.ActualHeight, SWPFlags.TOPMOST | SWPFlags.SHOWWINDOW);
                        }
                        if (wndRect.Top < screen.Bounds.Top)
                        {
                            handled = true;

                            NativeSharedMethods.SetWindowPos(hwnd, new IntPtr(-1), (int)this.Left, screen.Bounds.Top,
                (int)this.ActualWidth, (int)this.ActualHeight, SWPFlags.TOPMOST | SWPFlags.SHOWWINDOW);

                        }
                        if ((wndRect.Left + this.ActualWidth) > screen.Bounds.Right)
                        {
                            handled = true;
                            NativeSharedMethods.SetWindowPos(hwnd, new IntPtr(-1), (int)(screen.Bounds.Right - this.ActualWidth), (int)this.Top,
                (int)this.ActualWidth, (int)this.ActualHeight, SWPFlags.TOPMOST | SWPFlags.SHOWWINDOW);
                        }
                        if ((wndRect.Top + this.ActualHeight) > screen.Bounds.Bottom)
                        {
                            handled = true;
                            NativeSharedMethods.SetWindowPos(hwnd, new IntPtr(-1), (int)this.Left, (int)(screen.Bounds.Bottom - this.ActualHeight),
              (int)this.ActualWidth, (int)this.ActualHeight, SWPFlags.TOPMOST | SWPFlags.SHOWWINDOW);
                        }

                        break;

                    }

                case Constants.WM_MOUSEACTIVATE:
                case Constants.WM_LBUTTONDOWN:
                case Constants.WM_LBUTTONUP:
                    {
                        // For WM_MOUSEACTIVATE, lParam holds the hit-test code in its low word and
                        // the mouse message in its high word. A left press on the caption records
                        // the cursor position.
                        int value = lParam.ToInt32();
                        if ((value & 0xffff) == HT_CAPTION && ((value >> 16) & 0xffff) == Constants.WM_LBUTTONDOWN)
                        {
                            Win32API.GetCursorPos(out _mouseDownPos);
                            _move = true;
                        }
                    }
                    break;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Detaches from the hotkey service, the capture service, the microphone combo and the
        /// device data. These objects outlive the window, and without this they would keep calling
        /// into a closed window.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            this.DataContext = null;
            HKService.Instance.EventHotKeyTriggered -= Instance_EventHotKeyTriggered;

            captureDataWriteService.RecordingEvent -= CaptureDataWriteService_RecordingEvent;
            captureDataWriteService.DeviceResolutionChange -= CaptureDataWriteService_DeviceResolutionChange;

            this.CB_Microphone.SelectionChanged -= CB_Microphone_SelectionChanged;
            if(this.Data != null)
            {
                this.Data.SelectedCameraChanged -= DeviceData_SelectedCameraChanged;
            }
        }

        private bool _isAltF4Pressed = false; // 标志捕捉ALT+F4操作

        // 设置窗体捕捉键盘按下事件
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F3 && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
            {
                _isAltF4Pressed = true;
                e.Handled = true;
            }
            else
            {
                _isAltF4Pressed = false;
            }
        }

        // 窗体关闭前逻辑
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // 按住Alt+F4时取消关闭
            if (Keyboard.IsKeyDown(Key.RightAlt) || Keyboard.IsKeyDown(Key.LeftAlt))
            {
                // Alt+F4 cannot close the toolbar. Closing goes through the end, delete or cancel
                // handlers instead.
                if (Keyboard.IsKeyDown(Key.F4))
                {
                    e.Cancel = true; // 取消关闭操作
                    _isAltF4Pressed = false; // 重置标志
                }
            }
        }

        /// <summary>
        /// Opening the system-audio list first refreshes the app audio entries and closes the
        /// camera popup, so only one popup is open at a time.
        /// </summary>
        private void firstPopup_Opened(object sender, EventArgs e)
        {
            this.Data.AddAppAudio();
            CloseCameraPopup();
        }

        /// <summary>
        /// The app-audio entry becomes the data context and anchor of the second-level popup that
        /// lists the apps.
        /// </summary>
        private void IRadioButtonBase_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement fx)
            {
                if (fx.DataContext is AudioModeModel model && model.IsApp)
                {
                    secondPopup.DataContext = model;
                    secondPopup.PlacementTarget = fx;
                }
            }
        }

        /// <summary>
        /// The app submenu opens on hover only for entries that have app models. Hovering any other
        /// audio entry closes it.
        /// </summary>
        private void OnFirstPopupItemMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is IRadioButtonBase fx)
            {
                if (fx.DataContext is AudioModeModel model)
                {
                    if (model.AppModels == null || model.AppModels.Count == 0)
                    {
                        secondPopup.IsOpen = false;
                    }
                    else
                    {
                        secondPopup.IsOpen = true;
                        secondPopup.PlacementTarget = fx;
                    }
                }
            }
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            CloseAllPopup();
        }  

        /// <summary>
        /// A plain audio entry closes the audio popup. The app entry marks the click handled so the
        /// popup stays open for the app choice. A camera entry closes the camera popup.
        /// </summary>
        private void IRadioButtonBase_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement fx)
            {
                if (fx.DataContext is AudioModeModel model)
                {
                    if (!model.IsApp)
                    {
                        CloseSystemAudioPopup();
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
                else if (fx.DataContext is CameraModel)
                {
                    CloseCameraPopup();
                }
            }
        }

        /// <summary>
        /// Marking the tunnelling press handled keeps the app entry's radio button from acting on
        /// it, so pressing that entry does not select it.
        /// </summary>
        private void IRadioButtonBase_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement fx)
            {
                if (fx.DataContext is AudioModeModel model)
                {
                    if (model.IsApp)
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        private void CloseAllPopup()
        {
            CloseSystemAudioPopup();
            CloseCameraPopup();
        }

        private void CloseSystemAudioPopup()
        {
            CB_Audio.IsChecked = false;
            secondPopup.IsOpen = false;
        }

        private void CloseCameraPopup()
        {
            CB_Camera.IsChecked = false;
            csecondPopup.IsOpen = false;
        }

        /// <summary>
        /// Hovering the resident area opens the camera submenu.
        /// </summary>
        private void ResidentHoverArea_MouseEnter(object sender, MouseEventArgs e)
        {
            if (csecondPopup != null)
            {
                csecondPopup.IsOpen = true;
            }
        }

        private async void Popup_MouseLeave(object sender, MouseEventArgs e)
        {
            // The 150 ms delay lets the pointer travel between the hover area and the popup. The
            // popup closes only if the pointer is over neither.
            await Task.Delay(150);
            if (!ResidentHoverArea.IsMouseOver && !csecondPopup.IsMouseOver)
            {
                csecondPopup.IsOpen = false;
            }
        }

        private void cfirstPopup_Opened(object sender, EventArgs e)
        {
            CloseSystemAudioPopup();
        }

        /// <summary>
        /// Pauses for callers outside the toolbar. It does the same as the toggle but sends no
        /// analytics event, and it does nothing when not recording or when an error stop is in
        /// progress.
        /// </summary>
        internal void SetPause()
        {
            if (!Recording || PreEnding)
            {
                return;
            }
            this.TB_StartPause.IsChecked = true;
            _sw?.Stop();
            captureDataWriteService.PauseCapture();
            _mainWindow.UpdateTaskbarMenu((int)TaskbarMode.TaskbarPauseMenu);
        }

        /// <summary>
        /// The resume counterpart of SetPause, with the same guards and no analytics event.
        /// </summary>
        internal void SetResume()
        {
            if (!Recording || PreEnding)
            {
                return;
            }
            this.TB_StartPause.IsChecked = false;
            _sw?.Start();
            captureDataWriteService.ResumeCapture();
            _mainWindow.UpdateTaskbarMenu((int)TaskbarMode.TaskbarRecordMenu);
        }

        /// <summary>
        /// Skipped while an error path is already ending the recording, since that path calls
        /// B_EndRecord_Click itself.
        /// </summary>
        internal void SetStop()
        {
            if (PreEnding)
            {
                return;
            }
            this.B_EndRecord_Click(B_EndRecord, null);
        }

        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            CloseAllPopup();
        }
        private void CB_DropDownOpened(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        /// <summary>
        /// Centers the toolbar over the given bounds with its bottom 80 px above the bottom edge.
        /// It moves, and updates LastScreenBounds, only when the computed x differs from Left.
        /// </summary>
        internal void SetPosition(Rectangle bounds)
        {
            nint hwnd = new WindowInteropHelper(this).Handle;
            int x = (int)(bounds.Left + (bounds.Width - this.ActualWidth) / 2);
            int y = (int)(bounds.Top + bounds.Height - this.ActualHeight - 80);
            if (this.Left != x)
            {
                LastScreenBounds = bounds;
                NativeSharedMethods.SetWindowPos(hwnd, new IntPtr(-1), x, y,
                    (int)this.ActualWidth, (int)this.ActualHeight, SWPFlags.SWP_NOZORDER);
            }
        }

        /// <summary>
        /// Handles loss of the recorded monitor the same way as a capture crash: pause, unhook the
        /// hotkeys, hide, report the monitor by name, then end and save. The dialog here has no
        /// owner.
        /// </summary>
        internal void OpenMonitorWindow(string monitorName)
        {
            if (PreEnding)
            {
                return;
            }
            PreEnding = true;
            if(TB_StartPause.IsChecked == false)
            {
                TB_StartPause.IsChecked = true;
                TB_StartPause_Click(TB_StartPause, null);
            }
            Service.HotKeyRegister.HKService.Instance.EventHotKeyTriggered -= Instance_EventHotKeyTriggered;
            this.Visibility = Visibility.Hidden;
            ModuleBase.OpenConfirm(ResourceManager.GetResourceValue("Recording_Illegal_Device_DisConnected"), ResourceManager.GetResourceValue("Recording_Illegal_Screen_DisConnected").FormatEx(monitorName), Project.Structure.SEnum.DialogWindowButtonType.Ok, "", "", null, true, false, showIcon: true, showIconFlag: Project.Structure.SEnum.DialogTitleFlags.Warning_Icon, titileIcon: "fs_general_tipspage_remindDrawingImage");
            this.B_EndRecord_Click(B_EndRecord, null);
        }

        private System.Windows.Point _cachePoint;

        /// <summary>
        /// Moves the toolbar to x, y (minus the margin below) unless it was already sent to that
        /// point. IsSkipCachePoint forces the move.
        /// </summary>
        internal void SetPosition(double x, double y, bool IsSkipCachePoint)
        {
            isHide = false;
            if (_cachePoint.X == x && _cachePoint.Y == y && !IsSkipCachePoint)
            { return; }
            nint hwnd = new WindowInteropHelper(this).Handle;
            uint flag = SWPFlags.SWP_NOSIZE | SWPFlags.SWP_NOZORDER;
            // On builds that support it, display affinity is set to none and then back to exclude,
            // before the move.
            if (OSVersionHelper.IsWindowsVersionOrGreater1(10, 0, 0, 19041))
            {
                Win32API.SetWindowDisplayAffinity(hwnd, 0x00000000);             //WDA_NONE                 
                Win32API.SetWindowDisplayAffinity(hwnd, Win32API.WindowDisplayAffinity.WDA_EXCLUDEFROMCAPTURE);
            }

            double scaled = 1;
            using (Graphics g = Graphics.FromHwnd(hwnd))
            {
                scaled = g.DpiX / 96;
            }

            // The 10 px margin is scaled by DPI. At 144 DPI the scale is 1.5, the margin 15, so x
            // 500 becomes 485. SWP_NOSIZE keeps the current size, and the point is cached only
            // when a move is issued.
            int refreshW = (int)Math.Round(10 * scaled);

            int x1 = (int)Math.Round(x - refreshW);
            int y1 = (int)Math.Round(y);
            if (this.Left != x || this.Top != y)
            {
                _cachePoint = new System.Windows.Point(x, y);
                NativeSharedMethods.SetWindowPos(hwnd, new IntPtr(-1), x1, y1, 0, 0, flag);
            }
        }
        /// <summary>
        /// Lets outside code reposition things when the toolbar resizes.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ToolSizeChanged?.Invoke();
        }
        public event System.Action ToolSizeChanged;

        /// <summary>
        /// The start video pauses while the pointer is over it and plays again when the pointer
        /// leaves.
        /// </summary>
        private void B_StartRecord_VideoPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            gMedia?.SetPaused(true);
        }
        private void B_StartRecord_VideoPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            gMedia?.SetPaused(false);
        }

        /// <summary>
        /// Both fields are set in Window_Loaded from the main window, and handlers that run before
        /// that would see null.
        /// </summary>
        private AllaZo.ViewModel.UserControls.DeviceControlViewModel Data;
        private MainWindowViewModel MainVM;
        /// <summary>
        /// Lets the caller hand in the phone device view model. Its selected device name is used in
        /// the CV_Device_REC event.
        /// </summary>
        internal void SetDeviceVM(RecordDeviceViewModel data)
        {
            this._deviceVM = data;
        }
        private Rectangle LastScreenBounds;
        private RecordDeviceViewModel _deviceVM;

        /// <summary>
        /// Returns the elapsed recording time as minutes and seconds, with the hours folded into
        /// the minutes. 3725 s gives "62m05s", 125 s gives "02m05s", and no stopwatch gives
        /// "00m00s".
        /// </summary>
        internal string GetTimeLable()
        {
            if (_sw == null)
            {
                return "00m00s";
            }
            int minutes, seconds;
            if ((int)_sw.Elapsed.TotalSeconds >= 3600)
            {
                minutes = _sw.Elapsed.Hours * 60 + _sw.Elapsed.Minutes;
                seconds = _sw.Elapsed.Seconds;
            }
            else
            {
                minutes = _sw.Elapsed.Minutes;
                seconds = _sw.Elapsed.Seconds;
            }
            return $"{minutes:D2}m{seconds:D2}s";
        }

        /// <summary>
        /// Pauses and asks whether to go on after a camera error. False ends and saves the
        /// recording. Any other result clears PreEnding and resumes through the toggle handler,
        /// which also sends CV_Resume.
        /// </summary>
        internal void SuspendByCameraError()
        {
            if (PreEnding)
            {
                return;
            }
            PreEnding = true;
            if (TB_StartPause.IsChecked == false)
            {
                TB_StartPause.IsChecked = true;
                TB_StartPause_Click(TB_StartPause, null);
            }
            if (ModuleBase.OpenConfirm(ResourceManager.GetResourceValue("Alert_Camera_Exception_Title"), ResourceManager.GetResourceValue("Alert_Camera_Exception_Tip1"), Project.Structure.SEnum.DialogWindowButtonType.YesNo_NoTips, ResourceManager.GetResourceValue("Button_Continue"), ResourceManager.GetResourceValue("Button_ExitRecord"), this, false,true, WindowStartupLocation.CenterOwner, showIcon: true, showIconFlag: Project.Structure.SEnum.DialogTitleFlags.Warning_Icon, titileIcon: "fs_general_tipspage_remindDrawingImage") == false)
            {
                B_EndRecord_Click(B_EndRecord, null);
                return;
            }
            PreEnding = false;
            TB_StartPause.IsChecked = false;
            TB_StartPause_Click(TB_StartPause, null);
        }

        /// <summary>
        /// Each zoom option clears the others and saves its code (0, 1 or 2), which LoadSetting
        /// reads back.
        /// </summary>
        private void ZoomNone_Click(object sender, RoutedEventArgs e)
        {
            SetZoomFalse();
            ZoomNone.IsChecked = true;
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.BaseSetting, CSecondNodeKey.IsOpenZoom, 0L);
        }

        private void Zoom2D_Click(object sender, RoutedEventArgs e)
        {
            SetZoomFalse();
            Zoom2D.IsChecked = true;
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.BaseSetting, CSecondNodeKey.IsOpenZoom, 1L);
        }

        private void Zoom3D_Click(object sender, RoutedEventArgs e)
        {
            SetZoomFalse();
            Zoom3D.IsChecked = true;
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.BaseSetting, CSecondNodeKey.IsOpenZoom, 2L);
        }

        private void CB_Setting_Checked(object sender, RoutedEventArgs e)
        {
            CloseFunctionTipPoint();
            Setting_Menu.PlacementTarget = CB_Setting;
            Setting_Menu.IsOpen = true;
        }

        private void CB_Setting_Unchecked(object sender, RoutedEventArgs e)
        {
            Setting_Menu.IsOpen = false;
        }

        private void Setting_Menu_Closed(object sender, RoutedEventArgs e)
        {
            CB_Setting.IsChecked = false;
        }

        /// <summary>
        /// Each countdown option clears the others and saves its code: 0 for three seconds, 1 for
        /// five, 2 for none.
        /// </summary>
        private void CountDown3_Click(object sender, RoutedEventArgs e)
        {
            SetCountDownFalse();
            CountDown3.IsChecked = true;
            ConfigTool.Instance.SetValueOfSecondNode<long>(CRootKey.BaseSetting, CSecondNodeKey.CountDownType, 0);
        }

        private void CountDown5_Click(object sender, RoutedEventArgs e)
        {
            SetCountDownFalse();
            CountDown5.IsChecked = true;
            ConfigTool.Instance.SetValueOfSecondNode<long>(CRootKey.BaseSetting, CSecondNodeKey.CountDownType, 1);
        }

        private void CountDown0_Click(object sender, RoutedEventArgs e)
        {
            SetCountDownFalse();
            CountDown0.IsChecked = true;
            ConfigTool.Instance.SetValueOfSecondNode<long>(CRootKey.BaseSetting, CSecondNodeKey.CountDownType, 2);
        }

        private VidHacker_Common.View.SettingWindow settingWindow;

        /// <summary>
        /// Only one settings window exists at a time. A second click brings the open one forward.
        /// The window is tracked until its Closed event clears the field.
        /// </summary>
        private void SettingWin_Click(object sender, RoutedEventArgs e)
        {
            if (settingWindow != null)
            {
                settingWindow.Activate();
                return;
            }
            this.Topmost = false;
            settingWindow = new VidHacker_Common.View.SettingWindow();
            settingWindow.Owner = MainVM?.DeviceVM?._AutocueParen;
            settingWindow.Title = "AllaZo Setting";
            settingWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            settingWindow.Closed += SettingWindow_Closed;
            // When ShowDialogEX returns, topmost is restored and the settings are read back, so
            // changes made in the settings window show in this menu.
            settingWindow.ShowDialogEX();
            this.Topmost = true;
            LoadSetting();
        }


        private void SettingWindow_Closed(object sender, EventArgs e)
        {
            settingWindow = null;
        }

        /// <summary>
        /// The handler flips the check state itself, then saves the new value.
        /// </summary>
        private void HideIcon_Click(object sender, RoutedEventArgs e)
        {
            HideIcon.IsChecked = !HideIcon.IsChecked;
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.UserSetting, CSecondNodeKey.IsHideDesktop, HideIcon.IsChecked);
        }

        private void HideTaskBar_Click(object sender, RoutedEventArgs e)
        {
            HideTaskBar.IsChecked = !HideTaskBar.IsChecked;
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.BaseSetting, CSecondNodeKey.IsHideTaskBar, HideTaskBar.IsChecked);
        }

        private void Setting_Menu_Opened(object sender, RoutedEventArgs e)
        {
            CloseAllPopup();
        }

        /// <summary>
        /// Closes this guide popup and asks the main window to close all its guides.
        /// </summary>
        private void Guide_Skip_Click(object sender, RoutedEventArgs e)
        {
            GuideStep2Popup.IsOpen = false;
            _mainWindow.SetCloseAllGuide();
        }

        private void OpenAutocue_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow.Data.OpenAutocueCommand.Execute("1");
        }



        private void IRadioButtonBase_Click_1(object sender, RoutedEventArgs e)
        {
            CloseCameraPopup();
        }

        /// <summary>
        /// The handler flips the check state itself, sends "Switch:Open;Way:Record;" or
        /// "Switch:Close;Way:Record;", and then saves the value.
        /// </summary>
        private void EnableInputZoom_Click(object sender, RoutedEventArgs e)
        {
            EnableInputZoom.IsChecked = !EnableInputZoom.IsChecked;
            var GA4_State = EnableInputZoom.IsChecked ? "Open" : "Close";
            var GA4_Where = "Record";
            string tabs = string.Format("Switch:{0};Way:{1};", GA4_State, GA4_Where);
            gA.Tracing("Setting", "Setting_Typing_Zoom", tabs);
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.BaseSetting, CSecondNodeKey.EnableInputZoom, EnableInputZoom.IsChecked);
        }
    }
}
