/*
 * Exposes audio capture control through a process-wide singleton that sends each operation as a
 * named command to an attached RecordShellClient. It turns each reply into device lists or success
 * flags. SetRecordShellClient must be called first: until a connected client is attached, every
 * request returns a failed response without being sent. Attaching also opens a 12-byte
 * shared-memory block named after the client's InstanceId and starts a 50 ms timer that reads
 * three peak levels from it and raises the matching events. Attaching another client, or null,
 * first tears that down.
 */
using System;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NamePipe.Core.IPC;

namespace Service.MultiMediaRecord.API
{
    /// <summary>
    /// Callback signatures used by the native recorder imports in MultiMediaAPI.
    /// </summary>
    public delegate void FreamCallBack(IntPtr buffer, IntPtr user);
    public delegate void PCMPeakLevelCallBack(float level, IntPtr user);
    public delegate void DeviceChangedCallback(EDataFlow flow, ERole role, IntPtr pwstrDeviceId);

    /// <summary>
    /// Entry shape read from the device and app-sound replies; Pid is the field RefreshApp copies
    /// for app sources.
    /// </summary>
    public class DeviceDTO
    {
        public string DisplayName { get; set; }
        public string ID { get; set; }
        public bool IsDefault { get; set; }
        public uint Pid { get; set; }
    }

    public class AudioCaptureDaemon
    {
        private static readonly AudioCaptureDaemon _instance = new AudioCaptureDaemon();
        public static AudioCaptureDaemon Instance => _instance;

        private NamePipe.Core.IPC.RecordShellClient _recordShellClient;
        private MemoryMappedFile _audioPeakMmf;
        private MemoryMappedViewAccessor _audioPeakAccessor;
        private System.Timers.Timer _peakTimer;

        /// <summary>
        /// Raised from the peak timer's Elapsed handler, which runs on a thread-pool thread, so
        /// subscribers must not assume a UI thread.
        /// </summary>
        public event Action<float> OnMicPeakLevel;
        public event Action<float> OnSpkPeakLevel;
        public event Action<float> OnAppPeakLevel;
        public event Action<int,int,string> OnDeviceChanged;

        private AudioCaptureDaemon() { }

        public void SetRecordShellClient(NamePipe.Core.IPC.RecordShellClient client)
        {
            // Teardown order matters: the timer stops first so no new tick reads, then the view is
            // disposed before the mapping it was created from.
            if (_recordShellClient != null)
            {
                _recordShellClient.StdOutputReceived -= Client_StdOutputReceived;
                _peakTimer?.Stop();
                _peakTimer?.Dispose();
                _peakTimer = null;
                _audioPeakAccessor?.Dispose();
                _audioPeakMmf?.Dispose();
                _audioPeakAccessor = null;
                _audioPeakMmf = null;
            }
            _recordShellClient = client;
            if (_recordShellClient != null)
            {
                _recordShellClient.StdOutputReceived += Client_StdOutputReceived;
                try
                {
                    // CreateOrOpen lets whichever process gets here first create the block; 12
                    // bytes hold three 4-byte floats, mic at offset 0, speaker at 4 and app at 8.
                    string pname = "Local\\Allazo_AudioPeakLevel_" + client.InstanceId;
                    _audioPeakMmf = MemoryMappedFile.CreateOrOpen(pname, 12, MemoryMappedFileAccess.ReadWrite);
                    _audioPeakAccessor = _audioPeakMmf.CreateViewAccessor(0, 12, MemoryMappedFileAccess.Read);
                    _peakTimer = new System.Timers.Timer(50);
                    _peakTimer.Elapsed += (s, e) =>
                    {
                        if (_audioPeakAccessor == null) return;
                        float mic = _audioPeakAccessor.ReadSingle(0);
                        float spk = _audioPeakAccessor.ReadSingle(4);
                        float app = _audioPeakAccessor.ReadSingle(8);
                        // A negative value suppresses that event for the tick; e.g. mic 0.4, spk
                        // -1, app 0 raises the mic and app events only.
                        if (mic >= 0) OnMicPeakLevel?.Invoke(mic);
                        if (spk >= 0) OnSpkPeakLevel?.Invoke(spk);
                        if (app >= 0) OnAppPeakLevel?.Invoke(app);
                    };
                    _peakTimer.Start();
                }
                catch (Exception ex)
                {
                    // A mapping failure leaves the client attached and commands working, only
                    // without peak events.
                    System.Diagnostics.Trace.TraceWarning("[AudioCaptureDaemon] Shared memory init failed: " + ex.Message);
                }
            }
        }

        private void Client_StdOutputReceived(string output)
        {
            // Only output starting with '{' is parsed as JSON, and parse errors are swallowed so
            // they never escape the output handler.
            if (string.IsNullOrEmpty(output) || !output.StartsWith("{")) return;
            try
            {
                JObject.Parse(output);
            }
            catch { }
        }



        /// <summary>
        /// Central gate for every command: a missing or disconnected client yields a logged error
        /// and a failed IPCResponse instead of a send. Otherwise the call waits in SendCommand with
        /// a timeout argument of 10000.
        /// </summary>
        private IPCResponse SendRequest(string action, object parameters = null)
        {
            if (_recordShellClient == null || !_recordShellClient.IsConnected)
            {
                System.Diagnostics.Trace.TraceError($"[AudioCaptureDaemon] Not connected to RecordShellClient for action {action}");
                return new IPCResponse { Success = false };
            }

            return _recordShellClient.SendCommand(action, parameters, 10000);
        }

        // --- Audio Kernel API Exposures ---
        public IntPtr CreateMediaFileWrite() => IntPtr.Zero;
        public IntPtr CreateMediaFileWorker(IntPtr ctx, String path, WorkerEnum type) => IntPtr.Zero;
        /// <summary>
        /// A null result from GetData is replaced by an empty list, so callers can enumerate
        /// without a null check.
        /// </summary>
        public List<DeviceDTO> GetMicDevices() => SendRequest("AudioCapture.GetMicDevices").GetData<List<DeviceDTO>>() ?? new List<DeviceDTO>();
        public List<DeviceDTO> GetSpkDevices() => SendRequest("AudioCapture.GetSpkDevices").GetData<List<DeviceDTO>>() ?? new List<DeviceDTO>();
        public List<DeviceDTO> GetAppSounds(IntPtr ctx) => SendRequest("AudioCapture.GetAppSounds").GetData<List<DeviceDTO>>() ?? new List<DeviceDTO>();
        
        public Int64[] FilmStop(IntPtr ctx, int cancel = 0) => new long[0];
        public bool FilmRecording(IntPtr ctx) => true;
        public bool FilmPause(IntPtr ctx) => true;
        public bool FilmResume(IntPtr ctx) => true;

        public bool OpenMic(IntPtr ctx, string id) => SendRequest("AudioCapture.OpenMic", new { id = id }).Success;
        public bool CloseMic(IntPtr ctx) => SendRequest("AudioCapture.CloseMic").Success;
        /// <summary>
        /// excludePid travels with the request; 0 is what MultiMediaRecord sends when no process is
        /// to be left out.
        /// </summary>
        public bool OpenSkp(IntPtr ctx, string id, UInt32 excludePid = 0) => SendRequest("AudioCapture.OpenSkp", new { id = id, excludePid = excludePid }).Success;
        public bool CloseSkp(IntPtr ctx) => SendRequest("AudioCapture.CloseSkp").Success;
        public bool OpenApp(IntPtr ctx, UInt32 pid, bool enable) => SendRequest("AudioCapture.OpenApp", new { pid = pid, enable = enable }).Success;
        public bool CloseApp(IntPtr ctx, UInt32 pid) => SendRequest("AudioCapture.CloseApp", new { pid = pid }).Success;
        /// <summary>
        /// Reads a boolean from the reply data rather than from the Success flag.
        /// </summary>
        public bool CheckSupportAppAudio(IntPtr ctx) => SendRequest("AudioCapture.CheckSupportAppAudio").GetData<bool>();
    }
}
