// Stand-in for the phone mirroring engine (Core.MD: its frame renderer and PCM player, the native
// iOS USB mirroring API and the Wi-Fi mirroring transit), with only the members the program calls.
// It drives no GPU, device or network: the renderer tracks the size of the frames pushed to it,
// the connect center hands requests to its subscribers, and the USB API keeps what it is given
// and finds no device.
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Core.MD.Render.Model;
using Core.MD.Transit.Model;

namespace Core.MD.Render.Model
{
    public enum ColorFormat { BGRA32, BGRX, YUY2 }

    public struct VideoFreamArgs
    {
        public int Length, Width, Height, Stride, Ypitch, Upitch, Vpitch;
        public IntPtr Buffer, Yplane, Uplane, Vplane;
        public ColorFormat ColorFormat;
        public long SampleTime;
        public float Progress;
    }

    public class FrameSize
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }
}

namespace Core.MD.Render
{
    public class RenderEntry
    {
        public static readonly object GlobalBufferLock = new object();
        public static RenderEntry Instance { get; } = new RenderEntry();
        private int _width, _height;

        /// <summary>The stand-in takes packed BGRA frames, so no helper is asked to decode to YUV.</summary>
        public bool IsDecodeWidthYUV => false;
        public bool IsSync { get; private set; }
        public event Action<FrameSize> FrameSizeChagedEvent;

        public Task InitAsync() => Task.CompletedTask;
        public void InitPCMPlayer(bool enable) { }
        public void SetSync(bool sync) => IsSync = sync;

        public void PushFrame(VideoFreamArgs frame)
        {
            if (frame.Width == _width && frame.Height == _height) return;
            _width = frame.Width;
            _height = frame.Height;
            FrameSizeChagedEvent?.Invoke(new FrameSize { Width = _width, Height = _height });
        }

        public void Clear() => _width = _height = 0;
    }
}

namespace Core.MD.Render.API.iOS
{
    public enum STATE_CODE { REPORT_MSG_CODE_WAITING = 0 }

    [StructLayout(LayoutKind.Sequential)]
    public struct WindowStatus
    {
        public int iScreenW, iScreenH, iIPad;
    }

    public delegate IntPtr CallBackGetHwnd(ulong id);
    public delegate int CallBackReportMsg(int code);
    public delegate int CallBackWndState(ref WindowStatus window);
    public delegate int CallBackGetValue();

    [StructLayout(LayoutKind.Sequential)]
    public class CallBackMsg
    {
        public CallBackGetHwnd m_CallBackGetHwnd;
        public CallBackReportMsg m_CallBackReportMsg;
        public CallBackWndState m_CallBackWndState;
        public CallBackGetValue m_CallBackGetDecodeMode, m_CallBackGetDisplayMode, m_CallBackGetRenderMode, m_CallBackGetRotateAngle, m_CallBackGetRecordStatus;
    }

    public static class USB
    {
        private static CallBackMsg _callBack;
        private static string _logPath;

        public static int Init(CallBackMsg callBack) { _callBack = callBack; return 0; }
        public static int SetLogPath(string path) { _logPath = path; return 0; }
        public static void Connect() { }
        public static void Disconnect() { }
        /// <summary>No device is attached to the stand-in, so none is trusted.</summary>
        public static int GetTrustState() => 0;
    }
}

namespace Core.MD.Transit.Model
{
    /// <summary>The engine's mirroring kinds; the program only passes the value on.</summary>
    public enum MirroringMode { }

    public class TransitDataBase
    {
        public string identity;
        public ulong pts;
        public byte[] data;
        public IntPtr dataPtr;
        public int dataPtrlength;
        public byte flags;
        public bool isKeyFrams;
    }
}

namespace Core.MD.Transit
{
    public class ConnectCenter
    {
        public static ConnectCenter Instance { get; } = new ConnectCenter();
        public event Func<string, bool> EventRequestConnect;
        public event Action<MirroringMode> EventRequestConnection;

        /// <summary>Asks the subscribers whether the device at ip may connect; with none it may not.</summary>
        public bool RequestConnect(string ip) => EventRequestConnect?.Invoke(ip) ?? false;
        public void CloseConnection(string ip) { }
    }

    public class PopCenter
    {
        public static PopCenter Instance { get; } = new PopCenter();
        public event Action<TransitDataBase> PopAudioEvent;
    }
}
