using Core.MD.Render;
using Core.MD.Render.Model;
using NamePipe.Core.IPC;
using Newtonsoft.Json;
using Service.Android;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Media;
using Utilities.AppTool;

namespace Core.MirroringConnection.Connection
{
    /// <summary>
    /// Mirrors one Android phone through the recording helper, which runs scrcpy for it: the helper
    /// is told the device (Android.Init) and starts its preview (Android.StartPreview); frames come
    /// back through AndroidPreviewReader and go out as VideoFreamArgs, as AppleUSBConnection does
    /// for iPhones.
    /// </summary>
    public class AndroidScrcpyConnection
    {
        private static readonly object _lockInit = new object();
        private static AndroidScrcpyConnection _instance;
        private readonly object _lockSession = new object();
        private AndroidPreviewReader _reader;
        private int _session;
        private bool _connecting;
        private IntPtr _frameBuffer = IntPtr.Zero;
        private int _frameBufferSize;

        public static AndroidScrcpyConnection Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null) _instance = new AndroidScrcpyConnection();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Set by the program once the helper has started.
        /// </summary>
        public RecordShellClient ShellClient { get; set; }

        /// <summary>
        /// adb serial number of the phone to mirror.
        /// </summary>
        public string DeviceNumber { get; set; }

        /// <summary>
        /// host:port of a phone on the network; when set it is used instead of DeviceNumber.
        /// </summary>
        public string IPport { get; set; }

        /// <summary>
        /// The settings of the last Android.Init, kept with a recording of the phone.
        /// </summary>
        public string LastInitArgs { get; private set; }

        /// <summary>
        /// The recording capture's frame sink, called before OnFrameCallback.
        /// </summary>
        public Action<VideoFreamArgs> CallBackFrame;

        public event Action OnConnected;
        public event Action OnDisConnected;
        public event Action<VideoFreamArgs> OnFrameCallback;
        public event Action<ImageSource> OnPreviewBitmapReady;
        public event Action OnUnderlyingProcessRestarted;

        private AndroidScrcpyConnection() { }

        public void Init()
        {
            if (ShellClient == null) return;
            ShellClient.ProcessRestarted -= Client_ProcessRestarted;
            ShellClient.ProcessRestarted += Client_ProcessRestarted;
        }

        private void Client_ProcessRestarted() => OnUnderlyingProcessRestarted?.Invoke();

        /// <summary>
        /// Runs in the background; OnConnected follows the first frame, which is awaited for 15
        /// seconds like the iPhone's. A failed start is traced and undone.
        /// </summary>
        public void Connect(ConnectFromType from)
        {
            var client = ShellClient;
            string serial = string.IsNullOrEmpty(IPport) ? DeviceNumber : IPport;
            int session;
            lock (_lockSession) { session = ++_session; _connecting = true; }
            _ = Task.Run(() =>
            {
                try
                {
                    if (client == null || !client.IsConnected)
                    {
                        throw new InvalidOperationException("RecordShellClient is not connected");
                    }
                    var args = new { serial, from = from.ToString(), logPath = ApplicationTool.GetErrorLogPath(), isDecodeWidthYUV = RenderEntry.Instance.IsDecodeWidthYUV };
                    LastInitArgs = JsonConvert.SerializeObject(args);
                    var res = client.SendCommand("Android.Init", args);
                    if (res.Success) res = client.SendCommand("Android.StartPreview");
                    if (!res.Success)
                    {
                        throw new InvalidOperationException(res.ErrorMessage);
                    }
                    var reader = new AndroidPreviewReader(client.InstanceId);
                    reader.PreviewFrameReady += bmp => OnPreviewBitmapReady?.Invoke(bmp);
                    reader.RawFrameReady += OnRawFrame;
                    lock (_lockSession)
                    {
                        if (session != _session) return;
                        _reader = reader;
                    }
                    if (!reader.Start() || !reader.WaitForFirstFrame(15000))
                    {
                        throw new TimeoutException("no frame from the phone");
                    }
                    Trace.TraceInformation($"Android device [{serial}] connected");
                    OnConnected?.Invoke();
                }
                catch (Exception ex)
                {
                    Trace.TraceError($"Android device [{serial}] connect failed: " + ex.Message);
                    if (session == _session) StopConnect();
                }
            });
        }

        /// <summary>
        /// The helper hands the frame as Y, V, U planes when it decodes to YUV, else as one BGRX
        /// plane; it is copied to one unmanaged buffer that the next frame overwrites.
        /// </summary>
        private void OnRawFrame(byte[] data, int width, int height, int pitch)
        {
            var frame = new VideoFreamArgs { Length = data.Length, Width = width, Height = height, Stride = pitch, Ypitch = pitch };
            lock (RenderEntry.GlobalBufferLock)
            {
                if (_frameBufferSize != data.Length)
                {
                    if (_frameBuffer != IntPtr.Zero) Marshal.FreeHGlobal(_frameBuffer);
                    _frameBuffer = Marshal.AllocHGlobal(data.Length);
                    _frameBufferSize = data.Length;
                }
                Marshal.Copy(data, 0, _frameBuffer, data.Length);
            }
            frame.Buffer = frame.Yplane = _frameBuffer;
            if (RenderEntry.Instance.IsDecodeWidthYUV)
            {
                frame.ColorFormat = ColorFormat.YUY2;
                frame.Upitch = frame.Vpitch = pitch / 2;
                frame.Vplane = _frameBuffer + pitch * height;
                frame.Uplane = frame.Vplane + frame.Vpitch * ((height + 1) / 2);
            }
            else
            {
                frame.ColorFormat = ColorFormat.BGRX;
            }
            CallBackFrame?.Invoke(frame);
            OnFrameCallback?.Invoke(frame);
        }

        /// <summary>
        /// Must run on the UI thread, which owns the preview image.
        /// </summary>
        public void UpdatePreview() => _reader?.UpdatePreview();

        public void StopConnect()
        {
            AndroidPreviewReader reader;
            bool connecting;
            lock (_lockSession)
            {
                _session++;
                reader = _reader;
                _reader = null;
                connecting = _connecting;
                _connecting = false;
            }
            // A connect stopped during Init has no reader yet, but the helper may be previewing.
            if (!connecting) return;
            reader?.Dispose();
            var client = ShellClient;
            _ = Task.Run(() => client?.SendCommand("Android.StopPreview"));
            lock (RenderEntry.GlobalBufferLock)
            {
                if (_frameBuffer != IntPtr.Zero) Marshal.FreeHGlobal(_frameBuffer);
                _frameBuffer = IntPtr.Zero;
                _frameBufferSize = 0;
            }
            OnDisConnected?.Invoke();
        }
    }
}
