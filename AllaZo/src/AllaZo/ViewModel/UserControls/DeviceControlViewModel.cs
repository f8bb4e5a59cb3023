/*
 * Drives the device picker for recording: it loads cameras, microphones and speaker outputs into
 * bindable lists, picks a default in each, and opens or closes the matching audio previews. Device
 * arrival and removal events from WindowsDeviceManager reach OnDeviceStatusChanged, which reloads
 * only the affected class, each behind its own AutoResetEvent waiter. A selection change flows
 * from a model's CheckChangedEvent into a Selected* setter, then into OnCameraChanged or
 * OnAudioChanged, which raise SelectedCameraChanged or SelectedAudioChanged for listeners. Audio
 * choices are also written into initialJson.AudioContaxt, which AddAppAudio reads back after a
 * rescan of the running apps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Core.Contracts.JsonContracts;
using Core.GA4Tracing;
using Core.Json;
using AllaZo.View.Windows.Device;
using Project.Structure;
using Project.Structure.SModel;
using Project.Structure.SPrism;
using Resource.Utilities;
using Service.CameraCapture;
using Service.MultiMediaRecord;
using Service.MultiMediaRecord.Models;
using Utilities.Config;
using Utilities.ThreadInvoke;
using VidHacker_Common.Utilities;
using VidHacker_Common.ViewModel;
using VidHacker_Recorder;
using VidHacker_Recorder.Models;
using VidHacker_Recorder.Uitilities;
using VidHacker_Recorder.View.Windows;
using MultiMediaDevice = Service.MultiMediaRecord.Models.MultiMediaDevice;


namespace AllaZo.ViewModel.UserControls
{
    public class DeviceControlViewModel : ModuleBase
    {
        ICameraServer cameraServer;
        IMultiMediaRecord _multiMedia;
        private AudioModeModel _selectedMicrophone;
        private AudioModeModel _selectedAudio;
        private CapbilityModel _selectCameraCapbility;
        private CameraModel _selectCamera;
        private ObservableCollection<CameraModel> _Cameras;
        private ObservableCollection<CapbilityModel> _camResolutions;
        private ObservableCollection<AudioModeModel> _MicrophoneModes;
        /// <summary>
        /// Only width and height of the last chosen resolution; OnCameraChanged matches it first,
        /// so a reloaded or newly selected camera keeps the same size when that camera offers it.
        /// </summary>
        private Core.Contracts.JsonContracts.Size _lastSelectedResolution;
        internal List<Core.Contracts.JsonContracts.Camera> cameras;
        internal List<MultiMediaDevice> micphones;
        private List<MultiMediaDevice> speakers;
        /// <summary>
        /// The single "app audio" group entry, created on the first AddAppAudio call and reused
        /// afterwards; LoadSpeaker builds a fresh AudioModes list, so AddAppAudio puts this same
        /// object back into it.
        /// </summary>
        private AudioModeModel _appAudioModeModel;
        internal RecordWindow _AutocueParen;
        private MainWindow mainWindow;
        private ObservableCollection<AudioModeModel> _audioModes = new ObservableCollection<AudioModeModel>();
        /// <summary>
        /// Raised at the end of OnAudioChanged, after the preview has been switched and the
        /// InitialJson speaker context has been rewritten.
        /// </summary>
        internal event Action<AudioModeModel> SelectedAudioChanged;
        private bool _isSystemAudioEnabled = true;
        private bool _isCameraEnabled = true;
        private bool _isCameraResolutiuonsEnabled = true;
        /// <summary>
        /// Starts at -1.2, the same value MicVolume and SpkVolume write back whenever capture is
        /// stopped.
        /// </summary>
        private float _microphoneLevel = -1.2F;
        private bool _micSwitchChecked = true;
        private float _systemAudioValue = -1.2F;
        private bool _audioSwitchChecked = true;


        public AudioModeModel SelectedMicrophone
        {
            get { return _selectedMicrophone; }
            set
            {
                // The setter passes OnMicrophoneChanged to SetProperty as its change callback; the
                // other Selected* properties use the same pattern with their own handlers.
                SetProperty(ref _selectedMicrophone, value, OnMicrophoneChanged);
            }
        }

        public AudioModeModel SelectedAudio { get { return _selectedAudio; } set { SetProperty(ref _selectedAudio, value, OnAudioChanged); } }

        public CapbilityModel SelectedCameraCapbility
        {
            get { return _selectCameraCapbility; }
            set { SetProperty(ref _selectCameraCapbility, value, OnCameraCapbilityChanged); }
        }
        /// <summary>
        /// Raised with the camera and its capability by OnCameraChanged and
        /// OnCameraCapbilityChanged; the capability can be null or stale when the camera is a
        /// constant entry.
        /// </summary>
        internal event Action<CameraModel, CapbilityModel> SelectedCameraChanged;
        public CameraModel SelectedCamera { get { return _selectCamera; } set { SetProperty(ref _selectCamera, value, OnCameraChanged); } }

        public ObservableCollection<CameraModel> Cameras
        {
            get { return _Cameras; }
            set => SetProperty(ref _Cameras, value);
        }

        public ObservableCollection<CapbilityModel> CamResolutions
        {
            get { return _camResolutions; }
            set => SetProperty(ref _camResolutions, value);
        }

        public ObservableCollection<AudioModeModel> MicrophoneModes
        {
            get { return _MicrophoneModes; }
            set => SetProperty(ref _MicrophoneModes, value);
        }

        public ObservableCollection<AudioModeModel> AudioModes
        {
            get { return _audioModes; }
            set => SetProperty(ref _audioModes, value);
        }

        public bool IsSystemAudioEnabled
        {
            get { return _isSystemAudioEnabled; }
            set => SetProperty(ref _isSystemAudioEnabled, value);
        }

        public bool IsCameraEnabled
        {
            get { return _isCameraEnabled; }
            set => SetProperty(ref _isCameraEnabled, value);
        }

        public bool IsCameraResolutiuonsEnabled
        {
            // Also reads IsCameraEnabled, so it reports false whenever the camera picker is
            // disabled, whatever value was last set.
            get { return _isCameraResolutiuonsEnabled && IsCameraEnabled; }
            set => SetProperty(ref _isCameraResolutiuonsEnabled, value);
        }

        public float MicrophoneLevel { get { return _microphoneLevel; } set => SetProperty(ref _microphoneLevel, value); }

        public bool MicSwitchChecked { get { return _micSwitchChecked; } set => SetProperty(ref _micSwitchChecked, value); }

        public float SystemAudioValue { get { return _systemAudioValue; } set => SetProperty(ref _systemAudioValue, value); }

        public bool AudioSwitchChecked { get { return _audioSwitchChecked; } set => SetProperty(ref _audioSwitchChecked, value); }

        public InitialJson initialJson = new InitialJson();

        /// <summary>
        /// Both flags mirror IsConstant of the current selection; while true, the peak-level
        /// handlers show -1.2 instead of live levels.
        /// </summary>
        public bool isStopAudio { get; set; } = true;
        public bool isStopMicrophone { get; internal set; } = true;
        /// <summary>
        /// DeviceChange Event Reset,Use 1 at for 1 times event.
        /// </summary>
        private AutoResetEvent _SpeakerTaskWaiter = new AutoResetEvent(true);
        /// <summary>
        /// Each device class has its own waiter, so a camera reload does not wait on a speaker or
        /// microphone reload; every AutoResetEvent starts signaled, so the first wait on it passes
        /// at once and resets it.
        /// </summary>
        private AutoResetEvent _MicrophoneTaskWaiter = new AutoResetEvent(true);
        private AutoResetEvent _CameraTaskWaiter = new AutoResetEvent(true);
        private AutoResetEvent _AudioModeWaiter = new AutoResetEvent(true);

        /// <summary>
        /// Wires the device sources before any list is loaded; the device manager's InitializeAsync
        /// is started without being awaited, so arrival events can reach OnDeviceStatusChanged
        /// while it is still running.
        /// </summary>
        public DeviceControlViewModel(MainWindow main)
        {

            mainWindow = main;

            WindowsDeviceManager.Instance.DeviceChanged += OnDeviceStatusChanged;
            WindowsDeviceManager.Instance.InitializeAsync();
            _multiMedia = ServiceLocator.GetInstance<IMultiMediaRecord>();
            _gA4 = ServiceLocator.GetInstance<IGA4Service>();
            _multiMedia.ListenDeviceChangeEvent += _multiMedia_ListenDeviceChangeEvent;
            _multiMedia.ListenMicPeakLevelEvent += MicVolume;
            cameraServer = ServiceLocator.GetInstance<ICameraServer>();
        }

        /// <summary>
        /// Handler for the microphone peak level; while isStopMicrophone is true it pins the meter
        /// at -1.2 and drops the incoming value.
        /// </summary>
        private void MicVolume(float level)
        {
            if (!isStopMicrophone)
            {
                MicrophoneLevel = level;
            }
            else
            {
                MicrophoneLevel = -1.2F;
            }
        }

        // 摄像头选择改变时调用
        private void OnCameraChanged()
        {
            // A null camera is ignored. Constant entries (None or not-detected) turn the
            // resolution list off: handlers are removed from the old items before Clear so they
            // are not left attached, and listeners still get one notification with the current
            // capability.
            if (_selectCamera == null) return;

            // 可用性由 NO/非虚拟 决定（无选择则关闭）
            IsCameraResolutiuonsEnabled = !_selectCamera.IsConstant;

            if (!IsCameraResolutiuonsEnabled)
            {
                // 恢复默认占位项与清空
                if (CamResolutions != null && CamResolutions.Any())
                {
                    foreach (var model in CamResolutions)
                    {
                        model.CheckChangedEvent -= ResModel_CheckChangedEvent;
                    }
                }
                CamResolutions?.Clear();
                OnCameraCapbilityChanged();
                return;
            }

            // A camera with no resolution list notifies listeners here, and then also leaves
            // through the empty-list branch below with an empty, disabled list.
            if (_selectCamera?.SupportResolution == null)
            {
                SelectedCameraChanged?.Invoke(SelectedCamera, SelectedCameraCapbility);
            }

            var supportResolution = SelectedCamera.SupportResolution;

            if (supportResolution == null || supportResolution.Count == 0)
            {
                CamResolutions = new ObservableCollection<CapbilityModel>();
                IsCameraResolutiuonsEnabled = false;
                return;
            }

            // 过滤掉帧率小于 24 或最小边小于 480 的分辨率
            var filteredResolutions = supportResolution.Where(c => c.frameRate >= 24 && (c.Resolution.width >= c.Resolution.height? c.Resolution.height:c.Resolution.width) >= 480).ToList();

            // When nothing reaches 24 fps with a short side of at least 480, one entry is kept:
            // the smallest area and, among equal areas, the highest frame rate. For example
            // 320x240@30 and 320x240@15 keep 320x240@30.
            if (filteredResolutions.Count == 0)
            {
                var first = supportResolution.OrderBy(c => c.Resolution.width * c.Resolution.height).ThenByDescending(c => c.frameRate).First();
                filteredResolutions.Add(first);
            }

            // 根据视频设备是横屏或者纵屏，把它设备的分辨率按照同样方式排序，横屏设备，视频分辨率也是横屏
            // 设备横屏分辨率, 且视频横屏分辨率
            var landscapeCapabilities = filteredResolutions.Where(c => c.Resolution.width >= c.Resolution.height).ToList();

            // 设备纵屏分辨率, 且视频纵屏分辨率
            var portraitCapabilities = filteredResolutions.Where(c => c.Resolution.width < c.Resolution.height).ToList();

            // Landscape sizes win whenever at least one exists; the portrait ones are used only
            // when all remaining sizes are portrait. Because filteredResolutions is never empty
            // here, this list is never empty either.
            var sortedCapabilities = landscapeCapabilities.Any() ? landscapeCapabilities : portraitCapabilities;




            // 按分辨率总像素升序排序
            sortedCapabilities = sortedCapabilities.OrderBy(c => c.Resolution.width * c.Resolution.height).ToList();

            // ===== 选择默认分辨率：优先 历史记录；否则 1080x720；否则 1280x720；否则 720p；否则最高 =====
            CameraCapbility capToSelect = null;

            // 1  历史记录（严格匹配 width/height；frameRate 不参与匹配）
            if (_lastSelectedResolution != null)
            {
                // History match compares width and height only; the list is in ascending area
                // order and stays in GetSorted order within equal areas, so among several frame
                // rates of one size the highest one is taken.
                capToSelect = sortedCapabilities.FirstOrDefault(c =>
                    c.Resolution.width == _lastSelectedResolution.width &&
                    c.Resolution.height == _lastSelectedResolution.height);
            }

            // 2  默认首选：1080  720
            if (capToSelect == null)
            {
                // Since the list is ascending by area, LastOrDefault on height 720 takes the
                // widest 720-high size and the last fallback takes the largest size. Example:
                // 640x480, 1280x720 and 1920x1080 with no history gives 1280x720; with 640x480 and
                // 1920x1080 only, it gives 1920x1080.
                capToSelect = sortedCapabilities.FirstOrDefault(c => c.Resolution.width == 1080 && c.Resolution.height == 720)
                            // 3  次选：1280  720
                            ?? sortedCapabilities.FirstOrDefault(c => c.Resolution.width == 1280 && c.Resolution.height == 720)
                            // 4  任意可用的720p分辨率
                            ?? sortedCapabilities.LastOrDefault(c => c.Resolution.height == 720)
                            // 5  最高兜底
                            ?? sortedCapabilities.LastOrDefault();
            }


            // sortedCapabilities always has items at this point, so capToSelect is set and exactly
            // one model gets IsChecked, compared by reference against the chosen capability
            // object.
            CamResolutions = new ObservableCollection<CapbilityModel>();
            if (sortedCapabilities.Any())
            {
                foreach (var capability in sortedCapabilities)
                {
                    var resModel = new CapbilityModel
                    {
                        Resolution = capability.Resolution,
                        frameRate = capability.frameRate,
                        IsChecked = (capability == capToSelect),
                        Capbility = capability
                    };
                    // Writes the backing field, not the property, so OnCameraCapbilityChanged does
                    // not fire for each item; listeners get a single notification after the loop.
                    if (resModel.IsChecked == true) _selectCameraCapbility = resModel;

                    resModel.CheckChangedEvent += ResModel_CheckChangedEvent;
                    CamResolutions.Add(resModel);
                }
            }

            // 记录一次响分辨率对齐结果
            if (capToSelect != null)
            {
                // Stores the size that was actually applied, so the next camera change prefers it.
                _lastSelectedResolution = capToSelect.Resolution; // 仅保存尺寸 width/height
            }


            // 通知监听者
            SelectedCameraChanged?.Invoke(SelectedCamera, SelectedCameraCapbility);
            // Recomputes the flag from the new list, since the constant-entry branch and the
            // empty-list branch may have turned it off earlier.
            IsCameraResolutiuonsEnabled = CamResolutions != null && CamResolutions.Any();
        }

        /// <summary>
        /// Fired by the SelectedCameraCapbility setter, and called directly when a constant camera
        /// clears the list; either way listeners get the current camera and capability.
        /// </summary>
        private void OnCameraCapbilityChanged()
        {
            SelectedCameraChanged?.Invoke(SelectedCamera, SelectedCameraCapbility);
        }

        /// <summary>
        /// Only a check raises a selection; an uncheck is ignored, so the previous capability stays
        /// selected until another item is checked. The chosen size is also remembered for later
        /// camera changes.
        /// </summary>
        private void ResModel_CheckChangedEvent(ChangedArgs obj)
        {
            if (obj.Model is CapbilityModel model)
            {
                if (model.IsChecked == true)
                {
                    SelectedCameraCapbility = model;
                    _lastSelectedResolution = model.Resolution;  // 记录用户最后一次选择的分辨率
                }
            }
        }

        /// <summary>
        /// The microphone selection only stores the value; it opens no device here, and
        /// RetryConnectDevice opens SelectedMicrophone.ID when asked.
        /// </summary>
        void OnMicrophoneChanged()
        {
            if (_selectedMicrophone == null) return;

        }
        // 当前区域选中变更时执行,完成预览连接
        internal async void OnAudioChanged()
        {
            // A constant entry (None or not-detected) turns the switch on and stops level updates;
            // the preview work below is skipped when the main window is not shown.
            if (_selectedAudio == null) return;

            AudioSwitchChecked = _selectedAudio.IsConstant;
            isStopAudio = _selectedAudio.IsConstant;

            if (!mainWindow.isShown) return;

            // Speakers are matched by ID; the app group entry and the constant entries have no
            // speaker, so they fall to the branch that closes the speaker preview.
            var speaker = speakers?.FirstOrDefault(j => j.ID == _selectedAudio.ID);

            if(speaker!=null)
            {
                // While a record tool is recording, the speaker preview is left as it is; only the
                // meter is reset.
                if (_AutocueParen == null || _AutocueParen.RecordTool == null || !_AutocueParen.RecordTool.Recording)
                {
                    // 关闭现有预览
                    await _multiMedia.CloseSpeaker();

                    await _multiMedia.OpenSpeaker(speaker.ID, speaker.IsDefault);
                }
                SystemAudioValue = -1.2F;
            }
            else
            {
                await _multiMedia.CloseSpeaker();

                SystemAudioValue = -1.2F;
            }

       

            // 处理预览
            if (_selectedAudio.IsApp)
            {
                // For the app entry, SyncAppAudioPreview decides between a single-app preview and
                // the default speaker preview from how many apps are checked.
                SyncAppAudioPreview();
            }
            else
            {
                //  停止应用音频预览
                _multiMedia.ListenAppPeakLevelEvent -= SpkVolume;
                // Switches the meter source from app peaks to speaker peaks; the app handler is
                // removed first so both sources do not drive SystemAudioValue at once.
                _multiMedia.ListenSpkPeakLevelEvent += SpkVolume;

                // 取消所有应用的选中（用户可能在系统输出设备 与 具体应用 之间切换）
                if (_multiMedia.IsSupprotApp && _appAudioModeModel != null)
                {
                    // Leaving app mode unchecks every listed app so that
                    // UpdateInitialJsonAudioContext and later restores do not pick up stale app
                    // choices.
                    foreach (var item in _appAudioModeModel.AppModels)
                    {
                        item.SetChecked(false, true);
                    }
                }
            }


            // Runs before the event below, so listeners of SelectedAudioChanged see the updated
            // InitialJson context.
            UpdateInitialJsonAudioContext();

            // 通知主窗口
            SelectedAudioChanged?.Invoke(SelectedAudio);

            // Arms a one-time restore in AddAppAudio; because UpdateInitialJsonAudioContext ran
            // just before, AudioContaxt already exists when AddAppAudio writes into it.
            _RestoringAduio = true;
        }

        /// <summary>
        /// Writes the speaker part of initialJson from the current selection. AudioContaxt is
        /// created on demand even when no audio is selected, and Speaker is set to null for
        /// constant entries or for app mode with no checked app.
        /// </summary>
        private void UpdateInitialJsonAudioContext()
        {
            if (initialJson.AudioContaxt == null)
                initialJson.AudioContaxt = new AudioInitial();

            if (_selectedAudio == null)
            {
                return;
            }

            // Example in app mode: checked apps with pids 100 and 200 give Appids [100, 200] and
            // ExcludePid set to this process id; a single checked app gives Appids [100] without
            // an exclusion.
            if (_selectedAudio.IsConstant == false)
            {
                if (_selectedAudio.IsApp == true)
                {
                    var appModels = _selectedAudio.AppModels.Where(p => p.IsChecked == true).ToList();
                    if (appModels.Count > 0)
                    {
                        initialJson.AudioContaxt.Speaker = new AudioDeviceInitial();
                        initialJson.AudioContaxt.Speaker.Id = _selectedAudio.ID;
                        initialJson.AudioContaxt.Speaker.Appids = appModels.Select(p => p.Pid).ToArray();

                        if (appModels.Count > 1)
                        {
                            //app模式 包含多个APP 且所选音频输出为默认输出设备：会采集我们自己声音，进行排除
                            initialJson.AudioContaxt.Speaker.ExcludePid = (uint)Process.GetCurrentProcess().Id;
                        }
                    }
                    else
                        initialJson.AudioContaxt.Speaker = null;
                }
                else
                {
                    // A plain output device stores only its ID; the default output also excludes
                    // this process so its own sound is left out of the capture.
                    initialJson.AudioContaxt.Speaker = new AudioDeviceInitial();
                    initialJson.AudioContaxt.Speaker.Id = _selectedAudio.ID;
                    //校准覆盖录制默认模式
                    if (_selectedAudio.IsDefault == true)
                        initialJson.AudioContaxt.Speaker.ExcludePid = (uint)Process.GetCurrentProcess().Id;
                }
            }
            else
            {
                // Constant entries such as None or not-detected record no speaker at all.
                initialJson.AudioContaxt.Speaker = null;
            }

        }

        // 同步应用音频预览（如果有应用在录制中且预览也是应用音频，确保预览数据来源正确）
        private async void SyncAppAudioPreview()
        {

            // Returns without changes unless the app entry is selected; otherwise it always closes
            // the current speaker preview before opening a new one.
            if (_selectedAudio == null || _selectedAudio.IsApp == false)
            {
                return;
            }
            //  先关闭现有预览 再尝试开启
            await _multiMedia.CloseSpeaker();

            // 始终取消监听应用音频预览的事件 RefreshAppList 的时候 扬声器可能不存在 立刻建立显示
            _multiMedia.ListenSpkPeakLevelEvent -= SpkVolume;
            // Both handlers are removed before one is added back, so repeated calls leave at most
            // one subscription and SpkVolume is fed by a single source.
            _multiMedia.ListenAppPeakLevelEvent -= SpkVolume;

            var appModels = _selectedAudio.AppModels.Where(p => p.IsChecked == true).ToList();

            // One checked app previews that app directly; several checked apps fall back to the
            // default output device, and none leaves both preview and meter off.
            if (appModels.Count == 1)
            {
                // 监听应用音频预览峰值事件
                _multiMedia.ListenAppPeakLevelEvent += SpkVolume;

                var appAudioModel = appModels[0];

                // 开启应用预览
                await _multiMedia.OpenApp(appAudioModel.Pid, true);
            }
            else if (appModels.Count > 1)
            {
                //  重新开启输出设备预览
                _multiMedia.ListenSpkPeakLevelEvent += SpkVolume;

                // Looks up the default output among the loaded speakers; if none is marked
                // default, no preview is opened.
                var speaker = speakers.FirstOrDefault(j => j.IsDefault);

                if (speaker != null)
                {
                    await _multiMedia.OpenSpeaker(speaker.ID,true);
                }
            }
        }




        /// <summary>
        /// Shared peak handler for speaker and app audio; the value reaches the meter only while
        /// isStopAudio is false, otherwise it is held at -1.2.
        /// </summary>
        private void SpkVolume(float level)
        {
            if (!isStopAudio)
            {
                SystemAudioValue = level;
            }
            else
            {
                SystemAudioValue = -1.2F;
            }
        }




        /// <summary>
        /// Rebuilds the speaker list without a refresh, since LoadSpeaker skips RefreshDevice when
        /// its argument is null.
        /// </summary>
        private async void WasapiCaptureService_AudioDeviceChanged()
        {
            //重置音频Combox
            await LoadSpeaker();
        }

        /// <summary>
        /// Selects the audio entry whose ID matches the reported device, but only when the current
        /// selection is not a constant entry, so None and not-detected stay chosen. Unknown IDs are
        /// ignored.
        /// </summary>
        private void _multiMedia_ListenDeviceChangeEvent(string ID)
        {
            if (SelectedAudio != null && SelectedAudio.IsConstant == true)
            {
                return;
            }
            var addModel = AudioModes.FirstOrDefault(j => j.ID == ID);
            if (addModel == null) return;
            addModel.SetChecked(true);
            SelectedAudio = addModel;
        }

        /// <summary>
        /// Device events are filtered by class: monitors only notify open windows on removal, while
        /// cameras, microphones and speakers are reloaded on both arrival and removal.
        /// </summary>
        private void OnDeviceStatusChanged(WindowsDeviceManager.DeviceClassType type, bool isArrival, string deviceName)
        {
            var remove = !isArrival;
            switch (type)
            {
                case WindowsDeviceManager.DeviceClassType.Monitor:
                    if (remove)
                    {
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                        _AutocueParen?.CheckIsSelectMonitor(deviceName);
                        _recordDeviceWindow?.CheckIsSelectMonitor(deviceName);
                    }));
                    }
                    break;
                case WindowsDeviceManager.DeviceClassType.Camera:
                    if (remove)
                    {
                        // The removed camera is matched when its display string is contained in
                        // the reported device name, while the microphone case below needs an exact
                        // match.
                        if (SelectedCamera?.DisplayStr != null&&deviceName.Contains(SelectedCamera.DisplayStr))
                        {
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => _AutocueParen?.ShowAudioTip(3)));
                        }
                    }

                    // Camera reload goes through _CameraTaskWaiter, so it is handled separately
                    // from microphone and speaker reloads.
                    FunctionInvoke.InvokeByWaitHandleThread(() =>
                    {
                        LoadCarema(isArrival);

                    }, _CameraTaskWaiter);

                    break;

                case WindowsDeviceManager.DeviceClassType.Microphone:
                    if (remove)
                    {
                        // Only the selected microphone triggers the tip, matched by exact display
                        // name; the speaker case below shows its tip on any removal.
                        if (SelectedMicrophone?.DisplayStr != null && SelectedMicrophone.DisplayStr == deviceName)
                        {
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => _AutocueParen?.ShowAudioTip(1)));
                        }
                    }

                    // LoadMicPhone(remove) is called here, so its task is already running when it
                    // is handed over together with _MicrophoneTaskWaiter.
                    FunctionInvoke.InvokeByWaitHandleTaskFactory(LoadMicPhone(remove),_MicrophoneTaskWaiter);

                    break;

                case WindowsDeviceManager.DeviceClassType.Speaker:
                    if (remove)
                    {
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => _AutocueParen?.ShowAudioTip(2)));
                    }

                    // remove is non-null here, so LoadSpeaker refreshes the speaker list from the
                    // system before rebuilding AudioModes.
                    FunctionInvoke.InvokeByWaitHandleTaskFactory(LoadSpeaker(remove), _SpeakerTaskWaiter);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        ///  remove is null when Install or Uninstall success:
        /// </summary>
        /// <param name="remove"></param>
        /// <returns></returns>
        internal async Task GetDriversAsyns(bool? remove = null)
        {
            // Refreshes microphones and speakers once on a pool thread, then fills all three
            // lists; with remove null the loaders neither refresh again nor retry.
            System.Diagnostics.Trace.TraceInformation("GetDriversAsyns Startrd,Data Reading,Please Waiting ....");
            await Task.Run(() =>
            {

                _multiMedia.RefreshDevice(DeviceEnum.Microphone | DeviceEnum.SystemAudio);
            });

            /// load Camera
            LoadCarema();

            /// load MicPhone
            LoadMicPhone(remove);

            /// load Speaker
            LoadSpeaker(remove);

            // The microphone and speaker loaders are not awaited, so this can be logged and the
            // task can complete before their lists are filled.
            System.Diagnostics.Trace.TraceInformation("GetDriverAsyns Completed");
        }

        /// <summary>
        /// Rebuilds Cameras from cameraServer on the main thread and selects a camera. The remove
        /// argument is not read in this method.
        /// </summary>
        internal void LoadCarema(bool? remove = null)
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {

                cameras = cameraServer.GetCamerasList();

                Cameras = new ObservableCollection<CameraModel>();

                // A previously selected real camera that no longer appears in the list has its
                // capture stopped before the selection moves.
                if (SelectedCamera != null && SelectedCamera.IsConstant == false && !cameras.Any(j => j.ID == SelectedCamera.ID))
                {
                    DeviceManager.Instance.StopCamera(SelectedCamera.ID);
                }

                if (cameras.Any())
                {
                    foreach (var device in cameras)
                    {
                        var addModel = new CameraModel()
                        {
                            CameraName = device.CameraName,
                            ID = device.ID,
                            SupportResolution =GetSorted(device.SupportResolution),
                            IsVirtual = device.IsVirtual,
                        };

                        addModel.CheckChangedEvent += Camera_CheckChangedEvent;
                        Cameras.Add(addModel);
                        // Each camera entry is logged as JSON when it is added.
                        System.Diagnostics.Trace.TraceInformation($"Get Carema Info: {calriVioJsonConvert.SerializeObject(addModel)}");
                    }

                    // 手动增加NO选项
                    AddNoCamare();
                }
                else
                {
                    AddNoDetectedCamare();
                }


                // The saved camera ID from configuration wins; otherwise the first entry is
                // chosen, which is the None or not-detected entry when no camera is listed. This
                // relies on AddNoCamare or AddNoDetectedCamare having added their entry so that
                // the list is not empty.
                string CameraID = ConfigTool.Instance.GetValueOfNode<string>(CRootKey.DeviceSetting, CSecondNodeKey.CameraId);

                var defaultModel = Cameras.FirstOrDefault(j => j.ID == CameraID);
                if (defaultModel == null)
                {
                    defaultModel = Cameras.FirstOrDefault();
                }
                // SetChecked comes before the SelectedCamera assignment, so the model is already
                // checked when OnCameraChanged runs.
                defaultModel.SetChecked(true);
                SelectedCamera = defaultModel;
            });
        }

        //排序，按照高清分辨率分类 高清4K 2k标清 低清    账高 方向高清分辨率在前  同高清分辨率帧率从大到小排序
        private List<CameraCapbility> GetSorted(List<CameraCapbility> supportResolution)
        {
            // Returns null rather than an empty list; OnCameraChanged treats both the same.
            // Example: 1280x720@30, 1920x1080@30 and 1920x1080@60 sort to 1920x1080@60,
            // 1920x1080@30, 1280x720@30.
            if (supportResolution == null || supportResolution.Count == 0)
                return null;

            // 降序
            return supportResolution.OrderByDescending(c => c.Resolution.height)
                .ThenByDescending(c => c.Resolution.width)
                .ThenByDescending(c => c.frameRate)
                .ToList();
        }

        /// <summary>
        /// Adds the selectable None entry after real cameras; it is constant, so choosing it turns
        /// off the resolution picker.
        /// </summary>
        private void AddNoCamare()
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                var addModel = new CameraModel()
                {
                    IsConstant = true,
                    CameraName= ResourceManager.GetResourceValue("Record_None"),
                    ID = ResourceManager.GetResourceValue("Record_None"),
                    LanguageKey= "Record_None"
                };
                addModel.CheckChangedEvent += Camera_CheckChangedEvent;
                Cameras.Add(addModel);
            });
        }

        /// <summary>
        /// Placeholder used only when no camera was listed; it is not subscribed to
        /// CheckChangedEvent, and IsNoDetected makes Camera_CheckChangedEvent disable the camera
        /// picker.
        /// </summary>
        private void AddNoDetectedCamare()
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                var addModel = new CameraModel();
                addModel.IsConstant = true;
                addModel.CameraName = ResourceManager.GetResourceValue("NODetect_Cemera");
                addModel.ID = ResourceManager.GetResourceValue("NODetect_Cemera");
                addModel.LanguageKey = "NODetect_Cemera";
                addModel.IsNoDetected = true;
                Cameras.Add(addModel);
            });
        }

        /// <summary>
        /// Loads microphones and, when remove is non-null, polls until the count reflects the
        /// change; the list is then rebuilt and a selection made on the main thread.
        /// </summary>
        private async Task LoadMicPhone(bool? remove = null)
        {
            // Count before the refresh; the retry loop compares new counts against it.
            int CurCount = micphones?.Count ?? 0;

            if (remove != null)
            {
                await Task.Run(() =>
               {
                   _multiMedia.RefreshDevice(DeviceEnum.Microphone);
               });
            }

            micphones = _multiMedia.Micphones;

            if (remove != null)
            {
                // Up to nine rounds, each with a 100 ms pause and a fresh refresh. Example: 2
                // microphones, one unplugged, and the first refresh still shows 2; the next round
                // shows 1 and the loop stops. An arrival waits until the count rises, and a
                // removal stops at once when there were none before.
                for (int retry = 1; retry < 10; retry++)
                {
                    if (remove == true)
                    {
                        if (CurCount > 0)
                        {
                            if (micphones == null || micphones.Count < CurCount)
                            {
                                System.Diagnostics.Trace.TraceInformation($"GetDriversAsyns:retry Break 1");
                                break;
                            }
                        }
                        else
                        {
                            System.Diagnostics.Trace.TraceInformation($"GetDriversAsyns:retry Break 2");
                            break;
                        }
                    }
                    else if (micphones != null && micphones.Count > CurCount)
                    {
                        System.Diagnostics.Trace.TraceInformation($"GetDriversAsyns:retry Break 3");
                        break;
                    }

                    ///  LoadMicPhone system Device idle  wait 100 ms
                    await Task.Delay(100);

                    // After the last round the refreshed list is kept even if its count never
                    // changed.
                    await Task.Run(() =>
                    {
                        _multiMedia.RefreshDevice(DeviceEnum.Microphone);
                    });

                    micphones = _multiMedia.Micphones;
                }
            }


            // Microphone entries get no CheckChangedEvent handler; a selection is applied only
            // through SelectedMicrophone.
            FunctionInvoke.InvokeByMainThread(() =>
            {
                MicrophoneModes = new ObservableCollection<AudioModeModel>();
                if (micphones != null && micphones.Any())
                {
                    foreach (var mic in micphones)
                    {
                        var micModel = new AudioModeModel()
                        {
                            IsDefault = false,
                            ID = mic.ID,
                            DisplayStr = mic.DisplayName
                        };



                        MicrophoneModes.Add(micModel);
                    }

                    AddNoneMicrophonr();
                }
                else
                {
                    AddNoDetectedMic();
                }

                string MiscrophoneID = ConfigTool.Instance.GetValueOfNode<string>(CRootKey.DeviceSetting, CSecondNodeKey.MicphoneId);

                // Order of choice: the saved ID from configuration, then an entry marked default,
                // then the first. Entries built above have IsDefault set to false.
                var defaultModel = MicrophoneModes.FirstOrDefault(j => j.ID == MiscrophoneID);

                // 选中默认，否则选中第一个
                if (defaultModel == null)
                {
                    defaultModel = MicrophoneModes.FirstOrDefault(j => j.IsDefault);
                    if (defaultModel == null)
                    {
                        defaultModel = MicrophoneModes.FirstOrDefault();
                    }
                }


                // SetSelected runs before the property is assigned, so the model state is set when
                // OnMicrophoneChanged runs.
                defaultModel.SetSelected();
                SelectedMicrophone = defaultModel;

            });

        }

        private void AddNoneMicrophonr()
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                AudioModeModel nonemodel = new AudioModeModel()
                {
                    IsConstant = true,
                    DisplayStr = ResourceManager.GetResourceValue("Record_None"),
                    ID = ResourceManager.GetResourceValue("Record_None"),
                    LanguageKey = "Record_None"
                };
                MicrophoneModes.Add(nonemodel);
            });
        }

        /// <summary>
        /// Shown when no microphone is found; besides the constant placeholder, it also resets the
        /// main window's microphone bar to -1.2.
        /// </summary>
        private void AddNoDetectedMic()
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                AudioModeModel nonemodel = new AudioModeModel();
                nonemodel.IsConstant = true;
                nonemodel.DisplayStr = ResourceManager.GetResourceValue("NODetect_Miscophone");
                nonemodel.ID = ResourceManager.GetResourceValue("NODetect_Miscophone");
                nonemodel.LanguageKey = "NODetect_Miscophone";
                nonemodel.IsNoDetected = true;
                MicrophoneModes.Add(nonemodel);
                var window = ServiceLocator.GetInstance<MainWindow>();
                window.PB_Microphone.Value = -1.2;
            });
        }

        /// <summary>
        /// A non-null remove refreshes the speaker list first; there is no retry loop here, unlike
        /// LoadMicPhone.
        /// </summary>
        private async Task LoadSpeaker(bool? remove = null)
        {
            if(remove!=null)
            {
                await Task.Run(() =>
                {
                    _multiMedia.RefreshDevice(DeviceEnum.SystemAudio);
                });
            }

            // Stored for later lookups in OnAudioChanged, SyncAppAudioPreview and AddAppAudio,
            // which match by ID or take the default speaker.
            speakers = _multiMedia.Speakers;

            FunctionInvoke.InvokeByMainThread(() =>
            {
                AudioModes = new ObservableCollection<AudioModeModel>();
                if (speakers != null && speakers.Any())
                {

                    foreach (var AudioMode in speakers)
                    {
                        var audioModel = new AudioModeModel()
                        {
                            IsDefault = AudioMode.IsDefault,
                            ID = AudioMode.ID,
                            DisplayStr = AudioMode.DisplayName
                        };

                        audioModel.CheckChangedEvent += SystemAudio_CheckChangedEvent;
                        AudioModes.Add(audioModel);
                    }


                    AddAppAndNoneAudio();


                }
                else
                {
                    AddNoDetectedAudio();
                }

                // The system default output is chosen first, then the first entry; the saved
                // configuration is not consulted for speakers.
                var defaultModel = AudioModes.FirstOrDefault(j => j.IsDefault);

                if (defaultModel == null)
                {
                    defaultModel = AudioModes.FirstOrDefault();
                }

                // 此时停启音频采集组件导致会客户端阻塞
                defaultModel.SetChecked(true);
                SelectedAudio = defaultModel;
            });

        }

        /// <summary>
        /// load the Appliction item in to Cut down app list.
        /// </summary>
        /// <returns></returns>
        internal async Task AddAppAudio()
        {
            // Rescans running apps and rebuilds the app group's list; on platforms without app
            // capture support nothing happens.
            if (!_multiMedia.IsSupprotApp) return;

            List<AppAudioModel> currentlist = null;

            // First call: creates the group with Loading true and adds it. Later calls return
            // while a scan is in progress; otherwise they snapshot the current app list and set
            // Loading.
            if (_appAudioModeModel == null)
            {
                _appAudioModeModel = new AudioModeModel();
                _appAudioModeModel.DisplayStr = ResourceManager.GetResourceValue("Record_SystemAudio_App");
                _appAudioModeModel.ID = "AppAudio";
                _appAudioModeModel.LanguageKey = "Record_SystemAudio_App";
                _appAudioModeModel.Loading = true;
                _appAudioModeModel.IsApp = true;
                _appAudioModeModel.CheckChangedEvent += SystemAudio_CheckChangedEvent;

                FunctionInvoke.InvokeByMainThread(() =>
                {
                    _appAudioModeModel.AppModels = new ObservableCollection<AppAudioModel>();

                    AudioModes.Add(_appAudioModeModel);
                });

            }
            else
            {
                if (_appAudioModeModel.Loading) return;

                _appAudioModeModel.Loading = true;
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    // The snapshot keeps the earlier check states, so apps that are still running
                    // stay checked after the rescan.
                    currentlist = _appAudioModeModel.AppModels.ToList();

                    // After LoadSpeaker replaced AudioModes the group entry is missing and is
                    // inserted again.
                    if (!AudioModes.Contains(_appAudioModeModel))
                    {
                        if (AudioModes.Any(p => p.IsConstant))
                        {
                            // Assumes the constant entry is last. Example: [A, B, None] becomes
                            // [A, B, App, None].
                            AudioModes.Insert(AudioModes.Count - 1, _appAudioModeModel);
                        }
                        else
                        {
                            AudioModes.Add(_appAudioModeModel);
                        }
                    }
                });
            }


            //  遍历系统中应用进程
            await _multiMedia.RefreshApp();

            // 下次开始录制根据当时选择状态添加
            var appsound = _multiMedia.AppSounds;

            // newlist collects the running processes that were checked before; it drives the
            // one-time restore below.
            var newlist = new List<AppSoundProcess>();

            var newModels = new List<AppAudioModel>();

            foreach (var app in appsound)
            {
                var AppModel = new AppAudioModel() { DisplayName = app.DisplayName, Pid = app.pid };

                if (currentlist != null)
                {
                    // Matched entries are removed from the snapshot, so whatever is left
                    // afterwards belongs to apps that are no longer running.
                    var old = currentlist.Find(p => p.Pid == app.pid);
                    //  如果用户选中的过应用就继续选中
                    if (old != null)
                    {
                        if (old.IsChecked == true)
                        {
                            AppModel.SetChecked(true);
                            newlist.Add(app);
                        }

                        currentlist.Remove(old);
                    }
                }

                AppModel.CheckChangedEvent += Appaudio_CheckChangedEvent;
                newModels.Add(AppModel);
            }


            // Runs at most once after each OnAudioChanged: if any previously checked app is still
            // running, the InitialJson speaker context and the preview are restored from it.
            if (_RestoringAduio && newlist.Count > 0)
            {
                _RestoringAduio = false;

                // AudioContaxt exists here because OnAudioChanged calls
                // UpdateInitialJsonAudioContext before it sets _RestoringAduio.
                initialJson.AudioContaxt.Speaker = new AudioDeviceInitial();
                initialJson.AudioContaxt.Speaker.Id = _appAudioModeModel.ID;
                initialJson.AudioContaxt.Speaker.Appids = newlist.Select(p => p.pid).ToArray();

                // Same rule as SyncAppAudioPreview: one app is previewed directly, several use the
                // default output and exclude this process.
                if (newlist.Count == 1)
                {
                    _multiMedia.OpenApp(newlist[0].pid, true);
                }
                else if (newlist.Count > 1)
                {
                    //app模式 包含多个APP 且所选音频输出为默认输出设备：会采集我们自己声音，进行排除
                    initialJson.AudioContaxt.Speaker.ExcludePid = (uint)Process.GetCurrentProcess().Id;

                    // 打开应用音频输出设备预览
                    var speaker = speakers.FirstOrDefault(j => j.IsDefault);
                    if (speaker != null)
                    {
                        _multiMedia.OpenSpeaker(speaker.ID,true);
                    }
                }
            }

            // Checked apps that disappeared from the scan have their capture closed.
            if (currentlist != null && currentlist.Any())
            {
                foreach (var item in currentlist)
                {
                    if (item.IsChecked == true)
                    {
                        _multiMedia.CloseApp(item.Pid);
                    }
                }
            }


            // The list is cleared and refilled in place on the main thread, so bindings to the
            // existing collection see the change; Loading is cleared last, which allows the next
            // scan.
            FunctionInvoke.InvokeByMainThread(() =>
            {
                _appAudioModeModel.AppModels.Clear();
                foreach (var item in newModels)
                {
                    _appAudioModeModel.AppModels.Add(item);
                }
                _appAudioModeModel.RefreshSuffix();
                _appAudioModeModel.Loading = false;
            });
        }

        /// <summary>
        /// The app group is added first and the None entry last, so the constant entry ends the
        /// list and the Insert in AddAppAudio can keep the group ahead of it.
        /// </summary>
        private void AddAppAndNoneAudio()
        {
            if(_multiMedia.IsSupprotApp)
            {
                ///不可异步调用，导致安装AddNoneAudio:Constant類型排在App類型之前
                AddAppAudio();
            }
         
            // AddAppAudio is not awaited; its code up to the first await, including adding a new
            // group entry, runs before this None entry is appended.
            FunctionInvoke.InvokeByMainThread(() =>
            {
                AudioModeModel nonemodel = new AudioModeModel()
                {
                    IsConstant = true,
                    DisplayStr = ResourceManager.GetResourceValue("Record_None"),
                    ID = ResourceManager.GetResourceValue("Record_None"),
                    LanguageKey = "Record_None"
                };
                nonemodel.CheckChangedEvent += SystemAudio_CheckChangedEvent;
                AudioModes.Add(nonemodel);
            });
        }
        /// <summary>
        /// Runs for every app check change. Checking any app also checks the group entry if it is
        /// not checked yet; the preview, suffix and InitialJson context are then updated for both
        /// checks and unchecks.
        /// </summary>
        void Appaudio_CheckChangedEvent(ChangedArgs obj)
        {
            if (obj.Model.IsChecked == true)
            {
                if (_appAudioModeModel.IsChecked != true)
                {
                    _appAudioModeModel.SetChecked(true,true);
                }
            }

            // Recomputes the preview from the new set of checked apps, for example moving from one
            // app to the default output when a second app is checked.
            SyncAppAudioPreview();

            _appAudioModeModel.RefreshSuffix();

            UpdateInitialJsonAudioContext();
        }

        /// <summary>
        /// Only checks are acted on. Constant entries disable the resolution picker, and the
        /// not-detected entry also disables the camera picker, before SelectedCamera triggers
        /// OnCameraChanged.
        /// </summary>
        void Camera_CheckChangedEvent(ChangedArgs obj)
        {
            if (obj.Model.IsChecked == true)
            {
                if (obj.Model is CameraModel model)
                {
                    if (model == null) return;
                    if (model.IsConstant)
                    {
                        IsCameraResolutiuonsEnabled = false;
                       
                    }
                    else
                    {
                        IsCameraResolutiuonsEnabled = true;
                    }

                    IsCameraEnabled = !model.IsNoDetected;
                    SelectedCamera = model;
                }

            }
        }

        /// <summary>
        /// Only checks are acted on; the constant flag is copied to isStopAudio and the
        /// not-detected flag disables the audio picker before SelectedAudio runs OnAudioChanged.
        /// </summary>
        private void SystemAudio_CheckChangedEvent(ChangedArgs obj)
        {
            if (obj.Model.IsChecked == true)
            {
                if (obj.Model is AudioModeModel model)
                {
                    if (model == null) return;
                    isStopAudio = model.IsConstant;

                    IsSystemAudioEnabled = !model.IsNoDetected;
                    SelectedAudio = model;
                }
            }
        }

        /// <summary>
        /// Shown when no output device is found; besides the constant placeholder, it also resets
        /// the main window's audio bar to -1.2.
        /// </summary>
        private void AddNoDetectedAudio()
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                AudioModeModel nonemodel = new AudioModeModel();

                nonemodel.IsConstant = true;
                nonemodel.DisplayStr = ResourceManager.GetResourceValue("NODetect_SystemAudio");
                nonemodel.ID = ResourceManager.GetResourceValue("NODetect_SystemAudio");
                nonemodel.LanguageKey = "NODetect_SystemAudio";
                nonemodel.IsNoDetected = true;

                AudioModes.Add(nonemodel);

                var window = ServiceLocator.GetInstance<MainWindow>();
                window.PB_Audio.Value = -1.2;
            });
        }


        /// <summary>
        /// For the app entry, rescans apps and reports true only if some app is checked afterwards;
        /// any other selection returns true right away. If a scan is already running, AddAppAudio
        /// returns early and the current list is checked.
        /// </summary>
        internal async Task<bool> CheckAppDevice()
        {
            if (!_selectedAudio.IsApp) return true;

            await AddAppAudio();
            if (_selectedAudio.AppModels.Any(p => p.IsChecked == true))
            {
                return true;
            }
            else
            {
                return false;

            }
        }


        /// <summary>
        /// Only the microphone flag is retried. Example: Microphone | SystemAudio with a successful
        /// reopen returns SystemAudio and clears Microphone in the shared OpenFailedType as well.
        /// </summary>
        internal async Task<DeviceEnum> RetryConnectDevice(DeviceEnum openFailedType)
        {
            var ret = openFailedType;

            /// 麦克风
            if (openFailedType.HasFlag(DeviceEnum.Microphone))
            {
                if (await _multiMedia.OpenMicrophone(SelectedMicrophone.ID))
                {
                    ret &= ~DeviceEnum.Microphone;

                    DeviceManager.Instance.OpenFailedType &= ~DeviceEnum.Microphone;
                }
            }

            return ret;
        }

        /// <summary>
        /// Set through NoticeRecordDeviceWindow and used only for the monitor-removal check.
        /// </summary>
        private AllaZo.View.Windows.Device.RecordDeviceWindow _recordDeviceWindow;
        /// <summary>
        /// Armed by OnAudioChanged and cleared by AddAppAudio once it has restored at least one
        /// still-running app.
        /// </summary>
        private bool _RestoringAduio = false;

        internal void NoticeRecordDeviceWindow(RecordDeviceWindow recordDeviceWindow)
        {
            _recordDeviceWindow = recordDeviceWindow;
        }
    }
}
