/*
 * A view model for the device-connection panel. It swaps CurrentView between Android, iOS guide,
 * iOS trust and Apple driver views, and runs the Apple driver install. OnInstallCommand first
 * checks for a driver conflict (flag bit 8) and shows UnInstallLibusb. Otherwise it installs
 * in-process when the process is elevated; if not, it launches the current executable with
 * --install-drivers and reads progress lines back over a named pipe. DriverState, ProgressValue,
 * ProgressTitle and IsBackEnable are written from those background paths and read by the UI and
 * OnBacktoMain. Callers hand in callbacks that OnBacktoMain or the install result invoke.
 */
using Core.Connection;
using Core.Connection.Apple.Driver;
using Core.Connection.Apple.Models;
using Core.GA4Tracing;
using AllaZo.View.Windows.Device;
using Prism.Commands;
using Project.Structure;
using Resource.Utilities;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UI.Controls.Controls;
using VidHacker_Common.ViewModel;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using Utilities.ProcessOperation;
using Utilities.TWeb;

namespace AllaZo.ViewModel.Windows.Device
{
    partial class ConnectionViewModel : ModuleBase
    {
        AllaZo.View.Windows.Device.AndroidView androidView;
        Core.Connection.Apple.Models.AppleDevice appledevice;
        AllaZo.View.Windows.Device.IOSView iosView;
        AllaZo.View.Windows.Device.IOSTrustView iosTrustView;
        AllaZo.View.Windows.Device.AppleDriverView appleDriverView;
        /// <summary>
        /// InitView runs before Control is assigned; Control is later used to find the owner window
        /// for the conflict dialog.
        /// </summary>
        public ConnectionViewModel(UserControl control)
        {
            AndroidCommand = new DelegateCommand(OnAndroidCommand);
            IOSCommand = new DelegateCommand(OnIOSCommand);
            InstallCommand = new DelegateCommand(OnInstallCommand);

            ReInstallCommand = new DelegateCommand(OnReInstallCommand);
            BackToMainCommand = new DelegateCommand(() => { OnBacktoMain(); });

            InitView();
            Control = control;
        }

        /// <summary>
        /// Set to false when an install starts and restored to true when either install path
        /// finishes.
        /// </summary>
        private bool isBackEnable =true;
        public bool IsBackEnable
        {
            get {return isBackEnable; }
            set { SetProperty(ref isBackEnable, value); }
        }
        /// <summary>
        /// param 1 is traced as "Way:Other" and 0 as "Way:Open". Leaving the driver view reports
        /// false to its callback, and leaving the trust view runs its callback once. Setting
        /// CurrentView to null returns to the main selection.
        /// </summary>
        public void OnBacktoMain(int param = 0)
        {
            switch (CurrentView)
            {
                //当显示libusb安装界面时 禁止更改界面
                case AppleDriverView v:
                    // DriverState 1 means an install is running, so back is ignored entirely and
                    // the callback is not invoked.
                    if (DriverState == 1) return;
                    _driverBack?.Invoke(false);
                    break;
                case IOSTrustView v:
                    _onTrustBack?.Invoke();
                    _onTrustBack = null;
                    break;
            }
            // With param 1 the Android and iOS guide views stay open. The trust and driver views
            // were handled above and still close.
            if (param == 1 && (CurrentView is IOSView || CurrentView is AndroidView))
                return;
            _gA4.Tracing("Create_Video", "CV_Device_System_Show", param == 1 ? $"Way:{"Other"}" : $"Way:{"Open"}");
            CurrentView = null;
        }

        public ICommand BackToMainCommand { get; set; }


        private UserControl _currentView;
        public UserControl CurrentView
        {
            get => _currentView;
            set
            {
                SetProperty(ref _currentView, value);
            }
        }

        /// <summary>
        /// 安卓准备
        /// </summary>
        private void ShowAndroiTrust()
        {
            // The Android, iOS guide and trust views are created once and reused on later calls.
            if (androidView == null)
            {
                androidView = new AndroidView();
            }

            _gA4.Tracing("Create_Video", "CV_Device_Guide_Show", $"System:{"Android"}");
            CurrentView = androidView;
        }

        Action _onTrustBack;
        /// <summary>
        /// 苹果设备信任
        /// </summary>
        public void ShowIOSTrust(Action onTrustBack)
        {
            // Kept until the user backs out of the trust view, where it is invoked and cleared.
            _onTrustBack = onTrustBack;
            if (iosTrustView == null)
            {
                iosTrustView = new IOSTrustView();
            }
            CurrentView = iosTrustView;
        }

        /// <summary>
        /// 苹果屏幕镜像准备
        /// </summary>
        public void ShowIOSGuide()
        {
            if (iosView == null)
            {
                iosView = new IOSView();
            }
            _gA4.Tracing("Create_Video", "CV_Device_Guide_Show", $"System:{"iOS"}");
            CurrentView = iosView;
        }

        /// <summary>
        /// Receives true after a successful install, and false when the user backs out of the
        /// driver view while no install is running.
        /// </summary>
        Action<bool> _driverBack;

        /// <summary>
        /// 苹果设备驱动准备
        /// </summary>
        public void ShowIOSDriver(Core.Connection.Apple.Models.AppleDevice flag, Action<bool> driverBack)
        {
            _driverBack = driverBack;
            // A new driver view is built on every call; install results only update the UI while
            // this instance is still CurrentView.
            appleDriverView = new AppleDriverView();
            appledevice = flag;
            // Flag 4 selects the libusb install texts, and any other value the general driver
            // texts. Separately, flag 7 picks the "first" tracing event below.
            if (appledevice.flag == 4)
            {
                DriveTitle = ResourceManager.GetResourceValue("Device_IOS_Install_Libusb");
                DriveContent = ResourceManager.GetResourceValue("Device_IOS_Install_Mirroring_Diver2");
            }
            else
            {
                DriveTitle = ResourceManager.GetResourceValue("Device_IOS_Drive_Title");
                DriveContent = ResourceManager.GetResourceValue("Device_IOS_Drive_Desc");
            }
            CurrentView = appleDriverView;
            if (appledevice.flag == 7)
            {
                _gA4.Tracing("Create_Video", "CV_Device_Driver_First", "");
            }
            else
            {
                _gA4.Tracing("Create_Video", "CV_Device_Driver_Show", "");
            }
        }
        private void OnAndroidCommand()
        {
            ShowAndroiTrust();
        }



        private void OnIOSCommand()
        {
            ShowIOSGuide();
        }

        /// <summary>
        /// Reinstall reruns the whole flow, including the conflict check.
        /// </summary>
        private void OnReInstallCommand()
        {
            OnInstallCommand();
        }

        private async void OnInstallCommand()
        {
            // appledevice must already have been set by ShowIOSDriver; its flag is tested right
            // after this check.
            Core.Connection.DeviceConnection.Instance.CheckAppleDriver(appledevice);

            //libusb冲突
            if ((appledevice.flag & 8) != 0)
            {
                Window a = new UnInstallLibusb();
                a.Owner = Window.GetWindow(Control);
                a.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                a.ShowDialog();
                return;
            }

            appleDriverView?.IButtonBase_Click(null, null);
            // Back stays disabled until the install reports a result.
            IsBackEnable = false;
            ProgressTitle = ResourceManager.GetResourceValue("Device_IOS_Drive_Installing");
            // An elevated process installs on a worker thread; otherwise an elevated helper
            // process does the work and reports back through the pipe.
            if(new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator) )
            {
                FunctionInvoke.InvokeByThread(() =>
                {
                    DriverInstaller.Init(appledevice.flag, false);
                    DriverState = 1;

                    // The progress callback sets ProgressValue straight from the worker thread;
                    // only view transitions are marshalled to the main thread.
                    int ret = DriverInstaller.Start((p) => { ProgressValue = p; }); 

                    // A return of 0 is success and any other value is failure. If the user has
                    // left the driver view, no screen change happens and the callback is not
                    // invoked.
                    if (ret == 0)
                    {
                        DriverState = 0;
                        if (CurrentView == appleDriverView)
                        {
                            FunctionInvoke.InvokeByMainThread(() =>
                            {
                                appleDriverView.SkiptoSuccess();
                                _driverBack?.Invoke(true);
                                _driverBack = null;
                            });
                        }
                            
                    }
                    else
                    {
                        DriverState = 2;
                        if (CurrentView == appleDriverView)
                        {
                            FunctionInvoke.InvokeByMainThread(() =>
                            {
                                appleDriverView.SkiptoFailed();
                            });
                        }
                    }
                    // Back is re-enabled after either result.
                    IsBackEnable = true;
                });
            }
            else
            {
                // The token is passed only to WaitForConnectionAsync, so cancelling stops the wait
                // for a client but not a read that is already running.
                CancellationTokenSource cts = new CancellationTokenSource();

                var pipeTask = Task.Run(async () =>
                {
                    // A server pipe limited to one instance. The helper connects as the client and
                    // writes one status line per stage.
                    using var pipe = new NamedPipeServerStream(
                        DriverInstaller.DriverPipeName,
                        PipeDirection.InOut,
                        1,
                        PipeTransmissionMode.Byte,
                        PipeOptions.Asynchronous);

                    try
                    {
                        await pipe.WaitForConnectionAsync(cts.Token);
                        using StreamReader reader = new StreamReader(pipe);
                        while (true)
                        {
                            // A null line means the helper closed the pipe, which ends the loop.
                            string info = await reader.ReadLineAsync();
                            if (info == null)
                                break;
                            Trace.TraceInformation("Install Drvier Msg:" + info);
                            // The stages map to progress as appleusb 0→33, AMDS 33→66 and libusb0
                            // 66→100, with "ok." and "success!" treated alike. Unrecognised lines
                            // are only traced.
                            switch (info)
                            {
                                case "appleusb start.":
                                    ProgressValue = 0;
                                    break;
                                case "appleusb ok.":
                                case "appleusb success!":
                                    _gA4.Tracing("Create_Video", "CV_Device_Driver_First_Result", $"Result:{"1"}");
                                    ProgressValue = 33;
                                    ProgressTitle = ResourceManager.GetResourceValue("Device_IOS_Drive_Services");
                                    break;
                                case "AMDS start.":
                                    ProgressValue = 33;
                                    ProgressTitle = ResourceManager.GetResourceValue("Device_IOS_Drive_Services");
                                    break;
                                case "AMDS ok.":
                                case "AMDS success!":
                                    ProgressValue = 66;
                                    ProgressTitle = ResourceManager.GetResourceValue("Device_IOS_Drive_Libusb");
                                    break;
                                case "libusb0 start.":
                                    ProgressValue = 66;
                                    ProgressTitle = ResourceManager.GetResourceValue("Device_IOS_Drive_Libusb");
                                    break;
                                case "libusb0 ok.":
                                case "libusb0 success!":
                                    _gA4.Tracing("Create_Video", "CV_Device_Driver_Result", $"Result:{"1"}");
                                    ProgressValue = 100;
                                    // libusb0 is the last stage. Unlike the elevated path, success
                                    // here also clears CurrentView to return to the main
                                    // selection.
                                    if (CurrentView == appleDriverView)
                                    {
                                        FunctionInvoke.InvokeByMainThread(() =>
                                        {
                                            appleDriverView.SkiptoSuccess();
                                            _driverBack?.Invoke(true);
                                            _driverBack = null;
                                            CurrentView = null;
                                        });
                                    }
                                    break;
                                // Only the first and last stages record a failure tracing event.
                                // If the driver view is still shown, the task returns here, so the
                                // finally block runs but DriverState = 0 below is skipped and the
                                // state stays 2. Otherwise reading continues.
                                case "libusb0 failed!":
                                case "AMDS failed!":
                                case "appleusb failed!":
                                    if (info.Equals("appleusb failed!"))
                                    {
                                        _gA4.Tracing("Create_Video", "CV_Device_Driver_First_Result", $"Result:{"0"}");
                                    }
                                    if (info.Equals("libusb0 failed!"))
                                    {
                                        _gA4.Tracing("Create_Video", "CV_Device_Driver_Result", $"Result:{"0"}");
                                    }
                                    if (CurrentView == appleDriverView)
                                    {
                                        DriverState = 2;
                                        FunctionInvoke.InvokeByMainThread(() =>
                                        {
                                            appleDriverView.SkiptoFailed();
                                        });
                                        return;
                                    }
                                    break;
                            }
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // 忽略取消异常
                    }
                    finally
                    {
                        // Runs on normal exit, cancellation, or the early return on failure.
                        IsBackEnable = true;
                    }
                    // Reached after the pipe closes or the wait is cancelled.
                    DriverState = 0;
                });
                // Relaunches the current executable, for example "--install-drivers 4" for flag 4,
                // while the pipe task is already waiting for it to connect.
                if (ProcessTool.RunProgress(Process.GetCurrentProcess().MainModule.FileName, $"--install-drivers {appledevice.flag}", true))
                {
                    DriverState = 1;
                }
                else
                {
                    // If the launch fails, the pending connection wait is cancelled and awaited so
                    // the task ends before the failure screen is shown; its exceptions are
                    // discarded.
                    DriverState = 2;
                    // 取消管道任务
                    cts.Cancel();

                    try
                    {
                        await pipeTask; // 等待管道任务退出
                    }
                    catch { }

                    appleDriverView.SkiptoFailed();
                }
            }
        }


        public ICommand AndroidCommand { get; set; }

        public ICommand InstallCommand { get; set; }
        public ICommand ReInstallCommand { get; set; }

        public ICommand IOSCommand { get; set; }


        /// <summary>
        /// DriveTitle and DriveContent are chosen by ShowIOSDriver from the device flag.
        /// </summary>
        private object driveTitle;

        public object DriveTitle
        {
            get { return driveTitle; }
            set { SetProperty(ref driveTitle, value); }
        }

        private object driveContent;

        public object DriveContent
        {
            get { return driveContent; }
            set { SetProperty(ref driveContent, value); }
        }

        private object supportContent;

        public object SupportContent
        {
            get { return supportContent; }
            set { SetProperty(ref supportContent, value); }
        }

        private object desc1Content;

        public object Desc1Content
        {
            get { return desc1Content; }
            set { SetProperty(ref desc1Content, value); }
        }

        private object desc3Content;

        public object Desc3Content
        {
            get { return desc3Content; }
            set { SetProperty(ref desc3Content, value); }
        }

        /// <summary>
        /// Updated per stage from the pipe task, starting with the installing text set in
        /// OnInstallCommand.
        /// </summary>
        private string _progressTitle;
        public string ProgressTitle
        {
            get => _progressTitle;
            set { SetProperty(ref _progressTitle, value); }
        }

        private double _progressValue;

        public double ProgressValue
        {
            get => _progressValue;
            set { SetProperty(ref _progressValue, value); }
        }

        /// <summary>
        /// The host control; Window.GetWindow on it gives the owner of the conflict dialog.
        /// </summary>
        public UserControl Control { get; }
        /// <summary>
        /// 驱动状态:0正常，1正在运行，2失败
        /// </summary>
        int DriverState;

        /// <summary>
        /// OpenStep1 and OpenStep3 both open the same Android help link from the resources.
        /// </summary>
        private void OpenStep1()
        {
            WebTool.OpenWebPage(ResourceManager.GetResourceValue("Link_DeviceConnect_Help_Android"));
        }
        private void OpenStep3()
        {
            WebTool.OpenWebPage(ResourceManager.GetResourceValue("Link_DeviceConnect_Help_Android"));
        }
        /// <summary>
        /// OpenIOS and OpenAndroid open the per-platform support links named in the resources.
        /// </summary>
        private void OpenIOS()
        {
            WebTool.OpenWebPage(ResourceManager.GetResourceValue("Link_SupportDevice_iOS"));
        }
        private void OpenAndroid()
        {
            WebTool.OpenWebPage(ResourceManager.GetResourceValue("Link_SupportDevice_Android"));
        }
    }
}
