/*
 * Holds the lock used by the singleton accessor and the error counters that Connect resets. It
 * also declares the events that carry connection status codes, raw frames, preview images and
 * process restarts to subscribers.
 */
using Core.MD.Render;
using Core.MD.Render.Model;
using System;

namespace Core.MirroringConnection.Connection {
    public partial class AppleUSBConnection {
        private static object _lockInit = new object();

        private int _timeoutErrorCountDown = 0;
        private int _configErrorCountDown = 0;
        private int _invalidInterface = 0;

        public event Action OnDisConnected;
        public event Action<string> OnConnected;
        public event Action<int, string> OnConnectMsg;
        public event Action<VideoFreamArgs> OnFrameCallback;
        public event Action<System.Windows.Media.ImageSource> OnPreviewBitmapReady;
        public event Action OnUnderlyingProcessRestarted;
    }
}
