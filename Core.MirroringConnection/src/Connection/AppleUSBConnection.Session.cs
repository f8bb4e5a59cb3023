/*
 * Holds the lazily created single instance, the per-device session records keyed by uuid, and the
 * vid/pid pairs that Connect has seen. A session record carries the shell client, the preview
 * reader, the unmanaged frame buffer, and the flags that Connect, StopConnect, the recording
 * methods and TryFreeDevice check before they act.
 */
using Core.MD.Render;
using NamePipe.Core.IPC;
using Project.Structure.SPrism;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Utilities;

namespace Core.MirroringConnection.Connection {
    public partial class AppleUSBConnection {
        private static AppleUSBConnection _instance;

        public static AppleUSBConnection Instance {
            get {
                // The second check inside the lock means two threads racing on first access create
                // only one instance.
                if (_instance == null) { 
                    lock (_lockInit) { 
                        if (_instance == null) _instance = new AppleUSBConnection(); 
                    } 
                }
                return _instance;
            }
        }

        public Action<AppleUSBMsgModel> EventUSBMessage;
        public Action<AppleUSBMsgModel> Frme;

        /// <summary>
        /// Because the constructor is private, Instance is the only way to get the object.
        /// </summary>
        private AppleUSBConnection() { }
    }
}

namespace Core.MirroringConnection.Connection {
    internal class ctxModel {
        public RecordShellClient ShellClient { get; set; }
        public ApplePreviewReader PreviewReader { get; set; }
        /// <summary>
        /// FrameBuffer points to FrameBufferSize bytes of unmanaged memory, which must be released
        /// with Marshal.FreeHGlobal and reset to zero.
        /// </summary>
        public IntPtr FrameBuffer { get; set; } = IntPtr.Zero;
        public int FrameBufferSize { get; set; } = 0;
        
        public bool IsRecordingActive { get; set; } = false;
        public bool IsRecordInitialized { get; set; } = false;
        /// <summary>
        /// The flags advance from IsDisconnecting to IsDisconnected to IsFreed. Once IsFreed is
        /// set, most public methods ignore the session.
        /// </summary>
        public bool IsDisconnecting { get; internal set; } = false;
        public bool IsDisconnected { get; set; } = false;
        public bool IsFreed { get; set; } = false;
        public bool FrameCome { get; internal set; } = false;
        
        public int CurrentWidth { get; set; } = 0;
        public int CurrentHeight { get; set; } = 0;
        
        public string RecordSavePath { get; set; }
        public int RecordQuality { get; set; }
        public bool RecordEnableM3u8 { get; set; }
        public int RecordSegmentTime { get; set; }
        public int RotateLevel { get; set; } = 0;
        
        public Action<int, double> OnDuration { get; set; }
        public Action<int> OnRotate { get; internal set; }
        public Action<long> OnUpdateTsCallback { get; internal set; }
    }

    public partial class AppleUSBConnection {
        private readonly ConcurrentDictionary<string, ctxModel> _sessions = new ConcurrentDictionary<string, ctxModel>();

        private Dictionary<string, int[]> uuidDevices = new Dictionary<string, int[]> {};
    }
}
