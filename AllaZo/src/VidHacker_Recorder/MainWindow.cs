/*
 * Runs the recorder's home window: device pickers for camera, microphone and system audio, buttons
 * that open a recording window for full screen, custom region, window or device capture, and the
 * tray menu that follows the recording state. The constructor takes its services from the service
 * locator and subscribes to hotkey, language, user and camera-error events. Loading then hooks a
 * Win32 message procedure, checks for updates, enumerates devices and fills the menus. Background
 * threads check for interrupted recordings, probe encoders and prepare the web view runtime.
 * Shared flags (InHome, isShown, isCanOparateWindow, IsShowGuide) gate hotkeys, window commands
 * and dialog ownership. Closing the window only hides it; MenuExit_Click is the path that shuts
 * the application down.
 */
using Project.Structure.SEnum;
using Service.GFFMediaPlayer;
using Service.HotKeyRegister;
using Service.HotKeyRegister.Enums;
using Service.HotKeyRegister.Model;
using Service.MultiMediaRecord;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Shell;
using System.Windows.Threading;
using UI.Controls.Controls;
using UI.Controls.Controls.IElement;
using Utilities.AppTool;
using Utilities.Config;
using Utilities.Converts;
using Utilities.Disk;
using Utilities.Exceptions;
using Utilities.Extensions;
using Utilities.FileOperation;
using Utilities.Log;
using Utilities.ProcessOperation;
using Utilities.ThreadInvoke;
using Utilities.UI.UI;
using Utilities.ZIP;
using VidHacker_Common.Utilities;
using VidHacker_Common.Utilities.EventClass;
using VidHacker_Common.Utilities.Events;
using VidHacker_Common.View;
using VidHacker_Common.ViewModel;
using VidHacker_Recorder.Models;
using VidHacker_Recorder.Uitilities;
using VidHacker_Recorder.View.Windows;

namespace VidHacker_Recorder
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : UI.Controls.Controls.CustomWindow
    {
        /// <summary>
        /// Set to this instance in CustomWindow_Loaded and not read anywhere in this class.
        /// </summary>
        private static MainWindow Self;
        /// <summary>
        /// Resolved in the constructor; opens and closes microphone, speaker and per-app capture,
        /// and reports through IsSupprotApp whether app capture is available.
        /// </summary>
        private Service.MultiMediaRecord.IMultiMediaRecord multiMedia;
        /// <summary>
        /// Camera service resolved in the constructor; its OpenError event feeds
        /// CameraServer_OpenError, and its concrete type is pre-initialised on a background task.
        /// </summary>
        private Service.CameraCapture.ICameraServer cameraServer;
        /// <summary>
        /// Event tracing service used by almost every click handler; categories and actions are
        /// passed as plain strings.
        /// </summary>
        private Core.GA4Tracing.IGA4Service _gA4;
        internal MainWindowViewModel Data { get; }
        internal AllaZo.ViewModel.UserControls.DeviceControlViewModel DeviceData { get; }
        /// <summary>
        /// When false, WndProc blocks restore and close system commands and flashes the taskbar,
        /// the tray icon click does nothing, and MenuOpen_Click takes its recording branch instead
        /// of showing the window.
        /// </summary>
        internal bool isCanOparateWindow { get; set; } = true;
        /// <summary>
        /// True while the home window counts as shown. OnClosing, ShowHidden and
        /// CloseSelectMicphone clear it; MenuOpen_Click and the recording launchers set it. The
        /// launchers reopen the microphone when it was false, and dialogs use it to decide between
        /// owner-centred and screen-centred placement.
        /// </summary>
        internal bool isShown = true;
        //是否显示新手引导
        private bool IsShowGuide = false;
        /// <summary>
        /// Counts how many times the window became visible. ShowUpdate runs only when the count is
        /// 1, which is the second appearance: first appearance 0 → no call → 1, second 1 →
        /// ShowUpdate → 2.
        /// </summary>
        private int ShowUpgrateV2Flag = 0;
        /// <summary>
        /// One-shot guard so the discount window opens at most once per run.
        /// </summary>
        private bool IsShowUpgrateV2 = false;
        /// <summary>
        /// One-shot guard so the invite-end window opens at most once per run.
        /// </summary>
        private bool IsShowInviteEnd = false;
        //摄像头预启动标记
        private bool _isCameraPrestarted = false;
        /// <summary>
        /// Set when auto-login fails before the web view runtime is ready; the Loaded background
        /// task opens the guide after DoInitEnviroment once this is set and the config flag says
        /// the guide can show. OpenNewUserGuide clears it.
        /// </summary>
        private bool _needShowNewUserFlag;
        /// <summary>
        /// Window message number that WndProc turns into an EventQuestionStateChange publish.
        /// </summary>
        public const int changeDatas = 0x9164;
        #region 系统消息转化

        private HwndSource hwndSource;
        private HwndSourceHook messageHook;
        private int ipc_msg;
        /// <summary>
        /// System command message and its wParam codes, compared in WndProc to block restore and
        /// close while the window must not be operated.
        /// </summary>
        private int WM_SYSCOMMAND = 0x112;
        private long SC_RESTORE = 0xF120L;
        private long SC_MAXIMIZE = 0xF030L;
        private long SC_MINIMIZE = 0xF020L;
        private long SC_CLOSE = 0xF060L;

        #endregion
        /// <summary>
        /// Last screen-recording window created by the full, custom or window launchers. Camera
        /// error handling, the pause/stop/resume menu items and MenuOpen_Click reach the active
        /// recording through it.
        /// </summary>
        private RecordWindow _recordWindow;
        /// <summary>
        /// Last device-recording window from B_Device_Click; camera errors fall back to it when no
        /// screen-recording window exists.
        /// </summary>
        private AllaZo.View.Windows.Device.RecordDeviceWindow _deviceWindow;
        /// <summary>
        /// Last status passed to UpdateTaskbarMenu; MenuOpen_Click reads it to refuse reopening
        /// during a recording.
        /// </summary>
        private int _cacheTaskbarStatus;

        //上一次选择的摄像头、麦克风、扬声器
        private int lastCameraIndex = -1;
        /// <summary>
        /// Indices into DeviceData lists, -1 until a selection has been remembered. The toggle
        /// buttons store the current index before switching to the constant "off" entry and read it
        /// back to restore the previous device.
        /// </summary>
        private int lastMicrophoneIndex = -1;
        private int lastAudioIndex = -1;
        private string msgname = "toallazo";
        public MainWindow()
        {
            base.Height = 1;//第一次启动时，收到了窗体大小变更的通知，导致后面的窗体大小为0
            base.Width = 1;
            InitializeComponent();//这里面会触发Loaded事件，因此确保相关的Loaded中的动作提前
            VisibilityTopSystemButton = Visibility.Collapsed;
            // The view model takes the window and exposes DeviceVM, so device bindings and the
            // DevicePanel context come from the same object.
            Data = new MainWindowViewModel(this);
            DeviceData = Data.DeviceVM;
            // The selection events only record the last real choice; the camera handler is empty.
            DeviceData.SelectedAudioChanged += Data_SelectedAudioChanged;
            DeviceData.SelectedCameraChanged += DeviceData_SelectedCameraChanged;
            // HKService is a singleton, so these subscriptions live for the whole application run.
            HKService.Instance.EventHotKeyTriggered += Instance_EventHotKeyTriggered;
            HKService.Instance.EventHotKeyChanged += Instance_EventHotKeyChanged;
            DataContext = Data;
            DevicePanel.DataContext = DeviceData;
            NotifyIcon.IconSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/shell.ico"));
            // Title bar setup: background data and the visible history button.
            Winbar.InitionBackgroundData();
            Winbar.SetHistoryVisibility(System.Windows.Visibility.Visible);
            // Both recording services come from the locator, so the window works against whatever
            // implementations are registered.
            multiMedia = Project.Structure.SPrism.ServiceLocator.GetInstance<Service.MultiMediaRecord.IMultiMediaRecord>();
            cameraServer = Project.Structure.SPrism.ServiceLocator.GetInstance<Service.CameraCapture.ICameraServer>();
            cameraServer.OpenError += CameraServer_OpenError;

            // 异步预初始化CameraIpc共享内存，避免首次录屏时GPU模式下的cameraIpc.send失败
            System.Threading.Tasks.Task.Run(() =>
            {
                // Fire-and-forget: the constructor does not wait, and any exception stays inside
                // this task and is only traced.
                try
                {
                    // Only the concrete CameraServer exposes CameraIpcInit; any other registered
                    // implementation skips the pre-initialisation.
                    if (cameraServer is Service.CameraCapture.CameraServer cs)
                    {
                        cs.CameraIpcInit("", ".", "preview-only.mp4", 1280, 720, 30, 3686400, false, 5, 1280, 720,
                                         Core.MD.Render.RenderEntry.Instance.IsDecodeWidthYUV);
                    }
                }
                catch (Exception ex)
                {
                    // A failed pre-init is only logged; the camera still opens later through the
                    // normal path.
                    System.Diagnostics.Trace.TraceWarning("[MainWindow] Pre-init CameraIpc error: " + ex.Message);
                }
            });

            _gA4 = Project.Structure.SPrism.ServiceLocator.GetInstance<Core.GA4Tracing.IGA4Service>();
            Resource.Utilities.LanguageSwitchTool.Instance.LanguageChangedEvent += Instance_LanguageChangedEvent;
            Core.UMS.UMSCenter.Instance.UpdateUserInfoEvent += Instance_UpdateUserInfoEvent;
            Deactivated += MainWindow_Deactivated;
            // Traced once per window construction when app-level audio capture is unsupported.
            if (!multiMedia.IsSupprotApp)
            {
                _gA4.Tracing("Create_Video", "CV_Noapp", "1");
            }
            // Both second-level popups share one placement callback, so they open on the same side
            // rules.
            csecondPopup.CustomPopupPlacementCallback = new CustomPopupPlacementCallback(RepositionPopup);
            secondPopup.CustomPopupPlacementCallback = new CustomPopupPlacementCallback(RepositionPopup);
        }
        /// <summary>
        /// WPF tries the returned placements in order and takes the first that fits on screen. The
        /// first places the popup to the right of the target; the fallback places it to the left
        /// with an extra 30 px gap. Example: target 200 wide, popup 300 wide gives (205, -10) on
        /// the right, else (-335, -10) on the left, both raised by 10 px.
        /// </summary>
        private CustomPopupPlacement[] RepositionPopup(Size popupSize, Size targetSize, Point offset)
        {
            var mainOffset = 5;
            var subOffset = -10;
            CustomPopupPlacement popupPlacement0 = new CustomPopupPlacement(new Point(targetSize.Width + mainOffset, subOffset), PopupPrimaryAxis.Horizontal);//相当于Placement="Right"而且是popup在右边
            CustomPopupPlacement popupPlacement1 = new CustomPopupPlacement(new Point(-popupSize.Width - 30 - mainOffset, subOffset), PopupPrimaryAxis.Horizontal);//相当于Placement="Left"而且是popup在左边
            return new CustomPopupPlacement[] { popupPlacement0, popupPlacement1 };
        }
        /// <summary>
        /// Device arrival and removal trigger a refresh on the thread pool so the message thread is
        /// not blocked; the task is not awaited.
        /// </summary>
        protected override void OnSystemDeviceChanged()
        {
            base.OnSystemDeviceChanged();
            Task.Run(() => WindowsDeviceManager.Instance.RefreshDevicesAsync());
        }
        /// <summary>
        /// Publishes the credit message only when the user has new credit and the tip flag is still
        /// set. The flag is cleared first, so later user-info updates do not publish again;
        /// OnUserCredit shows the tip.
        /// </summary>
        private void Instance_UpdateUserInfoEvent(Core.UMS.Model.User user)
        {
            if (Core.UMS.UMSCenter.IsUserCreditNew && ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.CAppConfig, CSecondNodeKey.IsShowUserCreditTip))
            {
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.CAppConfig, CSecondNodeKey.IsShowUserCreditTip, false);
                EventTool.GetEvent<UserCreditMessageEvent>().Publish(new messageModel());
            }
        }
        /// <summary>
        /// Remembers the index of a real audio choice so IMG_Audio_Click and IMG_Audio_MouseDown
        /// can restore it after switching to the constant entry. Constant entries are skipped, so
        /// the stored index points at the last real device; a CameraModel argument updates the
        /// camera index instead.
        /// </summary>
        private void Data_SelectedAudioChanged(Project.Structure.SModel.ModelBase obj)
        {
            if (obj is AudioModeModel audioMode)
            {
                if (!audioMode.IsConstant)
                {
                    lastAudioIndex = DeviceData.AudioModes.IndexOf(DeviceData.SelectedAudio);
                }
            }
            else if (obj is CameraModel)
            {
                lastCameraIndex = DeviceData.Cameras.IndexOf(DeviceData.SelectedCamera);
            }
        }
        private void DeviceData_SelectedCameraChanged(CameraModel camera, CapbilityModel capbility)
        {
        }
        /// <summary>
        /// Menu headers are set from code, so every language switch re-reads each key here; a new
        /// menu item needs its line added.
        /// </summary>
        private void Instance_LanguageChangedEvent()
        {
            MenuOpen.Header = Resource.Utilities.ResourceManager.GetResourceValue("Key_Edit_New_Recording");
            Menu_Full.Header = Resource.Utilities.ResourceManager.GetResourceValue("Record_Full_Model");
            Menu_Custeom.Header = Resource.Utilities.ResourceManager.GetResourceValue("Record_Custom_Model");
            Menu_Window.Header = Resource.Utilities.ResourceManager.GetResourceValue("Record_Window_Model");
            Menu_Device.Header = Resource.Utilities.ResourceManager.GetResourceValue("Record_Device_Model");
            Menu_Pause.Header = Resource.Utilities.ResourceManager.GetResourceValue("Record_Pause");
            Menu_Resume.Header = Resource.Utilities.ResourceManager.GetResourceValue("Record_Resume");
            Menu_Stop.Header = Resource.Utilities.ResourceManager.GetResourceValue("Record_Stop");
            MenuOpenHistory.Header = Resource.Utilities.ResourceManager.GetResourceValue("Root_History");
            MenuImport.Header = Resource.Utilities.ResourceManager.GetResourceValue("Menu_Import");
            MenuExit.Header = Resource.Utilities.ResourceManager.GetResourceValue("Icon_Exit");
        }
        /// <summary>
        /// The error text is matched by substring. Access denied only marks the camera as failed. A
        /// missing frame is handled on the UI thread: during recording the tool suspends; after
        /// entering recording but before it runs, a flag is left for later; otherwise a confirm
        /// dialog is shown over the tool. Any other text is ignored.
        /// </summary>
        private void CameraServer_OpenError(string obj)
        {
            if (obj.Contains("E_ACCESSDENIED"))
            {
                DeviceManager.Instance.OpenFailedType |= DeviceEnum.Camera;
                return;
            }
            if (obj.Contains("E_NOFRAME"))
            {
                Utilities.ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
                {
                    RecorderTools recordTool = null;
                    // A screen-recording window takes precedence; the device window's tool is used
                    // only when no screen-recording window was ever created.
                    if (_recordWindow != null)
                    {
                        recordTool = _recordWindow.RecordTool;
                    }
                    else if (_deviceWindow != null)
                    {
                        recordTool = _deviceWindow.RecordTool;
                    }
                    if (recordTool != null)
                    {
                        if (recordTool.EnterRecoding)
                        {
                            if (recordTool.Recording)
                            {
                                recordTool.SuspendByCameraError();
                                return;
                            }
                            // Recording was entered but is not running yet, so the error is stored
                            // on the tool instead of suspending.
                            recordTool.CameraErrorFlag = true;
                            return;
                        }
                        ModuleBase.OpenConfirm(Resource.Utilities.ResourceManager.GetResourceValue("Alert_Camera_Exception_Title"), Resource.Utilities.ResourceManager.GetResourceValue("Alert_Camera_Exception_Tip2"), DialogWindowButtonType.Confirm, null, null, recordTool, false, true, WindowStartupLocation.CenterScreen);
                        // Turning Topmost off and on re-applies top-most placement, bringing the
                        // tool back in front after the dialog.
                        recordTool.Topmost = false;
                        recordTool.Topmost = true;
                    }
                });
            }
        }
        /// <summary>
        /// A null model means the hotkey was removed, so the shortcut text is cleared. The pause
        /// hotkey is written to both Pause and Resume because the same key is shown on both items.
        /// </summary>
        private void Instance_EventHotKeyChanged(HotKeyEnum arg1, HKModel arg2)
        {
            switch (arg1)
            {
                case HotKeyEnum.HomeOpen:
                    MenuOpen.ShortcutKey = arg2 == null ? "" : arg2.ToString();
                    break;
                case HotKeyEnum.HomeFull:
                    Menu_Full.ShortcutKey = arg2 == null ? "" : arg2.ToString();
                    break;
                case HotKeyEnum.HomeCustom:
                    Menu_Custeom.ShortcutKey = arg2 == null ? "" : arg2.ToString();
                    break;
                case HotKeyEnum.HomeWindow:
                    Menu_Window.ShortcutKey = arg2 == null ? "" : arg2.ToString();
                    break;
                case HotKeyEnum.HomeDevice:
                    Menu_Device.ShortcutKey = arg2 == null ? "" : arg2.ToString();
                    break;
                case HotKeyEnum.RecordingPause:
                    Menu_Pause.ShortcutKey = arg2 == null ? "" : arg2.ToString();
                    Menu_Resume.ShortcutKey = arg2 == null ? "" : arg2.ToString();
                    break;
                case HotKeyEnum.RecordingStop:
                    Menu_Stop.ShortcutKey = arg2 == null ? "" : arg2.ToString();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Mode hotkeys act only while InHome, so no second recording window can be started from a
        /// hotkey. The null sender makes the launcher record "Hotkey" as the source. HomeOpen calls
        /// MenuOpen_Click with a sender and no args, which sets Showfrom to 3.
        /// </summary>
        private void Instance_EventHotKeyTriggered(HotKeyEnum hotKeyType)
        {
            switch (hotKeyType)
            {
                case HotKeyEnum.HomeFull:
                    if (!InHome)
                        return;
                    B_Full_Click(null, null);
                    break;
                case HotKeyEnum.HomeCustom:
                    if (!InHome)
                        return;
                    B_Custom_Click(null, null);
                    break;
                case HotKeyEnum.HomeWindow:
                    if (!InHome)
                        return;
                    B_Window_Click(null, null);
                    break;
                case HotKeyEnum.HomeDevice:
                    if (!InHome)
                        return;
                    B_Device_Click(null, null);
                    break;
                case HotKeyEnum.HomeOpen:
                    MenuOpen_Click(MenuOpen, null);
                    break;
                default:
                    break;
            }
        }
        private async void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Self = this;
            // The tray menu starts in the home layout before anything else can change it.
            UpdateTaskbarMenu((int)TaskbarMode.TaskbarHomeMenu);
            var chrome = WindowChrome.GetWindowChrome(this);
            if (chrome != null)
            {
                // A zero caption height stops the chrome from treating the top strip as a caption;
                // dragging is done by hand in CustomWindow_MouseDown.
                chrome.CaptionHeight = 0;
            }
            //订阅窗口消息
            IntPtr mainWindowHandle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            // The hook needs the window handle, which exists once the window is loaded.
            this.hwndSource = HwndSource.FromHwnd(mainWindowHandle);
            Winbar.ShowActive += Winbar_ShowActive;
            Winbar.AutoLoginComplete += Winbar_AutoLoginComplete;
            Winbar.SetService();
            File_Menu.PlacementTarget = tb_file_main;
            if (this.hwndSource != null)
            {
                Trace.TraceInformation($"Add Message Hook to Handle:[{mainWindowHandle}]");
                messageHook = new HwndSourceHook(WndProc);
                this.hwndSource?.AddHook(messageHook);
            }
            // 官网渠道注册访客认领，不进行检查更新
            if (GoogleSubmitManager.trackSource != "calrivio-custom" || Winbar.CheckUserToken())
            {
                // Skipped only when the tracked source equals this one literal and no user token
                // is present; any other source always checks.
                CheckUpdate();
            }
            // Devices must be enumerated before menus, commands and device-dependent steps run;
            // the rest continues on the UI thread after the await.
            await DeviceData.GetDriversAsyns();
            LoadMenu();
            CheckCommand();
            BTCheckTaskBar();
            // OnUserCredit receives the message published by Instance_UpdateUserInfoEvent.
            EventTool.GetEvent<UserCreditMessageEvent>().Subscribe(OnUserCredit);

            // Created on the UI thread here so the background lambda below can show it through
            // Dispatcher.Invoke.
            var LoadingWindow = new LoadingWindow();
            FunctionInvoke.InvokeByThread(() =>
            {
                try
                {
                    Service.ProjectManager.Model.ProjectModel project = null;
                    bool hasErrorRecord = false;
                    double errorSpace = 0;
                    bool isEmptyRecord = false;
                    // The results come back through ref and out arguments. An empty interrupted project is
                    // dropped silently. A project with content asks the user whether to restore it
                    // or delete it.
                    RecordErrorRecoveryUtil.CheckRecordErrorSpace(ref hasErrorRecord, ref errorSpace, out project, out isEmptyRecord, false);
                    // The crash check runs on a worker thread so a slow scan does not hold up the
                    // window.
                    var projectManager = Project.Structure.SPrism.ServiceLocator.GetInstance<Service.ProjectManager.IProjectManager>();
                    if (isEmptyRecord && project != null)
                    {
                        Trace.TraceInformation("Silent dropping empty error project: " + project.FilePath);
                        // The stored record is looked up by path; when none exists, a minimal
                        // model with path and folder name is enough for ExecuteDrop.
                        var emptyItem = projectManager.GetAllProjectRecord().FirstOrDefault(x => x.FilePath == project.FilePath);
                        if (emptyItem == null)
                        {
                            emptyItem = new Service.ProjectManager.Model.ProjectModel()
                            {
                                FilePath = project.FilePath,
                                Filename = new DirectoryInfo(project.FilePath).Name
                            };
                        }
                        RecordErrorRecoveryUtil.ExecuteDrop(emptyItem, projectManager);
                        return;
                    }
                    // This branch relies on the recovery check having returned a project whenever
                    // it reports an error record.
                    if (hasErrorRecord)
                    {
                        _gA4.Tracing("File", "File_Crash_Recovery", "");
                        var item = projectManager.GetAllProjectRecord().FirstOrDefault(x => x.FilePath == project.FilePath);
                        if (item == null)
                        {
                            item = new Service.ProjectManager.Model.ProjectModel();
                            string path = project.FilePath;
                            item.FilePath = path;
                            DirectoryInfo directoryInfo = new DirectoryInfo(item.FilePath);
                            item.Filename = directoryInfo.Name;
                            item.CreateData = ConvertDateTime.GetTimeStamp;
                            item.ModifyData = ConvertDateTime.GetTimeStamp;
                            int type_count = 0;
                            item.OptionalTrackType = type_count > 0 ? OptionalTrackType.Mic.ToString() : OptionalTrackType.System.ToString();
                            // A missing record is inserted first so restore or drop can act on a
                            // stored project.
                            projectManager.InsertProject(item);
                            // The database assigns the id, so the record is read back as stored.
                            item = projectManager.GetAllProjectRecord().FirstOrDefault(x => x.FilePath == project.FilePath) ?? item;
                        }
                        // True means restore: the loading window opens on the UI thread with the
                        // project path. Any other result, cancel or a closed dialog, drops the
                        // project.
                        var result = ModuleBase.OpenConfirm(GetResourceStringValue("Alert_Record_Exception"), GetResourceStringValue("Alert_Record_Exception_Tip"), DialogWindowButtonType.ConfirmCancel, GetResourceStringValue("Button_Restore"), GetResourceStringValue("Button_Delele_Record"), this, false, false, null, false);
                        if (result == true)
                        {
                            Dispatcher.Invoke(() =>
                            {
                                LoadingWindow.SetPath(project.FilePath, null);
                                LoadingWindow.Show();
                            });
                        }
                        else
                        {
                            RecordErrorRecoveryUtil.ExecuteDrop(item, projectManager);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Failures of the whole recovery step are only traced with a timestamp; the
                    // user sees nothing.
                    Trace.TraceError($"发现异常中断出错{exception.Message}" + $" {DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffff")}");
                }
            });
            FunctionInvoke.InvokeByThread(() =>
            {
                // The encoder probe is an executable under the FFmpeg folder of the application
                // base directory; detection runs on its own worker thread.
                var enginePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FFmpeg", "CheckGpuEncodeSupport.exe");
                NamePipe.Core.IPC.EncoderDetectorClient.Instance.DetectEncoder(enginePath, false);
            });
            FunctionInvoke.InvokeByThread(() =>
            {
                // The guide waits for the web view runtime; a guide left waiting opens once it is ready.
                DoInitEnviroment();
                // Runs after DoInitEnviroment on the same worker thread, so the config flag it
                // sets is already written here.
                if (_needShowNewUserFlag && ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.CAppConfig, CSecondNodeKey.IsNeedShowNewUserGuide))
                    OpenNewUserGuide();
            });
        }

        /// <summary>
        /// On a successful login, a ready runtime only marks the guide for the history view. On a
        /// failed login, the guide opens now when the runtime is ready, otherwise
        /// _needShowNewUserFlag defers it to the end of DoInitEnviroment.
        /// </summary>
        private void Winbar_AutoLoginComplete(bool login)
        {
            var flag = ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.CAppConfig, CSecondNodeKey.IsNeedShowNewUserGuide);
            if (login)
            {
                if (flag)
                {
                    ConfigTool.Instance.SetValueOfSecondNode(CRootKey.CHistoryRecords, CSecondNodeKey.IsShowNewUserGuide, true);
                }
                return;
            }
            if (flag)
            {
                OpenNewUserGuide();
            }
            else
            {
                _needShowNewUserFlag = true;
            }
        }
        private void OpenNewUserGuide()
        {
            // Cleared before the UI call so the deferred path in CustomWindow_Loaded cannot open
            // the guide a second time.
            _needShowNewUserFlag = false;
            FunctionInvoke.InvokeByMainThread(() =>
            {
                // The callback gets the invite window, opens the login window in guide mode over
                // it, and closes it only on a true result; false or null leaves it open.
                NewUserManager.Instance.CheckBeInvited(this, (window) =>
                {
                    var result = CommonWindowTool.OpenLoginWindow(window, "Guide");
                    if (result is not null && result == true)
                    {
                        window.Close();
                    }
                });
            });
        }

        /// <summary>
        /// Prepares the web view runtime on a worker thread. The package and its expected checksum
        /// are chosen by CPU architecture; an unknown architecture returns with nothing changed. An
        /// existing flag file means it is installed. Otherwise the zip is downloaded, verified,
        /// extracted and marked. The IsNeedShowNewUserGuide setting reflects the outcome and gates
        /// the guide.
        /// </summary>
        private void DoInitEnviroment()
        {
            Utilities.Win32.Kernel32.SYSTEM_INFO systemInfo = default;
            Utilities.Win32.Kernel32.GetNativeSystemInfo(ref systemInfo);
            string downloadUrl;
            string fileMd5;
            switch (systemInfo.wProcessorArchitecture)
            {
                case 5://ARM
                case 12://ARM64
                    fileMd5 = "A3050B0A85D22520B33C81A1C2649B01";
                    downloadUrl = "https://downloads.example/webview2_env/webview2_arm64.zip";
                    break;
                case 9://x64
                    fileMd5 = "80ADACEAACA8C61378FDFEBDC49E0492";
                    downloadUrl = "https://downloads.example/webview2_env/webview2_x64.zip";
                    break;
                case 0://x86
                    fileMd5 = "D9BB4A4FDC4C0DE5FDD9A44170D081B7";
                    downloadUrl = "https://downloads.example/webview2_env/webview2_x86.zip";
                    break;
                default:
                    Trace.TraceInformation($"unknown processor architecture: {systemInfo.wProcessorArchitecture}");
                    return;
            }
            bool canRetry = true;
            string webView2Path = ApplicationTool.GetWebView2Path();
            string flagFile = Path.Combine(webView2Path, "install_success.flag");
            // Both the folder and the flag file must exist. The flag is written only after a
            // successful extraction, so a partly extracted folder without it is redone.
            if (Directory.Exists(webView2Path) && File.Exists(flagFile))
            {
                if (!ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.CAppConfig, CSecondNodeKey.IsNeedShowNewUserGuide))
                {
                    ConfigTool.Instance.SetValueOfSecondNode(CRootKey.CAppConfig, CSecondNodeKey.IsNeedShowNewUserGuide, true);
                }
                return;
            }
            string zipFile;
            // At most two checksum attempts. The first pass may reuse a zip left from an earlier
            // run. On a mismatch the file is deleted and, with canRetry still true, the loop
            // downloads again. A second mismatch deletes the file and gives up.
            while (true)
            {
                zipFile = Path.Combine(ApplicationTool.GetCloudLoginPath(), "source.zip");
                // The download result is judged only by whether the file exists afterwards.
                if (!File.Exists(zipFile))
                {
                    new Core.Downloader.Business.Downloader().Download(downloadUrl, zipFile);
                }
                if (!File.Exists(zipFile))
                {
                    Trace.TraceInformation("download webview2 file failed");
                    return;
                }
                // Case-insensitive compare, so upper- and lower-case hex digests both match.
                if (FileTool.GetFileMD5(zipFile).Equals(fileMd5, StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }
                FileTool.DeleteFile(zipFile, null);
                if (!canRetry)
                {
                    Trace.TraceInformation("webview2 file md5 mismatch");
                    return;
                }
                canRetry = false;
            }
            // A non-zero result from the extractor is failure; the guide flag is set false so the
            // guide waits for a later successful run.
            if (ZipClass.UnMakeZipFolder(zipFile, "", webView2Path, "") != 0)
            {
                Trace.TraceInformation("extract webview2 failed");
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.CAppConfig, CSecondNodeKey.IsNeedShowNewUserGuide, false);
                return;
            }
            // The flag file is the last step, so its presence proves extraction finished.
            File.WriteAllText(flagFile, "success");
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.CAppConfig, CSecondNodeKey.IsNeedShowNewUserGuide, true);
            Trace.TraceInformation("init webview2 successed");
        }

        /// <summary>
        /// Shows the credit tip on the UI thread. Hover-stay keeps it from auto-hiding, and the
        /// close button is the way to dismiss it.
        /// </summary>
        private void OnUserCredit(messageModel model)
        {
            Utilities.ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
            {
                Utilities.UI.AttachBehavior.AutoHiddenAttachBehavior.SetHoverStay(B_Tip, true);
                CloseTip.Visibility = Visibility.Visible;
                // The plain text is cleared because the coloured block in CC_Tip replaces it.
                TB_Tip.Text = null;
                CC_Tip.Content = UITool.CreateColorTextBlock(GetResourceStringValue("NewUser_AICredits_Title"), GetResourceBrushValue("Brush_Foreground_F5"), GetResourceBrushValue("Brush_Foreground_Notive_Recording"), "{0}", GetResourceStringValue("NewUser_AICredits_Number"), 700);
                TB_Icon.Source = Resource.Utilities.ResourceManager.GetResourceImageValue("IMG_Tips_Fireworks");
                B_Tip.Visibility = Visibility.Visible;
            });
        }

        private void Winbar_ShowActive(bool obj)
        {
            // Each time the title bar reports it is active, the upgrade and invite checks run
            // again; their own guards keep each window to one showing.
            ShowUpdate();
        }
        //BT 屏保开启
        private void BTCheckTaskBar()
        {
            // Runs on a worker thread so restoring the taskbar does not block loading.
            FunctionInvoke.InvokeByThread(() =>
            {
                AllaZo.Uitilities.WindowCache.ShowAllTaskBar();
            });
        }
        //更改服务器地址后，重置登陆方式
        internal void SetService()
        {
            // The title bar resets its login mode, then any pending shell command runs again
            // against the new service.
            Winbar.SetService();
            CheckCommand();
        }
        /// <summary>
        /// 根据命令执行相应的操作
        /// </summary>
        private async void CheckCommand()
        {
            // Only an "import" command is acted on, after a 500 ms delay; a missing "url" key
            // opens the import window with an empty path. A null or empty command dictionary does
            // nothing.
            if (_firstCommand != null && _firstCommand.Any())
            {
                await Task.Delay(500);
                if (_firstCommand.ContainsKey("command") && "import".Equals(_firstCommand["command"]))
                {
                    string url = "";
                    if (_firstCommand.ContainsKey("url"))
                    {
                        url = _firstCommand["url"].ToString();
                    }
                    CallImport(url);
                }
            }
        }

        #region 点击事件
        /// <summary>
        /// 装载菜单
        /// </summary>
        private void LoadMenu()
        {
            // Same key-to-item mapping as Instance_EventHotKeyChanged; this fills the labels once
            // at startup, and the event keeps them current afterwards.
            HKModel open = Service.HotKeyRegister.HKService.Instance.GetHotKey(HotKeyEnum.HomeOpen);
            MenuOpen.ShortcutKey = open == null ? "" : open.ToString();
            HKModel full = Service.HotKeyRegister.HKService.Instance.GetHotKey(HotKeyEnum.HomeFull);
            Menu_Full.ShortcutKey = full == null ? "" : full.ToString();
            HKModel custom = Service.HotKeyRegister.HKService.Instance.GetHotKey(HotKeyEnum.HomeCustom);
            Menu_Custeom.ShortcutKey = custom == null ? "" : custom.ToString();
            HKModel windows = Service.HotKeyRegister.HKService.Instance.GetHotKey(HotKeyEnum.HomeWindow);
            Menu_Window.ShortcutKey = windows == null ? "" : windows.ToString();
            HKModel device = Service.HotKeyRegister.HKService.Instance.GetHotKey(HotKeyEnum.HomeDevice);
            Menu_Device.ShortcutKey = device == null ? "" : device.ToString();
            HKModel pause = Service.HotKeyRegister.HKService.Instance.GetHotKey(HotKeyEnum.RecordingPause);
            Menu_Pause.ShortcutKey = pause == null ? "" : pause.ToString();
            Menu_Resume.ShortcutKey = pause == null ? "" : pause.ToString();
            HKModel stop = Service.HotKeyRegister.HKService.Instance.GetHotKey(HotKeyEnum.RecordingStop);
            Menu_Stop.ShortcutKey = stop == null ? "" : stop.ToString();
        }
        internal void SetGuideStateOpen(bool subTarce = false)
        {
            // Already open means nothing to do, so repeated state changes do not re-trace the
            // banner.
            if (GuideStep1Popup.IsOpen)
                return;

            // Opens step 1 only while it has not been shown and the guide is enabled. IsShowGuide
            // makes WndProc mark system commands as handled while the guide is open.
            if (!ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.CGuideLogistics, CSecondNodeKey.isShowGuide_1) && ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.CGuideLogistics, CSecondNodeKey.isShowGuide))
            {
                if (subTarce)
                    _gA4.Tracing("Banner", "Banner_Welcome_Show", "Way:Recording_mode", false, "");
                IsShowGuide = true;
                GuideStep1Popup.IsOpen = true;
            }
        }
        /// <summary>
        /// Swaps the checked state from the previous camera to the new one. The constant entry
        /// checks the toggle and clears the camera failure bit. An undetected entry disables both
        /// controls. The chosen id is persisted, and CustomWindow_Activated compares against it.
        /// </summary>
        private void CB_Camera_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            if (combobox.SelectedItem == null)
            {
                return;
            }
            CameraModel temp = combobox.SelectedItem as CameraModel;
            if (DeviceData.SelectedCamera != null && DeviceData.SelectedCamera != temp)
                DeviceData.SelectedCamera.SetChecked(false);
            temp.SetChecked(true);

            if (temp.IsConstant)
            {
                IMG_Camara.IsChecked = true;
                DeviceManager.Instance.OpenFailedType &= ~DeviceEnum.Camera;
            }
            else
            {
                IMG_Camara.IsChecked = false;
            }
            IMG_Camara.IsEnabled = !temp.IsNoDetected;
            CB_Camera.IsEnabled = !temp.IsNoDetected;
            lastAudioIndex = DeviceData.AudioModes.IndexOf(DeviceData.SelectedAudio);
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.DeviceSetting, CSecondNodeKey.CameraId, temp.ID);
        }
        private void IMG_Camara_Click(object sender, RoutedEventArgs e)
        {
            // The click has already flipped IsChecked. Checked means switch to the constant entry
            // after saving the current index; unchecked means restore the saved camera, or the
            // first real camera when the saved one was constant.
            bool? isChecked = IMG_Camara.IsChecked;
            if (isChecked == true)
            {
                CameraModel no_video = DeviceData.Cameras.FirstOrDefault(J => J.IsConstant == true);
                lastCameraIndex = DeviceData.Cameras.IndexOf(DeviceData.SelectedCamera);
                if (DeviceData.SelectedCamera != null && DeviceData.SelectedCamera != no_video)
                    DeviceData.SelectedCamera.SetChecked(false);
                no_video.SetChecked(true);
            }
            else
            {
                CameraModel old_temp = DeviceData.Cameras[lastCameraIndex];
                if (old_temp.IsConstant)
                    old_temp = DeviceData.Cameras.FirstOrDefault(j => j.IsConstant == false);
                if (DeviceData.SelectedCamera != null && DeviceData.SelectedCamera != old_temp)
                    DeviceData.SelectedCamera.SetChecked(false);
                old_temp.SetChecked(true);
            }
        }
        /// <summary>
        /// The constant entry closes the microphone and clears the failure bit. A real entry opens
        /// the device only while the window is shown and no recording is running, and the result
        /// sets or clears the failure bit. The id is persisted and the index remembered for
        /// IMG_Microphone_Click.
        /// </summary>
        private async void CB_Microphone_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            AudioModeModel temp = combobox.SelectedItem as AudioModeModel;

            if (temp == null)
                return;
            // Tells the device view model whether the microphone is off before the device is
            // opened or closed.
            DeviceData.isStopMicrophone = temp.IsConstant;
            //先回0区别插拔
            PB_Microphone.Value = -1.2;
            if (temp.IsConstant)
            {
                DeviceData.MicSwitchChecked = true;
                await multiMedia.CloseMicrophone();
                DeviceManager.Instance.OpenFailedType = DeviceManager.Instance.OpenFailedType & ~DeviceEnum.Microphone;
            }
            else
            {
                DeviceData.MicSwitchChecked = false;
                // A missing record window or tool counts as not recording, so the microphone
                // opens.
                if (isShown && _recordWindow?.RecordTool?.Recording != true)
                {
                    if (!await multiMedia.OpenMicrophone(temp.ID))
                    {
                        DeviceManager.Instance.OpenFailedType |= DeviceEnum.Microphone;
                    }
                    else
                    {
                        DeviceManager.Instance.OpenFailedType = DeviceManager.Instance.OpenFailedType & ~DeviceEnum.Microphone;
                    }
                }
            }
            IMG_Microphone.IsEnabled = !temp.IsNoDetected;
            CB_Microphone.IsEnabled = !temp.IsNoDetected;
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.DeviceSetting, CSecondNodeKey.MicphoneId, temp.ID);
            lastMicrophoneIndex = CB_Microphone.SelectedIndex;
        }

        /// <summary>
        /// Works only through SelectedIndex, so CB_Microphone_SelectionChanged does all the device
        /// opening and closing.
        /// </summary>
        private void IMG_Microphone_Click(object sender, RoutedEventArgs e)
        {
            bool? isChecked = IMG_Microphone.IsChecked;
            if (isChecked == true)
            {
                AudioModeModel no_video = DeviceData.MicrophoneModes.FirstOrDefault(J => J.IsConstant == true);
                lastMicrophoneIndex = CB_Microphone.SelectedIndex;
                CB_Microphone.SelectedIndex = DeviceData.MicrophoneModes.IndexOf(no_video);
            }
            else
            {
                // The saved index points at the previous real device; a constant entry there falls
                // back to the first real microphone.
                AudioModeModel old_temp = DeviceData.MicrophoneModes[lastMicrophoneIndex];
                if (old_temp.IsConstant)
                    old_temp = DeviceData.MicrophoneModes.FirstOrDefault(j => j.IsConstant == false);
                CB_Microphone.SelectedIndex = DeviceData.MicrophoneModes.IndexOf(old_temp);
            }
        }
        /// <summary>
        /// Only updates the toggle and the enabled state; the audio device itself is not opened
        /// here.
        /// </summary>
        private void CB_Audio_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            AudioModeModel temp = combobox.SelectedItem as AudioModeModel;
            if (temp == null)
            {
                return;
            }
            // Matches the microphone handler: the level bar is reset before the new source
            // reports.
            PB_Audio.Value = -1.2;
            if (temp.IsConstant)
            {
                IMG_Audio.IsChecked = true;
            }
            else
            {
                IMG_Audio.IsChecked = false;
            }
            IMG_Audio.IsEnabled = !temp.IsNoDetected;
            CB_Audio.IsEnabled = !temp.IsNoDetected;
            lastAudioIndex = DeviceData.AudioModes.IndexOf(DeviceData.SelectedAudio);
        }
        /// <summary>
        /// Closes the app popup first. Checked switches to the constant entry after saving the
        /// current index; unchecked restores the saved entry, or the first real one when the saved
        /// entry is constant.
        /// </summary>
        private void IMG_Audio_Click(object sender, RoutedEventArgs e)
        {
            CloseSystemAudioPopup();
            bool? isChecked = IMG_Audio.IsChecked;
            if (isChecked == true)
            {
                AudioModeModel no_video = DeviceData.AudioModes.FirstOrDefault(J => J.IsConstant == true);
                lastAudioIndex = DeviceData.AudioModes.IndexOf(DeviceData.SelectedAudio);
                if (DeviceData.SelectedAudio != null && DeviceData.SelectedAudio != no_video)
                    DeviceData.SelectedAudio.SetChecked(false);
                no_video.SetChecked(true);
            }
            else
            {
                AudioModeModel temp = DeviceData.AudioModes[lastAudioIndex];
                if (temp.IsConstant)
                    temp = DeviceData.AudioModes.FirstOrDefault(j => j.IsConstant == false);
                if (DeviceData.SelectedAudio != null && DeviceData.SelectedAudio != temp)
                    DeviceData.SelectedAudio.SetChecked(false);
                temp.SetChecked(true);
            }
        }
        /// <summary>
        /// The source tag is "Top" for menu items, with a trace, "Open" for buttons, and "Hotkey"
        /// otherwise; StartNew passes menu items, so tray starts count as "Top". The disk check and
        /// InHome gate the launch. In this mode the record window is shown before the main window
        /// hides.
        /// </summary>
        private void B_Full_Click(object sender, RoutedEventArgs? e)
        {
            string from = "Hotkey";
            if (sender is MenuItem)
            {
                _gA4.Tracing("Top", "Top_Menu", "Action:{0}".Format("Full"));
                from = "Top";
            }
            else if (sender is Button)
            {
                from = "Open";
            }
            if (!CheckDisk())
                return;
            if (!InHome)
                return;

            // Leaving home first blocks mode hotkeys until RecordWindow_Closed sets it back.
            InHome = false;
            Winbar.IsHome = false;
            // The main window was hidden with the microphone released, so it is reopened for the
            // recording.
            if (!isShown)
            {
                isShown = true;
                RestoreMicphone();
            }
            Winbar.SetShowInterError(false);
            // Status 2 collapses all tray items except Open while the record window is up.
            UpdateTaskbarMenu(2);
            SetStep1StateClose();
            _recordWindow = new RecordWindow(RecordType.FullScreen, from);
            _recordWindow.DataContext = Data;
            Data.FlootTipVisibility = Visibility.Collapsed;
            _recordWindow.Closing += _recordWindow_Closing;
            _recordWindow.Closed += RecordWindow_Closed;
            _recordWindow.Topmost = true;
            _recordWindow.Show();
            ShowDialogHelper.AddHwndToForceEnableList(_recordWindow, _recordWindow.Handle);
            Data.NoticeParen(_recordWindow);
            Hide();
        }
        /// <summary>
        /// A work folder with more than 5 GiB free (5368709120 = 5 × 1024³) passes at once. Below
        /// that, the floor is 200 MiB, or 1 GiB on the system drive; under the floor an error
        /// dialog refuses. Between floor and 5 GiB, the user confirms. Example: 800 MiB free on the
        /// system drive is refused; elsewhere it asks. With no work folder set, it goes straight to
        /// the confirm dialog.
        /// </summary>
        private bool CheckDisk()
        {
            var path = ConfigTool.Instance.GetValueOfNode<string>(CRootKey.BaseSetting, CSecondNodeKey.WorkPlace);
            if (!string.IsNullOrEmpty(path))
            {
                var diskSpace = DiskTool.GetDiskFreeSpace(path);
                if (diskSpace > 5368709120)
                    return true;
                var standardSpace = (long)200 * 1024 * 1024;
                if (DiskTool.IsSystemDriveAdvanced(path))
                {
                    standardSpace = (long)1024 * 1024 * 1024;
                }
                if (diskSpace < standardSpace)//保存路径小于200MB
                {
                    ModuleBase.OpenConfirm(Resource.Utilities.ResourceManager.GetResourceValue("Alert_NoEnough_Space_To_Record_Title"), Resource.Utilities.ResourceManager.GetResourceValue("Alert_NoEnough_Space_To_BeginRecord_Tip"), DialogWindowButtonType.Confirm, "", "", null);
                    return false;
                }
            }
            // 修复最小化时闪烁问题 - 先恢复窗口再显示对话框
            if (WindowState == WindowState.Minimized)
            {
                // The window leaves the minimised state before the dialog so the dialog does not
                // open over a minimised owner.
                WindowState = WindowState.Normal;
            }

            // Turning Topmost on and off raises the window in front of others without leaving it
            // top-most.
            Topmost = true;
            Topmost = false;
            Activate();
            Focus();

            // Only an explicit Continue returns true; cancel or closing the dialog refuses the
            // recording.
            if (ModuleBase.OpenConfirm(Resource.Utilities.ResourceManager.GetResourceValue("Alert_NoEnough_Space_To_Record_Title"), Resource.Utilities.ResourceManager.GetResourceValue("Alert_NoEnough_Space_To_Record_Tip"), DialogWindowButtonType.ConfirmCancel, Resource.Utilities.ResourceManager.GetResourceValue("Alert_Button_Continue"), Resource.Utilities.ResourceManager.GetResourceValue("Button_Cancel"), null) == true)
                return true;
            return false;
        }
        /// <summary>
        /// Same flow as full screen, except the main window hides before the record window is
        /// created and shown.
        /// </summary>
        private void B_Custom_Click(object sender, RoutedEventArgs? e)
        {
            string from = "Hotkey";
            if (sender is MenuItem)
            {
                _gA4.Tracing("Top", "Top_Menu", "Action:{0}".Format("Custom"));
                from = "Top";
            }
            else if (sender is Button)
            {
                from = "Open";
            }
            if (!CheckDisk())
                return;
            if (!InHome)
                return;
            if (!isShown)
            {
                isShown = true;
                RestoreMicphone();
            }
            InHome = false;
            Winbar.IsHome = false;
            Winbar.SetShowInterError(false);
            UpdateTaskbarMenu(2);
            SetStep1StateClose();
            Hide();
            _recordWindow = new RecordWindow(RecordType.Custom, from);
            _recordWindow.DataContext = Data;
            Data.FlootTipVisibility = Visibility.Collapsed;
            _recordWindow.Closing += _recordWindow_Closing;
            _recordWindow.Closed += RecordWindow_Closed;
            _recordWindow.Topmost = true;
            _recordWindow.Show();
            ShowDialogHelper.AddHwndToForceEnableList(_recordWindow, _recordWindow.Handle);
            Data.NoticeParen(_recordWindow);
        }
        /// <summary>
        /// Same flow as custom, with window capture mode; the Closing handler is attached before
        /// the data context.
        /// </summary>
        private void B_Window_Click(object sender, RoutedEventArgs? e)
        {
            string from = "Hotkey";
            if (sender is MenuItem)
            {
                _gA4.Tracing("Top", "Top_Menu", "Action:{0}".Format("Window"));
                from = "Top";
            }
            else if (sender is Button)
            {
                from = "Open";
            }
            if (!CheckDisk())
                return;
            if (!InHome)
                return;
            if (!isShown)
            {
                isShown = true;
                RestoreMicphone();
            }
            InHome = false;
            Winbar.IsHome = false;
            Winbar.SetShowInterError(false);
            UpdateTaskbarMenu(2);
            SetStep1StateClose();
            Hide();
            _recordWindow = new RecordWindow(RecordType.Windows, from);
            _recordWindow.Closing += _recordWindow_Closing;
            _recordWindow.DataContext = Data;
            Data.FlootTipVisibility = Visibility.Collapsed;
            _recordWindow.Closed += RecordWindow_Closed;
            _recordWindow.Topmost = true;
            _recordWindow.Show();
            ShowDialogHelper.AddHwndToForceEnableList(_recordWindow, _recordWindow.Handle);
            Data.NoticeParen(_recordWindow);
        }
        /// <summary>
        /// Device mode opens RecordDeviceWindow centred on the screen. Only its Closed event is
        /// handled, which returns to home; the device view model is told about the window after it
        /// is shown.
        /// </summary>
        private void B_Device_Click(object sender, RoutedEventArgs? e)
        {
            string from = "Hotkey";
            if (sender is MenuItem)
            {
                _gA4.Tracing("Top", "Top_Menu", "Action:{0}".Format("Device"));
                from = "Top";
            }
            else if (sender is Button)
            {
                from = "Open";
            }
            if (!CheckDisk())
                return;
            if (!InHome)
                return;

            if (!isShown)
            {
                isShown = true;
                RestoreMicphone();
            }
            InHome = false;
            Winbar.SetShowInterError(false);
            UpdateTaskbarMenu(2);
            SetStep1StateClose();
            Hide();
            _deviceWindow = new AllaZo.View.Windows.Device.RecordDeviceWindow(from);
            _deviceWindow.Closed += RecordWindow_Closed;
            _deviceWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            _deviceWindow.Show();
            DeviceData.NoticeRecordDeviceWindow(_deviceWindow);

        }
        /// <summary>
        /// Detaches the record window from the view model and hides the floating tip while the
        /// window closes.
        /// </summary>
        private void _recordWindow_Closing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            Data.NoticeParen(null);
            Data.FlootTipVisibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Shared by both recording windows; once home, mode hotkeys and launchers work again.
        /// </summary>
        private void RecordWindow_Closed(object? sender, EventArgs e)
        {
            InHome = true;
            Winbar.IsHome = true;
        }
        private void SetStep1StateClose()
        {
            // Closing step 1 also persists the guide as off, so it does not reappear on later
            // state changes.
            if (IsShowGuide)
            {
                GuideStep1Popup.IsOpen = false;
                IsShowGuide = false;
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.CGuideLogistics, CSecondNodeKey.isShowGuide, false);
            }
        }
        /// <summary>
        /// True while no recording window is open; launchers and mode hotkeys check it before
        /// starting.
        /// </summary>
        private bool InHome = true;
        internal int Showfrom = 3;//1是开启 2是Top 3是HotKey -1是通知 0 上一次启动形式

        /// <summary>
        /// The inter-process manager sees every message first and ends processing when it handles
        /// one; its exceptions are swallowed. System commands are then filtered by guide and
        /// operability. The custom message publishes an event. Messages that GetMessage decodes are
        /// marked handled only while the window is operable.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam,
            IntPtr lParam, ref bool handled)
        {
            try
            {
                var m = Project.Structure.SPrism.ServiceLocator.GetInstance<VidHacker_Common.Utilities.InterProcessCommunicate.IDataSyncIPCManager>();
                if (m.HandleMessage(Handle.ToInt32(), msg, lParam, wParam))
                {
                    return IntPtr.Zero;
                }
            }
            catch
            {

            }
            if (msg == WM_SYSCOMMAND)
            {

                // While the guide is open every system command is marked handled, which blocks
                // minimise and maximise from the title menu.
                if (IsShowGuide)
                {
                    handled = true;
                }

                //禁止还原
                if (wParam.ToInt64() == SC_RESTORE)
                {
                    if (!isCanOparateWindow)
                    {
                        // A full error bar on the taskbar button signals the refusal; a worker
                        // waits 4 s and clears the state on the UI thread.
                        TaskbarItemInfo taskbarItemInfo = new TaskbarItemInfo();
                        taskbarItemInfo.ProgressState = TaskbarItemProgressState.Error;
                        taskbarItemInfo.ProgressValue = 1;
                        TaskbarItemInfo = taskbarItemInfo;
                        FunctionInvoke.InvokeByThread(() =>
                        {
                            System.Threading.Thread.Sleep(4000);
                            Utilities.ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
                            {
                                TaskbarItemInfo.ProgressState = TaskbarItemProgressState.None;
                            });
                        });
                    }
                    // This assignment replaces the guide's value, so with the window operable
                    // restore still goes through while the guide is open.
                    handled = !isCanOparateWindow;
                }

                //禁止关闭
                if (wParam.ToInt64() == SC_CLOSE)
                {
                    if (!isCanOparateWindow)
                    {
                        TaskbarItemInfo taskbarItemInfo = new TaskbarItemInfo();
                        taskbarItemInfo.ProgressState = TaskbarItemProgressState.Error;
                        taskbarItemInfo.ProgressValue = 1;
                        TaskbarItemInfo = taskbarItemInfo;
                        FunctionInvoke.InvokeByThread(() =>
                        {
                            System.Threading.Thread.Sleep(4000);
                            Utilities.ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
                            {
                                TaskbarItemInfo.ProgressState = TaskbarItemProgressState.None;
                            });
                        });
                    }
                    // Same replacement as for restore: close is blocked only while the window is
                    // not operable.
                    handled = !isCanOparateWindow;
                }
            }
            var message = Utilities.Win32.Win32API.GetMessage(msg, lParam);
            if (msg != Utilities.Win32.Win32API.WM_COPYDATA && msg == changeDatas)
            {
                EventTool.GetEvent<EventQuestionStateChange>().Publish();
            }
            // Decoded messages are consumed only while the window is operable; otherwise they keep
            // the handled value set above.
            if (message != null && isCanOparateWindow)
            {
                handled = true;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// 隐藏Window但是继续监听录屏
        /// </summary>
        internal void ShowHidden()
        {
            // Parks the window at x = -10000 and out of the taskbar, then shows and hides it so
            // the window is created and keeps receiving messages while invisible.
            // InitialWindowPosition uses the -10000 value to spot a parked window.
            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = -10000;
            ShowInTaskbar = false;
            isShown = false;
            Show();
            Hide();
        }
        internal void InitialWindowPosition()
        {
            // Only a parked window is re-centred on the primary screen. Example: a 1920×1080
            // screen and an 800×600 window give Left 560 and Top 240.
            if (Left == -10000) //1. 初始化位置
            {
                double screenWidth = SystemParameters.PrimaryScreenWidth;
                double screenHeight = SystemParameters.PrimaryScreenHeight;
                Left = (screenWidth - Width) / 2;
                Top = (screenHeight - Height) / 2;
            }
        }
        /// <summary>
        /// Each activation resyncs the camera and microphone with the persisted ids, falling back
        /// to the first entry when an id no longer exists. It also hides the camera preview,
        /// refreshes app audio after a deactivation, and reinitialises the questionnaire.
        /// </summary>
        private void CustomWindow_Activated(object sender, EventArgs e)
        {
            string CameraID = ConfigTool.Instance.GetValueOfNode<string>(CRootKey.DeviceSetting, CSecondNodeKey.CameraId);
            if (DeviceData.SelectedCamera != null && DeviceData.SelectedCamera.ID != CameraID)
            {
                CameraModel camera_model = DeviceData.Cameras.FirstOrDefault(j => j.ID == CameraID);
                if (camera_model == null)
                    camera_model = DeviceData.Cameras.FirstOrDefault();
                camera_model.SetChecked(true);
            }
            DeviceManager.Instance.HideCamara();
            string MiscrophoneID = ConfigTool.Instance.GetValueOfNode<string>(CRootKey.DeviceSetting, CSecondNodeKey.MicphoneId);
            AudioModeModel val = CB_Microphone.SelectedValue as AudioModeModel;
            if (val != null && val.ID != MiscrophoneID)
            {
                AudioModeModel audio_model = DeviceData.MicrophoneModes.FirstOrDefault(j => j.ID == MiscrophoneID);
                if (audio_model == null)
                    audio_model = DeviceData.MicrophoneModes.FirstOrDefault();
                CB_Microphone.SelectedValue = audio_model;
            }
            if (_deactivated)
            {
                _deactivated = false;
                DeviceData.AddAppAudio();
            }
            Winbar.InitionQuesnarie();
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Devices are released only after load; before that no selection exists to close.
            if (IsLoaded)
            {
                CloseSelectMicphone();
            }
            DeviceManager.Instance.HideCamara();
            // Closing is always cancelled and the window hidden, so the window object survives;
            // MenuExit_Click is the exit path.
            e.Cancel = true;
            GuideStep1Popup.IsOpen = false;
            Visibility = Visibility.Hidden;
            isShown = false;
        }
        private void CheckUpdate()
        {
            // Runs on a task. The dialog opens only when an update exists and is either mandatory
            // or set to notify; it is owned by this window only when the window is shown.
            FunctionInvoke.InvokeByTaskFactory(() =>
            {
                VidHacker_Common.Model.UpdateInfo info = VidHacker_Common.UpdateConfig.AutoUpdate.Instance.QuerySoftwareUpate(true);//强制拿最新的数据,要不然如果检测不到更新，下次继续弹出是否升级
                if (info.MustUpdate || info.IsNotify)
                {
                    if (info.IsHasUpdate)
                    {
                        Utilities.ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
                        {
                            CheckUpdateView updateView = new CheckUpdateView();
                            if (isShown)
                            {
                                updateView.Owner = this;
                                updateView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            }
                            else
                            {
                                updateView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            }
                            CheckUpdateViewModel updateModel = new CheckUpdateViewModel(updateView);
                            updateModel.UpdateData = info;
                            updateView.DataContext = updateModel;
                            ShowDialogHelper.ShowDialogEX(updateView);
                        });
                    }
                }
            });
        }
        #endregion

        #region 菜单
        /// <summary>
        /// Minimising closes the guide popup and hides the camera preview; any other state change
        /// reopens the guide when its settings allow.
        /// </summary>
        private void CustomWindow_StateChanged(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Minimized)
            {
                GuideStep1Popup.IsOpen = false;
                DeviceManager.Instance.HideCamara();
            }
            else
            {
                SetGuideStateOpen();
            }
        }
        /// <summary>
        /// Toggle state for IMG_Audio_MouseDown: true while system audio is switched to the
        /// constant entry.
        /// </summary>
        private bool CloseAudio = false;
        private void MenuOpen_Click(object sender, RoutedEventArgs? e)
        {
            // Only a real click carries event args, so hotkey and tray calls are not traced as
            // menu clicks.
            if (e != null)
                _gA4.Tracing("Top", "Top_Menu", "Action:{0}".Format("Open"));
            // Showfrom becomes 2 for a menu click, 3 for a hotkey with a sender but no args, and
            // -1 for the tray icon's null sender.
            if (sender != null)
            {
                if (e != null)
                    Showfrom = 2;
                else
                    Showfrom = 3;
            }
            else
                Showfrom = -1;

            // While not operable, the window is not shown. During a recording nothing happens.
            // Otherwise, if the record window agrees to exit, the tray menu returns to the home
            // layout. Any device window is closed.
            if (!isCanOparateWindow)
            {
                if ((_cacheTaskbarStatus == (int)TaskbarMode.TaskbarRecordMenu))//录屏状态无法启动
                {
                    return;
                }
                if ((_recordWindow != null && _recordWindow.IfExit()))//恢复到初始状态
                {
                    UpdateTaskbarMenu((int)TaskbarMode.TaskbarHomeMenu);
                }
                _deviceWindow?.Close();
                return;
            }
            // Read before the window is made visible, so it reflects whether the window came back
            // from hiding.
            bool isFromHide = IsLoaded && !IsVisible;

            WindowState = WindowState.Normal;
            ShowInTaskbar = true;
            Visibility = Visibility.Visible;
            //1. 初始化位置 (only a parked window moves)
            InitialWindowPosition();
            // Showing the window counts as shown even before activation, so dialogs opened next
            // take this window as owner.
            isShown = true;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Activate();

            SetGuideStateOpen();

            if (isFromHide)
            {
                //开始采集声音
                RestoreMicphone();
            }
        }
        /// <summary>
        /// Lower-cases first because TextInfo.ToTitleCase leaves all-caps words unchanged. Example:
        /// "hello WORLD" becomes "hello world", then "Hello World"; words are split only on spaces.
        /// </summary>
        private string ToTitleCase(string str)
        {
            // 获取当前文化的 TextInfo 实例  
            System.Globalization.TextInfo textInfo = System.Globalization.CultureInfo.CurrentCulture.TextInfo;

            // 将输入字符串分割成单词数组（按空格分割）  
            var words = str.ToLower().Split(' ');

            // 使用 ToTitleCase 方法格式化每个单词，并将其重新组合成一个完整的字符串  
            return string.Join(" ", words.Select(word => textInfo.ToTitleCase(word)));
        }
        /// <summary>
        /// Reopens the selected microphone unless the constant entry is chosen, and sets or clears
        /// the failure bit from the result. The audio-changed notification is raised in every case.
        /// As async void, callers do not wait for the device to open.
        /// </summary>
        internal async void RestoreMicphone()
        {
            if (!DeviceData.SelectedMicrophone.IsConstant)
            {
                if (await multiMedia.OpenMicrophone(DeviceData.SelectedMicrophone.ID))
                {
                    DeviceManager.Instance.OpenFailedType &= ~DeviceEnum.Microphone;
                }
                else
                {
                    DeviceManager.Instance.OpenFailedType |= DeviceEnum.Microphone;
                }
            }
            DeviceData.OnAudioChanged();
        }
        private void MenuExit_Click(object sender, RoutedEventArgs e)
        {
            // Two state files in the config folder are deleted on exit; any error is ignored so
            // exit continues.
            try
            {
                var projectPathFile = Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), "{8DF67EAC-4341-4D07-87F3-605ASDASD123}.dat");
                if (File.Exists(projectPathFile))
                {
                    File.Delete(projectPathFile);
                }

                var curTimeLog = Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), "{8DF67EAC-4341-4332-87F3-A11B549F78E3}.dat");
                if (File.Exists(curTimeLog))
                {
                    File.Delete(curTimeLog);
                }
            }
            catch (Exception)
            {
            }
            if (sender is MenuItem)
            {
                _gA4.Tracing("Top", "Top_Menu", "Action:{0}".Format("Quit"));
            }
            //退出会上传数据
            _gA4.Tracing("Open_Close", "OOC_Close", "1");
            // Both exit traces are sent before anything is torn down.
            _gA4.Tracing("Action", "AT_Exit_Click", "1");
            Data.CloseAutocue();
            Hide();
            // Passing null to the camera operation, with the autocue and tray icon steps around
            // it, shuts down the window's side resources before the process ends.
            DeviceManager.Instance.Operate_Camera_OpenOrClose(null, null);
            if (NotifyIcon != null)
            {
                NotifyIcon.Dispose();
            }
            //退出录屏时强制退出编辑器
            Process[]? processes = Process.GetProcessesByName("AllaZoEditor");
            // Editor processes are found by name before the sync file is deleted; kill errors are
            // ignored and stop the remaining kills.
            var path = ApplicationTool.GetProjectSyncFile();
            FileTool.DeleteFile(path, null);
            try
            {
                foreach (Process process in processes)
                {
                    process.Kill();
                }
            }
            catch (Exception)
            {

            }
            ProcessTool.KillProcess("Fs_whisper.exe", -1);
            ApplicationTool.ClearCachePath();
            // Shutdown starts the normal exit; the delayed task kills the current process after 3
            // s in case shutdown has not finished.
            Application.Current.Shutdown();
            Task.Run(async () =>
            {
                await Task.Delay(3000);
                ProcessTool.KillProcess(Process.GetCurrentProcess().Id, "");
            });
        }
        private void NotifyIcon_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {

            // The tray icon opens the window only while operable; the click is always marked
            // handled.
            if (this.isCanOparateWindow)
            {
                MenuOpen_Click(null, null);
            }
            e.Handled = true;
        }
        private void Min_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Goes through OnClosing, which cancels and hides the window.
            base.Close();
        }
        /// <summary>
        /// Closes the microphone unless the constant entry is chosen. For system audio, each
        /// checked app capture is closed for app mode, otherwise the speaker. isShown is cleared
        /// only after all awaits; callers do not wait.
        /// </summary>
        internal async void CloseSelectMicphone()
        {
            Trace.TraceInformation("MainWindow Close Select Micphone.");
            if (!DeviceData.SelectedMicrophone.IsConstant)
            {
                await multiMedia.CloseMicrophone();
            }
            Trace.TraceInformation("MainWindow Select Micphone Closed.");
            if (!DeviceData.SelectedAudio.IsConstant)
            {
                Trace.TraceInformation("MainWindow Close Select Audio.");
                if (DeviceData.SelectedAudio.IsApp)
                {
                    Trace.TraceInformation("MainWindow Close Select Apps.");
                    foreach (AppAudioModel item in DeviceData.SelectedAudio.AppModels)
                    {
                        if (item.IsChecked == true)
                        {
                            await multiMedia.CloseApp(item.Pid);
                        }
                    }
                    Trace.TraceInformation("MainWindow Select App Closed.");
                }
                else
                {
                    Trace.TraceInformation("MainWindow Close Select Speaker.");
                    await multiMedia.CloseSpeaker();
                    Trace.TraceInformation("MainWindow Select Speaker Closed.");
                }
            }

            isShown = false;
        }
        private void CustomWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // An old value of false means the window is appearing; only the "Open", "Top" and
            // "HotKey" sources are traced, so tray opens (-1) send nothing.
            if (e.OldValue is bool && !((bool)e.OldValue) == true)//appear
            {
                //1.启动埋点
                if (Showfrom == 0) _gA4.Tracing("Create_Video", "CV_Show", "Way:{0}".Format("Open"));
                else if (Showfrom == 2) _gA4.Tracing("Create_Video", "CV_Show", "Way:{0}".Format("Top"));
                else if (Showfrom == 3) _gA4.Tracing("Create_Video", "CV_Show", "Way:{0}".Format("HotKey"));
            }
            if (IsVisible)
            {
                if (ShowUpgrateV2Flag == 1)
                {
                    ShowUpdate();
                }
                ShowUpgrateV2Flag++;
            }


        }
        public void ShowUpdate()
        {
            // Nothing runs while hidden or when this is not the main module.
            if (!IsVisible || !SoftwareInfo.getInstence().IsMainModule)
                return;
            if (Core.UMS.UMSCenter.Instance.IsVerion1VipUser())
            {
                if (!IsShowUpgrateV2)
                {
                    IsShowUpgrateV2 = true;
                    // A worker waits 100 ms before the UI thread creates the window, so the dialog
                    // opens after the current visibility change.
                    FunctionInvoke.InvokeByThread(() =>
                    {
                        System.Threading.Thread.Sleep(100);
                        Utilities.ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
                        {
                            Get2DiscountWindow window = new Get2DiscountWindow();
                            // The dialog is owned by the application's main window only when that
                            // window is visible.
                            if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
                            {
                                window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                                window.Owner = Application.Current.MainWindow;
                            }
                            else
                            {
                                window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                            }
                            ShowDialogHelper.ShowDialogEX(window);
                        });
                    });
                }
            }
            else
            {
                // The invite-end window needs an invite code and a new user, and shows once per
                // run.
                if (!string.IsNullOrEmpty(SoftwareInfo.InviteCode) && Core.UMS.UMSCenter.IsNewUser_2606 && !IsShowInviteEnd)
                {
                    // 检查是否是新用户2.6版本（新用户时显示新版弹窗）
                    if (Core.UMS.UMSCenter.IsNewUser_2606)
                    {
                        IsShowInviteEnd = true;
                        FunctionInvoke.InvokeByThread(() =>
                        {
                            System.Threading.Thread.Sleep(100);
                            Utilities.ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
                            {
                                // 视频录制2.6新版弹窗
                                NewUserManager.Instance.CheckBeEnd(this, null);
                            });
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Hovering an audio entry opens the app list only when the entry has apps, and anchors it
        /// to the hovered button.
        /// </summary>
        private void OnFirstPopupItemMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is RadioButton radioButton)
            {
                if (radioButton.DataContext is AudioModeModel audioMode)
                {
                    if (audioMode.AppModels == null || audioMode.AppModels.Count == 0)
                    {
                        secondPopup.IsOpen = false;
                        return;
                    }
                    secondPopup.IsOpen = true;
                    secondPopup.PlacementTarget = radioButton;
                }
            }
        }

        private void OnCameraFirstPopupItemMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is RadioButton radioButton)
            {
                if (radioButton.DataContext is AudioModeModel audioMode)
                {
                    if (audioMode.AppModels == null || audioMode.AppModels.Count == 0)
                    {
                        csecondPopup.IsOpen = false;
                        return;
                    }
                    csecondPopup.IsOpen = true;
                    csecondPopup.PlacementTarget = radioButton;
                }
            }
        }
        private void CustomWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // 点击窗口内任何空白处关闭所有弹窗
            CloseAllPopup();

            // Dragging starts only for a left press in the top 40 px and to the left of the title
            // bar, so title bar buttons keep their clicks.
            var point = Winbar.TranslatePoint(new Point(), this);
            Point mouse_p = e.GetPosition(this);
            if (mouse_p.Y <= 40 && mouse_p.X < point.X && e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
        private void MainWindow_Deactivated(object? sender, EventArgs e)
        {
            // The flag makes the next activation refresh the app audio list.
            _deactivated = true;
            CloseAllPopup();
        }
        /// <summary>
        /// Opening the audio list refreshes running apps and closes the camera list so only one is
        /// open.
        /// </summary>
        private void firstPopup_Opened(object? sender, EventArgs e)
        {
            DeviceData.AddAppAudio();
            CloseCameraPopup();
        }
        private bool _deactivated;
        private void IRadioButtonBase_Loaded(object? sender, RoutedEventArgs e)
        {
            // Binds the app popup to an app audio entry as its button loads, so the popup has data
            // before the first hover.
            if (sender is FrameworkElement radioButton)
            {
                if (radioButton.DataContext is AudioModeModel audioMode)
                {
                    if (audioMode.IsApp)
                    {
                        secondPopup.DataContext = audioMode;
                        secondPopup.PlacementTarget = radioButton;
                    }
                }
            }
        }
        /// <summary>
        /// Closes both device lists and their second-level popups.
        /// </summary>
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
        private void ResidentHoverArea_MouseEnter(object? sender, MouseEventArgs e)
        {
            // Keeps the camera second-level popup open while the pointer is over the hover area.
            if (csecondPopup != null)
            {
                csecondPopup.IsOpen = true;
            }
        }
        private async void Popup_MouseLeave(object? sender, MouseEventArgs e)
        {
            // The 150 ms delay gives the pointer time to move between the hover area and the
            // popup; the popup closes only if it is over neither.
            await Task.Delay(150);
            if (ResidentHoverArea.IsMouseOver == false && csecondPopup.IsMouseOver == false)
            {
                csecondPopup.IsOpen = false;
            }
        }
        /// <summary>
        /// Status 1 is the home layout with all mode items. Status 2 leaves only Open. Status 3
        /// shows Pause and Stop, status 4 shows Resume and Stop, and both set the autocue to
        /// recording. Any other value is cached but changes no item.
        /// </summary>
        internal void UpdateTaskbarMenu(int status)
        {
            _cacheTaskbarStatus = status;
            switch (status)
            {
                case 1:
                    {
                        Data._autocue?.SetNoRecording();
                        MenuOpen.Visibility = Visibility.Visible;
                        First_Separator.Visibility = Visibility.Visible;
                        Menu_Full.Visibility = Visibility.Visible;
                        Menu_Custeom.Visibility = Visibility.Visible;
                        Menu_Window.Visibility = Visibility.Visible;
                        Menu_Device.Visibility = Visibility.Visible;
                        Menu_Resume.Visibility = Visibility.Collapsed;
                        Menu_Pause.Visibility = Visibility.Collapsed;
                        Menu_Stop.Visibility = Visibility.Collapsed;
                        Second_Separator.Visibility = Visibility.Visible;
                        MenuOpenHistory.Visibility = Visibility.Visible;
                    }
                    break;
                case 2:
                    {
                        Data._autocue?.SetNoRecording();
                        MenuOpen.Visibility = Visibility.Visible;

                        First_Separator.Visibility = Visibility.Collapsed;
                        Menu_Full.Visibility = Visibility.Collapsed;
                        Menu_Custeom.Visibility = Visibility.Collapsed;
                        Menu_Window.Visibility = Visibility.Collapsed;
                        Menu_Device.Visibility = Visibility.Collapsed;
                        Menu_Resume.Visibility = Visibility.Collapsed;
                        Menu_Pause.Visibility = Visibility.Collapsed;
                        Menu_Stop.Visibility = Visibility.Collapsed;
                        Second_Separator.Visibility = Visibility.Collapsed;
                        MenuOpenHistory.Visibility = Visibility.Collapsed;
                    }
                    break;
                case 3:
                    {
                        Data._autocue?.SetRecording();
                        MenuOpen.Visibility = Visibility.Collapsed;
                        Menu_Full.Visibility = Visibility.Collapsed;
                        First_Separator.Visibility = Visibility.Collapsed;
                        Menu_Custeom.Visibility = Visibility.Collapsed;
                        Menu_Window.Visibility = Visibility.Collapsed;
                        Menu_Device.Visibility = Visibility.Collapsed;
                        Menu_Resume.Visibility = Visibility.Collapsed;
                        Menu_Pause.Visibility = Visibility.Visible;
                        Menu_Stop.Visibility = Visibility.Visible;
                        Second_Separator.Visibility = Visibility.Visible;
                        MenuOpenHistory.Visibility = Visibility.Visible;
                    }
                    break;
                case 4:
                    {
                        Data._autocue?.SetRecording();
                        MenuOpen.Visibility = Visibility.Collapsed;
                        Menu_Full.Visibility = Visibility.Collapsed;
                        First_Separator.Visibility = Visibility.Collapsed;
                        Menu_Custeom.Visibility = Visibility.Collapsed;
                        Menu_Window.Visibility = Visibility.Collapsed;
                        Menu_Device.Visibility = Visibility.Collapsed;
                        Menu_Resume.Visibility = Visibility.Visible;
                        Menu_Pause.Visibility = Visibility.Collapsed;
                        Menu_Stop.Visibility = Visibility.Visible;
                        Second_Separator.Visibility = Visibility.Visible;
                        MenuOpenHistory.Visibility = Visibility.Visible;
                    }
                    break;
                default:
                    break;
            }
        }
        private void MenuRecording_Click(object? sender, RoutedEventArgs e)
        {
        }
        private void MenuPauseRecord_Click(object? sender, RoutedEventArgs e)
        {
            // Menu clicks are traced. The command goes to whichever recording window exists; a
            // null field is skipped.
            if (sender is MenuItem)
            {
                _gA4.Tracing("Top", "Top_Menu", "Action:{0}".Format("Pause"));
            }
            _recordWindow?.Pause();
            _deviceWindow?.Pause();
        }
        private void MenuStopRecord_Click(object? sender, RoutedEventArgs e)
        {
            // Stop is forwarded to both windows when both exist.
            if (sender is MenuItem)
            {
                _gA4.Tracing("Top", "Top_Menu", "Action:{0}".Format("Stop"));
            }
            _recordWindow?.Stop();
            _deviceWindow?.Stop();
        }
        private void MenuResumeRecord_Click(object? sender, RoutedEventArgs e)
        {
            // Resume follows the same forwarding as pause and stop.
            if (sender is MenuItem)
            {
                _gA4.Tracing("Top", "Top_Menu", "Action:{0}".Format("Resume"));
            }
            _recordWindow?.Resume();
            _deviceWindow?.Resume();
        }
        private void MenuOpentheHistory_Click(object? sender, RoutedEventArgs e)
        {
            // Reuses the title bar's history handler with null arguments.
            if (sender is MenuItem)
            {
                _gA4.Tracing("Top", "Top_Menu", "Action:{0}".Format("History"));
            }
            Winbar.B_History_Click(null, null);
        }
        private void MenuQuit_Click(object? sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                _gA4.Tracing("Top", "Top_Menu", "Action:{0}".Format("History"));
            }
        }
        private void tb_file_Checked(object sender, RoutedEventArgs e)
        {
            // The file menu opens from its toggle; File_Menu_Closed unchecks the toggle, so the
            // two stay in step.
            _gA4.Tracing("File", "File_Click", "");
            File_Menu.IsOpen = true;

        }

        private void tb_file_Unchecked(object sender, RoutedEventArgs e)
        {
            File_Menu.IsOpen = false;

        }
        private void File_Menu_Closed(object sender, RoutedEventArgs e)
        {
            tb_file_main.IsChecked = false;
        }
        #endregion
        #region 导入视频
        private void MenuVideoImport_Click(object sender, RoutedEventArgs e)
        {
            // Owner and centring follow isShown, so a hidden main window does not own the dialog.
            VideoImportView window = new VideoImportView()
            {
                Owner = isShown ? this : null,
                WindowStartupLocation = isShown ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
            };
            VideoImportViewModel vm = new VideoImportViewModel(window);
            window.DataContext = vm;
            ShowDialogHelper.ShowDialogEX(window);
        }
        #endregion
        #region popup中输入操作
        private void IRadioButtonBase_Click(object sender, RoutedEventArgs e)
        {
            // A non-app audio entry closes its popup after selection. An app entry marks the click
            // handled so the second-level popup stays open for choosing apps. A camera entry
            // closes the camera popup.
            if (sender is FrameworkElement radioButton)
            {
                if (radioButton.DataContext is AudioModeModel audioMode)
                {
                    if (!audioMode.IsApp)
                    {
                        CloseSystemAudioPopup();
                        return;
                    }
                    e.Handled = true;
                }
                else if (radioButton.DataContext is CameraModel)
                {
                    CloseCameraPopup();
                }
            }

        }
        private void IRadioButtonBase_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement radioButton)
            {
                // App entries swallow the mouse down so pressing them does not select them; apps
                // are picked in the second-level popup.
                if (radioButton.DataContext is AudioModeModel audioMode)
                {
                    if (audioMode.IsApp)
                        e.Handled = true;
                }
            }
        }
        #endregion

        private void CB_DropDownOpened(object? sender, EventArgs e)
        {
            // Opening either drop-down closes all popups first.
            CloseAllPopup();
        }

        #region 添加快捷键处理
        private void IMG_Audio_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The first press saves the current index and switches to the constant entry. The next
            // press restores the saved entry, or the first real one when the saved entry is
            // constant, and unchecks the constant entry. With no saved index (-1), audio stays off
            // and CloseAudio stays true.
            CloseAllPopup();
            if (!CloseAudio)
            {
                CloseAudio = true;
                AudioModeModel constant = DeviceData.AudioModes.FirstOrDefault(J => J.IsConstant == true);
                lastAudioIndex = DeviceData.AudioModes.IndexOf(DeviceData.SelectedAudio);
                DeviceData.SelectedAudio.SetChecked(false, false);
                constant.SetChecked(true);
            }
            else
            {
                if (lastAudioIndex >= 0)
                {
                    CloseAudio = false;
                    AudioModeModel temp = DeviceData.AudioModes[lastAudioIndex];
                    if (temp.IsConstant)
                        temp = DeviceData.AudioModes.FirstOrDefault(j => j.IsConstant == false);
                    else
                    {
                        //至少要保证不能同时选中两个
                        DeviceData.AudioModes.FirstOrDefault(j => j.IsConstant == true).SetChecked(false, false);
                    }
                    temp.SetChecked(true);
                }
            }
            e.Handled = true;
        }
        #endregion

        internal void StartNew(int startMode)//默认是-1
        {
            // BeginInvoke lets other threads call this; it queues the action on the UI dispatcher
            // and returns at once. Mode values 0–3 pass the menu items as senders, so the source
            // is "Top"; -1 opens the window, and any other value does nothing.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (startMode)
                {
                    case -1:
                        MenuOpen_Click(null, null);
                        break;
                    case 0:
                        B_Full_Click(Menu_Full, null);
                        break;
                    case 1:
                        B_Custom_Click(Menu_Custeom, null);
                        break;
                    case 2:
                        B_Window_Click(Menu_Window, null);
                        break;
                    case 3:
                        // The window is activated before device mode opens its window.
                        Activate();
                        B_Device_Click(Menu_Device, null);
                        break;
                    default:
                        break;
                }
            }));
        }
        /// <summary>
        /// shell读取的命令
        /// </summary>
        private Dictionary<string, object> _firstCommand;
        internal void SetCommand(Dictionary<string, object> commandDIc)
        {
            // Stored for CheckCommand, which runs once after loading and again from SetService.
            _firstCommand = commandDIc;
        }

        /// <summary>
        /// 调出导入视频窗口
        /// </summary>
        /// <param name="path"></param>
        internal void CallImport(string path)
        {
            // The import window is top-most and owned by this window only when shown. The path
            // loses every leading and trailing double quote, so "\"clip.mp4\"" becomes clip.mp4;
            // an empty path opens the window without a preset.
            VideoImportView window = new VideoImportView();
            window.Topmost = true;
            if (!isShown)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                window.Owner = this;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            VideoImportViewModel vm = new VideoImportViewModel(window);
            if (!string.IsNullOrEmpty(path))
            {
                path = path.TrimEnd('"').TrimStart('"');
                vm.setUrl(path);
            }
            window.DataContext = vm;
            ShowDialogHelper.ShowDialogEX(window);
        }

        private void record_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Keys typed into a focused text box are ignored so typing cannot trigger the history
            // shortcut.
            TextBox selectTextbox = e.OriginalSource as TextBox;
            if (selectTextbox != null)
            {
                if (selectTextbox.IsFocused)
                {
                    return;
                }
            }

            HKModel openhistoryKeyModel = HKConfig.Instance.ShortcutKeys[HotKeyEnum.HistoryOpen];
            if (openhistoryKeyModel != null)
            {
                // The stored virtual key is converted to a WPF key, and the modifier mask must
                // match exactly; Ctrl+H does not match Ctrl+Shift+H.
                if (KeyInterop.KeyFromVirtualKey((int)openhistoryKeyModel.Key) == e.Key
                &&
                (int)openhistoryKeyModel.KeyModify == (int)Keyboard.Modifiers)
                {
                    MenuOpentheHistory_Click(null, null);
                }
            }
        }

        private void Guide_Skip_Click(object sender, RoutedEventArgs e)
        {
            // Skipping closes step 1 and then marks the remaining guide steps as done.
            SetStep1StateClose();
            //结束引导
            SetCloseAllGuide();
        }
        internal void SetCloseAllGuide()
        {
            // Steps 2 to 5 are turned off, and the guide is recorded as both skipped and
            // completed; only the last write omits the trailing false argument.
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.CGuideLogistics, CSecondNodeKey.isShowGuide_2, false, false);
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.CGuideLogistics, CSecondNodeKey.isShowGuide_3, false, false);
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.CGuideLogistics, CSecondNodeKey.isShowGuide_4, false, false);
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.CGuideLogistics, CSecondNodeKey.isShowGuide_5, false, false);
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.CGuideLogistics, CSecondNodeKey.isGuideSkipped, true, false);
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.CGuideLogistics, CSecondNodeKey.isGuideCompleted, true);
        }

        private void CloseTip_Click(object sender, RoutedEventArgs e)
        {
            // Hides the credit tip shown by OnUserCredit.
            B_Tip.Visibility = Visibility.Collapsed;
        }

        private void IRadioButtonBase_Click_1(object sender, RoutedEventArgs e)
        {
            // Picking a camera entry closes the camera popup.
            CloseCameraPopup();
        }

        private void cfirstPopup_Opened(object? sender, EventArgs e)
        {
            // Opening the camera list closes the audio popup so only one list is open.
            CloseSystemAudioPopup();
        }
    }

   
}
