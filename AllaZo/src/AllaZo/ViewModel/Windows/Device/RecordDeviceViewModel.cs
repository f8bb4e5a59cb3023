/*
 * Watches USB-attached Android and Apple devices, keeps them in Devices, and switches the window's
 * content between a loading view, a connection guide and no overlay once video frames arrive.
 * StartMonitor attaches handlers to the singleton connection services, and CloseConnection
 * detaches most of them and disconnects everything, so the two are meant to be called as a pair.
 * Arrival and removal handlers update Devices on the UI thread and may select a device
 * automatically. Assigning SelectedDevice disconnects the previous device and either starts
 * mirroring the new one or shows driver or trust steps for an Apple device. Background loops poll
 * pairing and driver state and reconnect when those steps succeed; a timer later sweeps out Apple
 * devices left marked Pending.
 */
using Core.Connection;
using Core.Connection.Apple.Manager;
using Core.Connection.Apple.Models;
using Core.MD.Render;
using Core.MD.Render.Model;
using Core.MD.Transit;
using Core.MD.Transit.Model;
using Core.MirroringConnection.Connection;
using AllaZo.Models;
using AllaZo.View.Windows.Device;
using Prism.Commands;
using Resource.Utilities;
using Service.Android.Connection;
using Service.Mirroring;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using Utilities.Win32;
using VidHacker_Common.ViewModel;
using ValidationResult = Core.Connection.Apple.Manager.ValidationResult;

namespace AllaZo.ViewModel.Windows.Device
{
    /// <summary>
    /// SetProperty, OpenConfirm, GetResourceStringValue and _gA4 are used here without being
    /// declared in this class.
    /// </summary>
    class RecordDeviceViewModel : ModuleBase
    {
        /// <summary>
        /// Supplies the native handle passed to device monitoring, owns every confirm dialog, and
        /// its isRecodering flag decides whether an unplugged Apple device is disconnected at once
        /// or later.
        /// </summary>
        RecordDeviceWindow window;
        /// <summary>
        /// Reset by ShowLoading and set by the first frame callback, so ShowMonitor runs once per
        /// connection attempt rather than once per frame.
        /// </summary>
        bool _isFirstFrameReceived;

        /// <summary>
        /// Runs once, before the first instance is built. If InitFFmpeg throws here, the type
        /// initializer fails and every later use of this class throws TypeInitializationException.
        /// </summary>
        static RecordDeviceViewModel()
        {
            InitFFmpeg();
            RenderEntry.Instance.InitAsync();
            RenderEntry.Instance.InitPCMPlayer(true);
        }
        private static void InitFFmpeg()
        {
            string ffmpegPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FFmpeg", "Gffmpeg.dll");
            // The directory is registered before LoadLibrary so that Windows can resolve the
            // library's dependent DLLs from the same FFmpeg folder.
            Kernel32.SetDllDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FFmpeg"));
            // LoadLibrary returns a null handle on failure, which reads as 0 here.
            if (Kernel32.LoadLibrary(ffmpegPath) == 0)
            {
                Trace.TraceInformation("Load Gffmpeg.dll failed");
                throw new Exception("Load Gffmpeg.dll failed");
            }
        }

        /// <summary>
        /// Only the command and the language event are wired here; device monitoring does not start
        /// until StartMonitor is called.
        /// </summary>
        public RecordDeviceViewModel(RecordDeviceWindow recordDeviceWindow) {
            window = recordDeviceWindow;
            HowConnectionCommand = new DelegateCommand<object>(OnHowConnection);
            LanguageSwitchTool.Instance.LanguageChangedEvent += Instance_LanguageChangedEvent;
        }

        /// <summary>
        /// Refreshes the localized text on each listed device model after the UI language changes.
        /// </summary>
        private void Instance_LanguageChangedEvent() {
            foreach (var model in Devices) {
                model.UpdateResource();
            }
        }

        /// <summary>
        /// ShowLoading runs first so that the first-frame flag is reset before any handler can
        /// fire. Each call adds another delegate to every event, so calling it twice without
        /// CloseConnection in between would make each handler run twice.
        /// </summary>
        public void StartMonitor()
        {
            ShowLoading();
            // The window handle is read here and passed to MonitorConnection below.
            var handle = window.Handle;
            MirroringCenter.Instance.InitService();
            ConnectCenter.Instance.EventRequestConnect += Instance_EventRequestConnect;
            ConnectCenter.Instance.EventRequestConnection += Instance_EventRequestConnection;

            AndroidConnect.Instance.DeviceConnectingEvent += Instance_DeviceConnectingEvent;
            AndroidConnect.Instance.DeviceConnectedEvent += Instance_DeviceConnectedEvent;
            AndroidConnect.Instance.DeviceDisconnectedEvent += Instance_DeviceDisconnectedEvent;

            // One-shot subscription: the handler detaches itself after the first report, and the
            // Android and Apple connected handlers also detach it if a connection succeeds first.
            AndroidConnect.Instance.FirstCheckDevice += Instance_FirstNoDevice;

            AndroidConnect.Instance.AppleConnectTimeOutEvent += Instance_AppleConnectTimeOutEvent;


            AndroidConnect.Instance.MonitorConnection(handle);


            // The mirroring events are attached only after monitoring has been started.
            AndroidScrcpyConnection.Instance.OnConnected += Instance_OnConnected;
            AndroidScrcpyConnection.Instance.OnFrameCallback += Instance_OnFrameCallback;
            AndroidScrcpyConnection.Instance.OnUnderlyingProcessRestarted += Instance_OnUnderlyingProcessRestarted;

            AppleUSBConnection.Instance.OnConnected += Instance_apple_OnConnected;
            AppleUSBConnection.Instance.OnConnectMsg += Instance_OnConnectMsg;
            AppleUSBConnection.Instance.OnUnderlyingProcessRestarted += Instance_OnUnderlyingProcessRestarted;
        }

        /// <summary>
        /// DisconnectApple runs on the calling thread. The lambda then reads iscurrent after the
        /// out parameter has been set, and removes the device only if it was the active mirror and
        /// is still the selected one.
        /// </summary>
        private void Instance_AppleConnectTimeOutEvent(string uuid)
        {
            bool iscurrent = false;
            MirroringCenter.Instance.DisconnectApple(uuid, out iscurrent);
            FunctionInvoke.InvokeByMainThread(() => {
                if (iscurrent)
                {
                    if (uuid == SelectedDevice?.SerialNumber)
                    {
                        RemoveDevice(iscurrent, uuid);

                    }
                }
            });
        }

        /// <summary>
        /// Detaches itself so that it acts only on the first check; with no device available the
        /// connection guide is shown instead of the loading view.
        /// </summary>
        private void Instance_FirstNoDevice(bool deviceAvailiable) {
            AndroidConnect.Instance.FirstCheckDevice -= Instance_FirstNoDevice;
            if (!deviceAvailiable) {
                ShowConnection();
            }
        }

        /// <summary>
        /// Assigning null and then the same model again makes the SelectedDevice setter disconnect
        /// and then reconnect. _isManualSet is false here, so the null assignment leaves an Apple
        /// model with Pending set to true.
        /// </summary>
        private void Instance_OnUnderlyingProcessRestarted()
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                if (SelectedDevice != null)
                {
                    Trace.TraceInformation("Underlying process restarted, re-establishing connection...");
                    var temp = SelectedDevice;
                    SelectedDevice = null;
                    SelectedDevice = temp;
                }
            });
        }

        /// <summary>
        /// The numeric message types are routed through three branches. Type 20006 or 20000 for the
        /// selected uuid tears the connection down. Type 20007 or 20006 for any other uuid acts on
        /// the selected device, but only while the loading view is shown. Type 20007 for the
        /// selected uuid falls into the first branch and does nothing.
        /// </summary>
        private void Instance_OnConnectMsg(int type, string uuid)
        {
            bool iscurrent = false;
            if (SelectedDevice != null && uuid == SelectedDevice.SerialNumber)
            {
                // Disconnects first and shows the restart dialog only if this device was the
                // active mirror. Clearing SelectedDevice afterwards runs the setter's teardown
                // again for the same serial.
                if (type == 20006 || type == 20000)
                {
                    AndroidConnect.Instance.RemoveAppleConnecting(uuid);
                    MirroringCenter.Instance.DisconnectApple(uuid, out iscurrent);
                    if (iscurrent)
                    {
                        FunctionInvoke.InvokeByMainThread(() =>
                        {
                            OpenConfirm(
                                ResourceManager.GetResourceValue("Alert_Device_iOS_Restart_Title"),
                                ResourceManager.GetResourceValue("Alert_Device_iOS_Restart_Desc"), owner: window, helpTag: "fs_general_tipspage_remindDrawingImage");
                            SelectedDevice = null;
                            ShowConnection();
                        });
                    }
                }

            }
            else if (SelectedDevice != null && type == 20007)
            {
                AndroidConnect.Instance.RemoveAppleConnecting(SelectedDevice.SerialNumber);
                MirroringCenter.Instance.DisconnectApple(SelectedDevice.SerialNumber, out iscurrent);
                if (iscurrent)
                {
                    // For this type the loading-view check comes after the disconnect, so the
                    // device is dropped even when no dialog follows.
                    if (this.CurrentView != this.deviceLoading)
                    {
                        return;
                    }
                    FunctionInvoke.InvokeByMainThread(() => {
                        OpenConfirm(
                            ResourceManager.GetResourceValue("Alert_Device_iOS_Restart_Title"),
                            ResourceManager.GetResourceValue("Alert_Device_iOS_Reboot_Desc"), owner: window, helpTag: "fs_general_tipspage_remindDrawingImage");
                        SelectedDevice = null;
                        ShowConnection();
                    });
                }
            }
            else if (SelectedDevice != null && type == 20006)
            {
                // For this type the loading-view check comes before the disconnect, so nothing is
                // torn down unless the loading view is on screen.
                if (this.CurrentView != this.deviceLoading)
                {
                    return;
                }
                AndroidConnect.Instance.RemoveAppleConnecting(SelectedDevice.SerialNumber);
                MirroringCenter.Instance.DisconnectApple(SelectedDevice.SerialNumber, out iscurrent);
                if (iscurrent)
                {
                    FunctionInvoke.InvokeByMainThread(() => {
                        OpenConfirm(
                            ResourceManager.GetResourceValue("Alert_Device_iOS_Restart_Title"),
                            ResourceManager.GetResourceValue("Alert_Device_iOS_Restart_Desc"), owner: window, helpTag: "fs_general_tipspage_remindDrawingImage");
                        SelectedDevice = null;
                        ShowConnection();
                    });
                }
            }
        }

        /// <summary>
        /// Detaches the handlers that StartMonitor attached, then closes every mirroring session
        /// and the device monitor.
        /// </summary>
        public void CloseConnection() {
            ConnectCenter.Instance.EventRequestConnect -= Instance_EventRequestConnect;
            ConnectCenter.Instance.EventRequestConnection -= Instance_EventRequestConnection;

            AndroidConnect.Instance.DeviceConnectingEvent -= Instance_DeviceConnectingEvent;
            AndroidConnect.Instance.DeviceConnectedEvent -= Instance_DeviceConnectedEvent;
            AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;

            AndroidScrcpyConnection.Instance.OnConnected -= Instance_OnConnected;
            AndroidScrcpyConnection.Instance.OnFrameCallback -= Instance_OnFrameCallback;
            AndroidScrcpyConnection.Instance.OnUnderlyingProcessRestarted -= Instance_OnUnderlyingProcessRestarted;


            AppleUSBConnection.Instance.OnConnected -= Instance_apple_OnConnected;
            AppleUSBConnection.Instance.OnConnectMsg -= Instance_OnConnectMsg;
            AppleUSBConnection.Instance.OnUnderlyingProcessRestarted -= Instance_OnUnderlyingProcessRestarted;

            MirroringCenter.Instance.DisconnectAll();
            AndroidConnect.Instance.CloseConnection();
        }

        /// <summary>
        /// Command handler for the how-to-connect entry. If the command parameter is a ComboBox,
        /// its dropdown is closed. The current selection is cleared, which disconnects the current
        /// device, and the guide is reset to its first page before it is shown.
        /// </summary>
        public void OnHowConnection(object box) {
            ComboBox comboBox = box as ComboBox;
            if (comboBox != null) {
                comboBox.IsDropDownOpen = false;
            }
            if (connectionView == null) {
                connectionView = new ConnectionView();
            }
            SelectedDevice = null;
            connectionView.Data.OnBacktoMain(0);
            CurrentView = connectionView;
        }
        public ICommand HowConnectionCommand { get; set; }

        /// <summary>
        /// A successful Android connection ends the wait for the first device check, so the
        /// no-device guide cannot appear afterwards.
        /// </summary>
        private void Instance_OnConnected()
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                AndroidConnect.Instance.FirstCheckDevice -= Instance_FirstNoDevice;
            });
        }
        /// <summary>
        /// The flag is set before the dispatch, so later frames skip the UI call even if the main
        /// thread has not run ShowMonitor yet.
        /// </summary>
        private void Instance_OnFrameCallback(VideoFreamArgs obj)
        {
            if (!_isFirstFrameReceived)
            {
                _isFirstFrameReceived = true;


                FunctionInvoke.InvokeByMainThread(() => {
                    ShowMonitor();
                });
            }
        }
        /// <summary>
        /// Moves the uuid from the connecting set to the connected set in AndroidConnect, then
        /// removes the overlay so the mirror is visible.
        /// </summary>
        private void Instance_apple_OnConnected(string uuid)
        {
            FunctionInvoke.InvokeByMainThread(() => {
                AndroidConnect.Instance.FirstCheckDevice -= Instance_FirstNoDevice;
                AndroidConnect.Instance.RemoveAppleConnecting(uuid);
                AndroidConnect.Instance.AddAppleConnected(uuid);
                ShowMonitor();
            });
        }


        bool _IsShowTip;
        /// <summary>
        /// Setting it to true also records a tracking event. The callback given to SetProperty
        /// sleeps 3000 ms on a background task and then assigns false through this same setter, so
        /// the tip hides itself.
        /// </summary>
        public bool IsShowTip
        {
            get { return _IsShowTip; }
            set
            {
                if (value)
                {
                    _gA4.Tracing("Create_Video", "CV_Device_Reminder_Show", "1");
                }
                SetProperty(ref _IsShowTip, value, () =>
                {
                    FunctionInvoke.InvokeByTaskFactory(() =>
                    {
                        System.Threading.Thread.Sleep(3000);
                        this.IsShowTip = false;
                    });
                });
            }
        }
        /// <summary>
        /// Starts with the switch tip text from the resources; device arrival replaces it before
        /// the tip is shown.
        /// </summary>
        string _toastMsg = ResourceManager.GetResourceValue("Device_Switch_tip");
        public string ToastMsg
        {
            get { return _toastMsg; }
            set
            {
                this.SetProperty(ref _toastMsg, value, nameof(ToastMsg));
            }
        }
        /// <summary>
        /// The guide and loading views are created on first use and then reused, so their inner
        /// state survives while they are hidden.
        /// </summary>
        ConnectionView connectionView;
        DeviceLoading deviceLoading;
        UserControl _currentView;
        /// <summary>
        /// Null means no overlay, which is the state ShowMonitor sets once video is flowing.
        /// </summary>
        public UserControl CurrentView
        {
            get { return _currentView; }
            set
            {
                this.SetProperty(ref _currentView, value, nameof(CurrentView));
            }
        }

        private void ShowMonitor()
        {
            CurrentView = null;
        }
        /// <summary>
        /// ShowMain resets the guide to its main page each time it is shown; the guide is built
        /// lazily on the main thread.
        /// </summary>
        private void ShowConnection() {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                if (connectionView == null)
                {
                    connectionView = new ConnectionView();
                }
                connectionView.ShowMain();
                CurrentView = connectionView;
            });
        }
        /// <summary>
        /// The first-frame flag is cleared before the dispatch, so a frame that arrives before the
        /// UI switches still triggers ShowMonitor.
        /// </summary>
        private void ShowLoading() {
            _isFirstFrameReceived = false;
            FunctionInvoke.InvokeByMainThread(() =>
            {
                if (deviceLoading == null)
                {
                    deviceLoading = new DeviceLoading();
                }
                CurrentView = deviceLoading;
            });
        }

        AllaZo.Models.DeviceModel _selectedDevice;

        /// <summary>
        /// Prefers the device's own name, then a label based on its type, and returns the generic
        /// label when nothing is selected.
        /// </summary>
        public string GetDeviceName()
        {
            if (SelectedDevice != null)
            {
                if (!string.IsNullOrEmpty(SelectedDevice.DeviceName))
                {
                    return SelectedDevice.DeviceName;
                }
                if (SelectedDevice.DeviceType == DeviceType.Apple)
                {
                    return "iOS device recording";
                }
                else
                {
                    return "Android Device Recording";
                }
            }
            return "Device Recording";
        }
        public ObservableCollection<AllaZo.Models.DeviceModel> Devices {
            get { return _devices; }
            set { this.SetProperty(ref _devices, value, nameof(Devices)); }
        }

        /// <summary>
        /// Approves every connect request by returning true.
        /// </summary>
        private bool Instance_EventRequestConnect(string arg)
        {
            return true;
        }

        private void Instance_EventRequestConnection(MirroringMode obj)
        {
        }
        /// <summary>
        /// Approves every connecting device by returning true.
        /// </summary>
        private bool Instance_DeviceConnectingEvent(MobileDevice arg)
        {
            return true;
        }

        /// <summary>
        /// Handles an arrival by serial number. An existing Pending model, which is a device
        /// dropped while selected, has Pending cleared and the cleanup timer stopped, and is kept
        /// without reselection. An existing non-pending model is replaced by a freshly built one.
        /// </summary>
        private void Instance_DeviceConnectedEvent(MobileDevice obj)
        {
            DeviceModel? existingDevice = Devices.FirstOrDefault(d => d.SerialNumber == obj.SerialNumber);

            if (existingDevice != null)
            {
                if (existingDevice.Pending)
                {
                    existingDevice.Pending = false;
                    if (_pendingTimer != null)
                    {
                        if (_pendingTimer.Enabled)
                        {
                            _pendingTimer.Stop();
                        }

                    }
                    return;
                }
                else
                {
                    Trace.TraceError("oh my god, Duplicate devices!");
                    existingDevice = Devices.FirstOrDefault(c => c.SerialNumber == obj.SerialNumber);

                    if (existingDevice != null)
                    {
                        FunctionInvoke.InvokeByMainThread(() => {
                            Devices.Remove(existingDevice);
                        });
                    }
                }

            }


            // The model is built on the calling thread; only the collection changes are marshalled
            // to the UI thread, where any entry with the same serial is removed again before the
            // add.
            var device = CreateMobileDevice(obj);


            FunctionInvoke.InvokeByMainThread(() => {
                if (device != null)
                {
                    existingDevice = Devices.FirstOrDefault(c => c.SerialNumber == device.SerialNumber);

                    if (existingDevice != null)
                    {
                        Devices.Remove(existingDevice);
                    }

                    Devices.Add(device);
                }
            });
            // With nothing selected, an Android device is selected at once. An Apple device is
            // selected only when its flag is 0 and it is paired; otherwise only the tip is shown.
            // With a device already selected, the switch tip is shown instead.
            if (SelectedDevice == null)
            {
                if (obj.Type == DeviceType.Apple)
                {
                    if (obj is AppleDevice ad)
                    {
                        if (ad.flag != 0 || !ad.PairStatus.DevicePaired)
                        {
                            ToastMsg = GetResourceStringValue("Device_New_Switch");
                            IsShowTip = true;
                        }
                        else
                        {
                            // Set just before the assignment; the setter reads and clears this
                            // flag.
                            _isManualSet = true;
                            SelectedDevice = device;
                        }
                    }


                }
                else
                {
                    _isManualSet = true;
                    SelectedDevice = device;
                }


            }
            else
            {
                ToastMsg = GetResourceStringValue("Device_Switch_tip");
                IsShowTip = true;
            }
        }
        /// <summary>
        /// For Android, everything runs on the UI thread: if the mirror is serving this serial it
        /// is disconnected and the guide is shown, then the model is removed and the selection
        /// cleared if it was this device.
        /// </summary>
        private void Instance_DeviceDisconnectedEvent(MobileDevice obj)
        {
            if (obj.Type == DeviceType.Android)
            {
                string serialNumber = obj.SerialNumber;
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    if (string.Equals(AndroidScrcpyConnection.Instance.DeviceNumber, serialNumber))
                    {
                        MirroringCenter.Instance.DisconnectAndroid();
                        ShowConnection();

                    }
                    var model = Devices.FirstOrDefault(c => c.SerialNumber == serialNumber);
                    Devices.Remove(model);
                    if (SelectedDevice == model)
                    {
                        _isManualSet = true;
                        SelectedDevice = null;
                    }
                });
            }
            else if (obj is AppleDevice ad)
            {
                // Stops the trust polling loop if that loop is watching the unplugged device.
                if (_listenTrust && listenDeivce.SerialNumber == ad.SerialNumber)
                {
                    _listenTrust = false;
                }
                bool iscurrent = false;

                // While the window is recording, the Apple session is left open and the model is
                // remembered for CheckDevice. iscurrent then stays false, so RemoveDevice will not
                // show the guide through that argument.
                if (!window.isRecodering)
                {
                    MirroringCenter.Instance.DisconnectApple(ad.UUID, out iscurrent);
                }
                else
                {
                    DeviceModel? model = Devices.FirstOrDefault(c => c.SerialNumber == ad.SerialNumber);
                    waitDisconnectedDevice = model;
                }

                FunctionInvoke.InvokeByMainThread(() =>
                {
                    // Apple models are looked up by UUID here, because SerialNumber holds the UUID
                    // for those devices throughout this class.
                    string serialNumber = ad.UUID;

                    RemoveDevice(iscurrent, serialNumber);
                });
            }
        }

        /// <summary>
        /// A model that is not Pending is removed at once. A Pending model is kept and the cleanup
        /// timer is started, giving the device a window in which a reconnect clears Pending.
        /// Example: the user switches away from Apple device A, so the setter marks A Pending; A is
        /// then unplugged, stays listed, and is swept once its PendingSeconds exceeds 20.
        /// </summary>
        private void RemoveDevice(bool iscurrent, string serialNumber)
        {
            var model = Devices.FirstOrDefault(c => c.SerialNumber == serialNumber);
            if (model != null)
            {
                if (!model.Pending)
                {
                    Devices.Remove(model);
                }
                else
                {
                    StartDeviceCleanupTimer();

                }

            }
            if (iscurrent)
            {
                ShowConnection();
            }
            // Clearing the selection with _isManualSet true makes the setter reset Pending to
            // false on an Apple model. When no model matched and nothing was selected, null is
            // compared with null, and the setter does nothing.
            if (SelectedDevice == model)
            {
                _isManualSet = true;
                SelectedDevice = null;
            }

            if (SelectedDevice == null)
            {
                ShowConnection();
                // If the guide is showing its iOS page, OnBacktoMain(1) moves it back from that
                // page.
                if (CurrentView is ConnectionView connView)
                {
                    if (connView.Data.CurrentView is IOSView)
                    {
                        connView.Data.OnBacktoMain(1);
                    }
                }

            }
        }
        private System.Timers.Timer _pendingTimer;

        private void StartDeviceCleanupTimer()
        {
            // A System.Timers.Timer fires Elapsed on a thread-pool thread and repeats by default,
            // so CleanupDevices runs every 500 ms until it stops the timer.
            _pendingTimer = new System.Timers.Timer(500); // 设置定时器触发时间为每500毫秒
            _pendingTimer.Elapsed += (sender, e) => CleanupDevices();
            _pendingTimer.Start();
        }
        /// <summary>
        /// Checks only the first Pending device on each tick and removes it on the UI thread once
        /// its PendingSeconds exceeds 20. The timer stops when no Pending device remains.
        /// </summary>
        private void CleanupDevices()
        {
            var device = Devices?.FirstOrDefault(c => c.Pending);
            if (device != null)
            {
                if (device.Pending)
                {
                    if (device.PendingSeconds > 20)
                    {
                        FunctionInvoke.InvokeByMainThread(() => {
                            Devices.Remove(device);
                        });
                    }
                }

            }
            else
            {
                _pendingTimer.Stop();
            }
        }

        /// <summary>
        /// Copies the IDs and type from the detected device. For Apple, a null PairStatus gives
        /// IsPaired null, unpaired gives false, and both use the AppleType text as the name; paired
        /// gives true and the real name. A nonzero flag marks the driver as missing and sets State
        /// to -1.
        /// </summary>
        private DeviceModel CreateMobileDevice(MobileDevice obj)
        {
            DeviceModel? mobileDevice = null;
            if (obj != null)
            {
                mobileDevice = new DeviceModel();
                mobileDevice.VID = obj.VIDStr;
                mobileDevice.PID = obj.PIDStr;
                mobileDevice.PID_int = obj.PID;
                mobileDevice.VID_int = obj.VID;
                mobileDevice.Brand = obj.Brand;
                mobileDevice.SerialNumber = obj.SerialNumber;
                mobileDevice.DeviceType = obj.Type;
                mobileDevice.internal_Device = obj;
                if (obj.Type == DeviceType.Apple)
                {
                    if (obj is AppleDevice ad)
                    {
                        if (ad.PairStatus == null)
                        {
                            mobileDevice.IsPaired = null;
                            mobileDevice.DeviceName = ad.AppleType.ToString();
                        }
                        else if (!ad.PairStatus.DevicePaired)
                        {
                            mobileDevice.IsPaired = false;
                            mobileDevice.DeviceName = ad.AppleType.ToString();
                        }
                        else
                        {
                            mobileDevice.IsPaired = true;
                            mobileDevice.DeviceName = ad.DeviceName;
                        }
                        if (ad.flag != 0)
                        {
                            mobileDevice.IsDriverInstalled = false;
                            mobileDevice.State = -1;
                        }
                        else
                        {
                            mobileDevice.IsDriverInstalled = true;
                        }
                    }
                }
                else
                {
                    mobileDevice.DeviceName = obj.DeviceName;
                }
            }
            // If the name is still empty for an Apple device, the AppleType picks the fallback:
            // "iPhone" or " iPad", with its leading space as written.
            if (mobileDevice.DeviceName.IsNullOrEmpty())
            {
                Trace.TraceError("oh my god, device name is empty");
                if (obj is AppleDevice)
                {
                    mobileDevice.DeviceName = ((AppleDevice)obj).AppleType == AppleTypeEnum.iPhone ? "iPhone" : " iPad";
                }
            }
            return mobileDevice;
        }

        internal void Dispose()
        {

        }

        /// <summary>
        /// One-shot flag, read and cleared on every assignment to SelectedDevice. It tells the
        /// setter whether the Apple device being replaced should be marked Pending (false) or not
        /// (true).
        /// </summary>
        private bool _isManualSet;
        /// <summary>
        /// Teardown and setup both run even when the same model is assigned again, so reassigning a
        /// device disconnects it and then reconnects it. An Apple model is connected directly only
        /// when State is 0 and IsPaired is true. Otherwise the guide opens on a driver or trust
        /// page, chosen by flag bits 1 and 2, then PairStatus, then any other nonzero flag.
        /// </summary>
        public DeviceModel SelectedDevice
        {
            get { return _selectedDevice; }
            set
            {
                var flag = _isManualSet;
                _isManualSet = false;
                if (_selectedDevice != null)
                {
                    if (_selectedDevice.DeviceType == DeviceType.Apple)
                    {
                        bool iscurrent = false;

                        if (!flag)
                        {
                            // A device dropped without _isManualSet stays listed as Pending, so
                            // the cleanup timer or a reconnect decides its fate.
                            _selectedDevice.Pending = true;
                        }
                        else
                        {
                            _selectedDevice.Pending = false;
                        }
                        AndroidConnect.Instance.RemoveAppleConnecting(_selectedDevice.SerialNumber);
                        MirroringCenter.Instance.DisconnectApple(_selectedDevice.SerialNumber, out iscurrent);
                    }
                    else if (_selectedDevice.DeviceType == DeviceType.Android)
                    {
                        MirroringCenter.Instance.DisconnectAndroid();
                    }
                }


                SetProperty(ref _selectedDevice, value, nameof(SelectedDevice));

                if (_selectedDevice != null)
                {
                    if (_selectedDevice.DeviceType == DeviceType.Android)
                    {
                        ShowLoading();
                        MirroringCenter.Instance.ConnectAndroidUSB(_selectedDevice.SerialNumber);
                    }
                    else
                    {
                        ///ios 分配 步骤1
                        if (_selectedDevice.State == 0 && _selectedDevice.IsPaired.GetValueOrDefault())
                        {
                            ShowLoading();
                            MirroringCenter.Instance.ConnectAppleUSB(_selectedDevice.SerialNumber, _selectedDevice.VID_int, _selectedDevice.PID_int);
                            AndroidConnect.Instance.AddAppleConnecting(_selectedDevice?.SerialNumber);
                        }
                        else
                        {
                            ShowConnection();
                            if (CurrentView == connectionView && connectionView != null)
                            {
                                var ad = _selectedDevice.internal_Device as AppleDevice;
                                if ((ad.flag & 1) != 0 || (ad.flag & 2) != 0)
                                {
                                    // The driver page calls back into OnDriverSuccess with the
                                    // outcome.
                                    connectionView.Data.ShowIOSDriver(ad, (success) => OnDriverSuccess(ad, success));
                                }
                                else if (ad.PairStatus != null && !ad.PairStatus.DevicePaired)
                                {
                                    // The trust page gets OnTrustBack as its back action, and a
                                    // polling loop starts so that the connection begins as soon as
                                    // trust is granted.
                                    connectionView.Data.ShowIOSTrust(OnTrustBack);
                                    StartListenTrust(_selectedDevice);
                                }
                                else if (ad.flag != 0)
                                {
                                    connectionView.Data.ShowIOSDriver(ad, (success) => OnDriverSuccess(ad, success));
                                }
                            }

                        }
                    }
                }
            }

        }

        public FrameSize FrameSize { get; internal set; }

        /// <summary>
        /// A failed driver step clears the selection. On success the work moves to a background
        /// thread. Example with flag 1: pairing is validated and bit 1 cleared, giving flag 0; if
        /// the device is valid and unpaired, its status is fetched and the model updated with State
        /// 0 and the driver marked installed; the driver check is skipped and step 2 connects.
        /// </summary>
        private void OnDriverSuccess(AppleDevice ad, bool success)
        {
            if (!success)
            {
                SelectedDevice = null;
                return;
            }
            ShowLoading();
            FunctionInvoke.InvokeByThread(async () =>
            {
                IDeviceTool tool = new IDeviceTool();
                if ((ad.flag & 1) != 0 || (ad.flag & 2) != 0)
                {
                    ValidationResult vr = tool.ValidatePairing(ad.UUID);
                    // Only bit 1 is cleared here, so for flag 3 bit 2 remains set and the driver
                    // check below still runs.
                    ad.flag &= ~1;

                    if (vr.IsValid)
                    {
                        if (ad.PairStatus == null || ad.PairStatus.DevicePaired == false)
                        {
                            ad.PairStatus = await tool.GetDeviceStatusReport();
                            // If the selection was cleared while the report was awaited, the trust
                            // page is shown again instead of updating a model.
                            if (SelectedDevice == null)
                            {
                                FunctionInvoke.InvokeByMainThread(() =>
                                {
                                    ShowConnection();
                                    connectionView.Data.ShowIOSTrust(OnTrustBack);
                                    StartListenTrust(_selectedDevice);

                                }
                                );
                                return;
                            }
                            SelectedDevice.State = 0;
                            if (ad.PairStatus == null || ad.PairStatus.DevicePaired == false)
                            {
                                SelectedDevice.DeviceName = ad.AppleType.ToString();
                                SelectedDevice.IsPaired = false;
                            }
                            else
                            {
                                SelectedDevice.IsPaired = true;
                                SelectedDevice.DeviceName = ad.DeviceName;
                            }
                            if (ad.flag != 0)
                            {
                                SelectedDevice.IsDriverInstalled = false;
                                SelectedDevice.State = -1;
                            }
                            else
                            {
                                SelectedDevice.IsDriverInstalled = true;
                            }
                        }
                        else
                        {
                            FunctionInvoke.InvokeByMainThread(() =>
                            {
                                ShowConnection();
                                connectionView.Data.ShowIOSTrust(OnTrustBack);
                                StartListenTrust(_selectedDevice);
                            });
                            return;
                        }
                    }
                    else
                    {
                        FunctionInvoke.InvokeByMainThread(() =>
                        {
                            ShowConnection();
                            connectionView.Data.ShowIOSTrust(OnTrustBack);
                            StartListenTrust(_selectedDevice);
                        });
                        return;
                    }
                }

                if ((ad.flag & 4) != 0 || (ad.flag & 2) != 0)
                {
                    // The flag is re-read after CheckAppleDriver, which can update it; only a flag
                    // of 0 marks the driver installed and makes State 0.
                    Core.Connection.DeviceConnection.Instance.CheckAppleDriver(ad);
                    if (ad.flag == 0 && SelectedDevice != null)
                    {
                        SelectedDevice.IsDriverInstalled = true;
                        SelectedDevice.State = 0;
                    }
                    else
                    {
                        if (SelectedDevice != null)
                        {
                            SelectedDevice.State = -1;
                        }
                        else
                        {
                            Trace.TraceError("selected device not found!");
                        }
                    }
                }
                SelectedDevice?.UpdateResource();
                ///ios 分配 步骤2
                if (SelectedDevice != null && SelectedDevice.State == 0)
                {
                    MirroringCenter.Instance.ConnectAppleUSB(_selectedDevice.SerialNumber, _selectedDevice.VID_int, _selectedDevice.PID_int);
                    AndroidConnect.Instance.AddAppleConnecting(_selectedDevice.SerialNumber);
                }
                else
                {
                    Trace.TraceError("selected device not found!");
                }
            });
        }

        /// <summary>
        /// Ends the polling loop and drops an Apple selection. _isManualSet is false here, so the
        /// setter marks that model Pending.
        /// </summary>
        private void OnTrustBack()
        {
            if (_listenTrust)
            {
                _listenTrust = false;
            }
            if (SelectedDevice != null)
            {
                if (SelectedDevice.DeviceType == DeviceType.Apple)
                {
                    SelectedDevice = null;
                }
            }
        }

        /// <summary>
        /// Loop condition for StartListenTrust. It is cleared by OnTrustBack, by unplugging the
        /// watched device, or by a successful validation.
        /// </summary>
        bool _listenTrust;
        /// <summary>
        /// On a background thread, validates pairing every 2 seconds. On success it shows loading,
        /// fetches the status report, forces DevicePaired to true and refreshes the model. A
        /// required replug is announced at most once per loop, through a confirm dialog.
        /// </summary>
        private void StartListenTrust(DeviceModel selectedDevice)
        {
            FunctionInvoke.InvokeByThread(async () =>
            {
                if (selectedDevice == null)
                {
                    return;
                }
                var ad = selectedDevice.internal_Device as AppleDevice;
                IDeviceTool tool = new IDeviceTool();
                // listenDeivce is set before _listenTrust so that the disconnect handler, which
                // reads listenDeivce whenever the flag is true, sees a device.
                listenDeivce = selectedDevice;
                _listenTrust = true;
                bool shownReplugin = false;
                while (_listenTrust)
                {
                    ValidationResult vr = tool.ValidatePairing(ad.UUID);
                    if (vr.IsValid)
                    {
                        FunctionInvoke.InvokeByMainThread(() => {
                            ShowLoading();
                        });
                        ad.PairStatus = await tool.GetDeviceStatusReport();
                        if (ad.PairStatus != null)
                        {
                            ad.PairStatus.DevicePaired = true;
                        }
                        selectedDevice.IsPaired = true;
                        selectedDevice.UpdateStatus();
                        _listenTrust = false;
                        break;
                    }
                    else
                    {
                        if (vr.NeedReplugin && !shownReplugin)
                        {
                            FunctionInvoke.InvokeByMainThread(() =>
                            {
                                OpenConfirm(
                            ResourceManager.GetResourceValue("Alert_Device_iOS_Replugin_Title"),
                            ResourceManager.GetResourceValue("Alert_Device_iOS_Replugin_Desc"), owner: window, helpTag: "fs_general_tipspage_remindDrawingImage");
                                shownReplugin = true;
                            });
                        }
                    }
                    if (!_listenTrust)
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(1000 * 2);
                }
                listenDeivce = null;
                // After a successful pairing, a remaining nonzero flag leads to the driver page.
                // Otherwise the device is connected, but only if it is still the selected device,
                // matched by its UUID.
                if (ad.PairStatus != null && ad.PairStatus.DevicePaired)
                {
                    if (ad.flag != 0)
                    {
                        FunctionInvoke.InvokeByMainThread(() =>
                        {
                            CurrentView = connectionView;
                            connectionView.Data.ShowIOSDriver(ad, (success) => OnDriverSuccess(ad, success));
                        });
                        return;
                    }
                    else
                    {
                        FunctionInvoke.InvokeByMainThread(() =>
                        {
                            if (_selectedDevice != null && _selectedDevice.SerialNumber == ad.UUID)
                            {
                                ShowLoading();
                                MirroringCenter.Instance.ConnectAppleUSB(_selectedDevice.SerialNumber, _selectedDevice.VID_int, _selectedDevice.PID_int);
                                AndroidConnect.Instance.AddAppleConnecting(_selectedDevice.SerialNumber);
                            }
                        });
                    }
                }
            });
        }
        /// <summary>
        /// Initialized at construction so that every handler can query the collection before any
        /// device arrives.
        /// </summary>
        ObservableCollection<DeviceModel> _devices = new ObservableCollection<DeviceModel>();

        /// <summary>
        /// The device being polled by StartListenTrust; null when no loop is running.
        /// </summary>
        private DeviceModel listenDeivce;
        /// <summary>
        /// Set when an Apple device is unplugged while the window is recording, so that its session
        /// can be closed later by CheckDevice.
        /// </summary>
        DeviceModel waitDisconnectedDevice;
        /// <summary>
        /// Closes the Apple session that was left open during recording, if one was recorded.
        /// </summary>
        internal void CheckDevice()
        {
            if (waitDisconnectedDevice != null)
            {
                bool iscurrent = false;
                MirroringCenter.Instance.DisconnectApple(waitDisconnectedDevice.SerialNumber, out iscurrent);
            }
        }

        /// <summary>
        /// Rejects an Apple device whose flag has bit 0x08 set. The user is told to uninstall the
        /// driver, and Windows Device Manager is opened, first as devmgmt.msc and then through
        /// mmc.exe if that launch throws. Any other device, and null, is accepted.
        /// </summary>
        internal bool CanSelectDevice(AllaZo.Models.DeviceModel device)
        {
            if (device != null)
            {
                if (device.DeviceType == DeviceType.Apple)
                {
                    if (device.internal_Device is AppleDevice appleDevice)
                    {
                        if ((appleDevice.flag & 0x08) != 0)
                        {
                            OpenConfirm(
                                "需要卸载驱动",
                                "检测到存在独占驱动需要手动卸载，请手动卸载后再尝试连接。", owner: window, helpTag: "fs_general_tipspage_remindDrawingImage");

                            try
                            {
                                System.Diagnostics.Process.Start("devmgmt.msc", "");
                            }
                            catch (Exception ex)
                            {
                                Trace.TraceError("uninstall driver error : " + ex.Message);
                                try
                                {
                                    System.Diagnostics.Process.Start("mmc.exe", "devmgmt.msc");
                                }
                                catch (Exception ex2)
                                {
                                    Trace.TraceError("uninstall driver error : " + ex2.Message);
                                }

                            }
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the device recorded during recording, or null when there is none.
        /// </summary>
        internal DeviceModel GetWaitDisconnectDevice()
        {
            if (waitDisconnectedDevice != null)
            {
                return waitDisconnectedDevice;
            }
            return null;
        }
    }
}
