/*
 * Implements IMultiMediaRecord as a thin layer over the AudioCaptureDaemon singleton. Each open,
 * close and refresh call becomes a daemon request, run through Task.Run for the async members, and
 * device replies are copied into model lists. The constructor forwards the daemon's three
 * peak-level events and asks once whether app audio capture is supported, so that answer is fixed
 * for the instance. systemAudioEnum is state shared by the open and close paths: OpenSpeaker and
 * OpenApp set it, and CloseSpeaker reads it to choose which capture to close.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Service.MultiMediaRecord.API;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using NamePipe.Core.IPC;
using Service.MultiMediaRecord.Models;


namespace Service.MultiMediaRecord
{

    public delegate void PeakLevelHandle(float level);
    public delegate void DeviceChangeHandle(string ID);

    public interface IMultiMediaRecord
    {
        event PeakLevelHandle ListenMicPeakLevelEvent;
        event PeakLevelHandle ListenSpkPeakLevelEvent;
        event PeakLevelHandle ListenAppPeakLevelEvent;
        event DeviceChangeHandle ListenDeviceChangeEvent;
        void SetMicVolume(double volume);
        void SetSpkVolume(float v);

        List<MultiMediaDevice> Micphones { get; }
        List<MultiMediaDevice> Speakers { get; }
        List<AppSoundProcess> AppSounds { get; }

        WorkerEnum systemAudioEnum { get; set; }
        bool IsSupprotApp { get; }



        Task<bool> OpenMicrophone(string deviceId);

        Task<bool> CloseMicrophone();

        Task<bool> OpenSpeaker(string deviceId, bool isDefault);

        Task<bool> CloseSpeaker();

        Task<bool> OpenApp(uint pid, bool isEnable = true);

        Task<bool> CloseApp(uint pid);

        bool StartRecord();

        bool PauseRecord();

        bool ResumeRecord();
        void EndRecord(out Int64[] getResult);

        bool CancelRecord();

        void RefreshDevice(DeviceEnum targetTypes);

        bool RestartRecord();
        Task<bool> RefreshApp();

    }

    /// <summary>
    /// Bit flags, so targets combine with |; RefreshDevice acts on Microphone and SystemAudio only.
    /// </summary>
    [Flags]
    public enum DeviceEnum
    {
        Microphone = 0x0001,
        SystemAudio = 0x0002,
        Camera = 0x0004
    }

    public class MultiMediaRecord : IMultiMediaRecord
    {
        /// <summary>
        /// Each list is replaced by a new instance on refresh, so a reference taken earlier from
        /// the property keeps the old contents.
        /// </summary>
        List<MultiMediaDevice> _micphones = new List<MultiMediaDevice>();
        List<AppSoundProcess> _appSounds = new List<AppSoundProcess>();
        List<MultiMediaDevice> _speakers = new List<MultiMediaDevice>();
        public List<MultiMediaDevice> Micphones => _micphones;
        public List<AppSoundProcess> AppSounds => _appSounds;
        public List<MultiMediaDevice> Speakers => _speakers;
        /// <summary>
        /// Defaults to SOUND_SKP, so CloseSpeaker sends CloseSkp unless a later OpenApp switched
        /// the mode.
        /// </summary>
        public WorkerEnum systemAudioEnum { get; set; } = WorkerEnum.SOUND_SKP;
        public event PeakLevelHandle ListenMicPeakLevelEvent;
        public event PeakLevelHandle ListenSpkPeakLevelEvent;
        public event PeakLevelHandle ListenAppPeakLevelEvent;
        public event DeviceChangeHandle ListenDeviceChangeEvent;

        public bool IsSupprotApp { get; }
        bool _useExcludSelf;
        string _micFileName;
        string _spkFileName;
        string _MicFullPath;
        string _SpkFullPath;
        bool _isOpenSpeaker = false;

        public MultiMediaRecord()
        {
            var daemon = AudioCaptureDaemon.Instance;
            // These lambdas run on the daemon's timer thread, so this object's peak events are
            // raised there too.
            daemon.OnMicPeakLevel += (level) => ListenMicPeakLevelEvent?.Invoke(level);
            daemon.OnSpkPeakLevel += (level) => ListenSpkPeakLevelEvent?.Invoke(level);
            daemon.OnAppPeakLevel += (level) => ListenAppPeakLevelEvent?.Invoke(level);
            // A synchronous daemon request; if no connected client is attached yet, nothing is
            // sent and the property keeps whatever a failed reply produces.
            IsSupprotApp = CheckSupportAppAudio();
        }

        public void RefreshDevice(DeviceEnum targetTypes)
        {
            // Each flag is tested on its own; e.g. Microphone | SystemAudio (3) rebuilds both
            // lists, while Camera (4) alone changes nothing.
            if ((targetTypes & DeviceEnum.Microphone) == DeviceEnum.Microphone)
            {
                _micphones = AudioCaptureDaemon.Instance.GetMicDevices().Select(d => new MultiMediaDevice
                {
                    DisplayName = d.DisplayName,
                    ID = d.ID,
                    IsDefault = d.IsDefault
                }).ToList();
            }
            if ((targetTypes & DeviceEnum.SystemAudio) == DeviceEnum.SystemAudio)
            {
                _speakers= AudioCaptureDaemon.Instance.GetSpkDevices().Select(d => new MultiMediaDevice
                {
                    DisplayName = d.DisplayName,
                    ID = d.ID,
                    IsDefault = d.IsDefault
                }).ToList();
            }
        }

        public Task<bool> RefreshApp()
        {
            // Runs the request on the thread pool and swaps in a new list. The task completes with
            // true after the swap, and an exception from the request faults it instead.
            // ExcutableName is left unset.
            return Task.Run(() =>
            {
                _appSounds = AudioCaptureDaemon.Instance.GetAppSounds(IntPtr.Zero).Select(a => new AppSoundProcess
                {
                    pid = a.Pid,
                    DisplayName = a.DisplayName
                }).ToList();
                return true;
            });
        }

        public Task<bool> InitAppAudio()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// 初始化录制
        /// </summary>
        /// <param name="recordDir">录制目录</param>
        /// <param name="micFileName">麦克风录制文件名</param>
        /// <param name="spkFileName">扬声器录制文件名</param>
        public void InitRecord(string recordDir, string micFileName, string spkFileName)
        {
            _micFileName = micFileName;
            _spkFileName = spkFileName;
            // Path.Combine keeps recordDir unless the file name is rooted; e.g. "rec" and
            // "mic.wav" give rec\mic.wav on Windows.
            _MicFullPath = Path.Combine(recordDir, micFileName);
            _SpkFullPath = Path.Combine(recordDir, spkFileName);
        }

        public Task<bool> OpenMicrophone(string deviceId)
        {
            return Task.Run(() =>
            {
                // An empty id returns false before closing anything, so the currently open mic
                // stays open.
                if (string.IsNullOrEmpty(deviceId)) return false;
                // Closes any open mic before opening the requested one, so switching devices is a
                // single call.
                AudioCaptureDaemon.Instance.CloseMic(IntPtr.Zero);
                // 保持阻塞直到启动完成
                return AudioCaptureDaemon.Instance.OpenMic(IntPtr.Zero, deviceId);
            });
        }

        /// <summary>
        /// When isExclude is true and app audio is supported, the current process id is sent as
        /// excludePid; every other case sends 0. All three branches set systemAudioEnum to
        /// SOUND_SKP so CloseSpeaker later sends CloseSkp. _useExcludSelf records whether the
        /// exclusion was requested.
        /// </summary>
        public Task<bool> OpenSpeaker(string deviceId, bool isExclude)
        {
            return Task.Run(() =>
            {
                if (string.IsNullOrEmpty(deviceId)) return false;
                if (isExclude)
                {
                    if (IsSupprotApp)
                    {
                        _useExcludSelf = true;
                        systemAudioEnum = WorkerEnum.SOUND_SKP;
                        var pid = (UInt32)Process.GetCurrentProcess().Id;
                        return AudioCaptureDaemon.Instance.OpenSkp(IntPtr.Zero, deviceId, pid);
                    }
                    else
                    {
                        _useExcludSelf = false;
                        systemAudioEnum = WorkerEnum.SOUND_SKP;
                        return AudioCaptureDaemon.Instance.OpenSkp(IntPtr.Zero, deviceId, 0);
                    }
                }
                else
                {
                    _useExcludSelf = false;
                    systemAudioEnum = WorkerEnum.SOUND_SKP;
                    return AudioCaptureDaemon.Instance.OpenSkp(IntPtr.Zero,deviceId, 0);
                }
            });
        }

        public Task<bool> MobilOpenSpeaker(string deviceName)
        {
            return Task.Run(() =>
            {
                // Returns false at once for an empty name; otherwise the name goes out as the
                // device id with excludePid left at 0, and systemAudioEnum is not touched.
                return !string.IsNullOrEmpty(deviceName) && AudioCaptureDaemon.Instance.OpenSkp(IntPtr.Zero, deviceName);
            });
        }

        public Task<bool> OpenApp(uint pid, bool isEnable = true)
        {
            // pid 0 is rejected synchronously with an already-completed false task, before any
            // state changes.
            if (pid == 0) return Task.FromResult(false);
            _isOpenSpeaker = false;
            // Set before the request runs and kept even if it fails, so a later CloseSpeaker sends
            // CloseApp with pid 0 instead of CloseSkp.
            systemAudioEnum = WorkerEnum.SOUND_APP;
            return Task.Run(() =>
            {
                // 保持阻塞以防启动失败
                return AudioCaptureDaemon.Instance.OpenApp(IntPtr.Zero,pid, isEnable);
            });
        }

        public bool CheckSupportAppAudio()
        {
            return AudioCaptureDaemon.Instance.CheckSupportAppAudio(IntPtr.Zero);
        }

        public bool PauseRecord()
        {
            return true;
        }
        public bool ResumeRecord()
        {
            return true;
        }

        public bool CancelRecord()
        {
            return true;
        }

        public bool StartRecord()
        {
            return true;
        }

        public void EndRecord(out Int64[] results)
        {
            results = new Int64[5];
        }
        public bool RestartRecord()
        {
            return true;
        }

        public void SetMicVolume(double volume)
        {
        }

        public void SetSpkVolume(float v)
        {
        }

        public Task<bool> CloseSpeaker()
        {
            return Task.Run(() =>
            {
                // Chooses the close request from the mode left by the last OpenSpeaker or OpenApp;
                // in app mode the pid sent is 0, not the pid that was opened.
                if (systemAudioEnum != WorkerEnum.SOUND_APP)
                    return AudioCaptureDaemon.Instance.CloseSkp(IntPtr.Zero);
                else
                    return AudioCaptureDaemon.Instance.CloseApp(IntPtr.Zero, 0);
            });
        }

        public Task<bool> CloseMicrophone()
        {
            return Task.Run(() =>
            {
                return AudioCaptureDaemon.Instance.CloseMic(IntPtr.Zero);
            });
        }

        public Task<bool> CloseApp(uint pid)
        {
            return Task.Run(() =>
            {
                return AudioCaptureDaemon.Instance.CloseApp(IntPtr.Zero,pid);
            });

        }
    }
}
