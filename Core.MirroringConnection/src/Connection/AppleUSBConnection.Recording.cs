/*
 * Keeps recording state on each session and frees a session once both preview and recording have
 * ended. StartRecord stores the settings and BeginRecord marks recording active. StopRecord, or
 * CancelRecord without restart, clears that mark and calls TryFreeDevice, which acts only if
 * StopConnect has already marked the session disconnected. The later parts report frame size and
 * first-frame arrival, count USB error reports, and raise OnConnectMsg from the third report on.
 */
using Core.Contracts.JsonContracts;
using Core.MD.Render;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Utilities;
using Utilities.ThreadInvoke;

namespace Core.MirroringConnection.Connection {
    public partial class AppleUSBConnection {
        /// <summary>
        /// Frees only a session that is disconnected and not recording. Both the connection-stop
        /// path and the recording-stop path call it, and only the call that finds both conditions
        /// true does the work. IsFreed turns any later call into a no-op.
        /// </summary>
        private void TryFreeDevice(string uuid) {
            if (!_sessions.TryGetValue(uuid, out var session) || session.IsFreed) return;
            if (!session.IsDisconnected || session.IsRecordingActive) return;
            
            session.IsFreed = true;
            if (session.FrameBuffer != IntPtr.Zero) { 
                Marshal.FreeHGlobal(session.FrameBuffer); 
                session.FrameBuffer = IntPtr.Zero; 
                session.FrameBufferSize = 0; 
            }
            
            // Clearing the renderer is sent to the main thread rather than run on the calling
            // worker thread.
            FunctionInvoke.InvokeByMainThread(() => { RenderEntry.Instance.Clear(); });
            _sessions.TryRemove(uuid, out _);
        }

        public void StartRecord(string uuid, string savePath, NamePipe.Core.IPC.VideoQuality quality, bool enable_m3u8, int segment_time, Action<int, double> duration, Action<long> updateTsCallback) {
            if (!_sessions.TryGetValue(uuid, out var session) || session.IsFreed) return;
            // Only the first call for a session stores settings, and later calls are ignored for
            // as long as that session exists.
            if (session.IsRecordInitialized) return;
            
            session.RecordSavePath = savePath;
            session.RecordQuality = (int)quality;
            session.RecordEnableM3u8 = enable_m3u8;
            session.RecordSegmentTime = segment_time;
            session.OnDuration = duration; 
            session.OnUpdateTsCallback = updateTsCallback; 
            session.IsRecordInitialized = true;
        }

        public void BeginRecord(string uuid, Action<int> rotate) {
            if (!_sessions.TryGetValue(uuid, out var session) || session.IsFreed) return;
            // This can run again on an active session, as CancelRecord with restart does, to reset
            // the rotation level.
            session.RotateLevel = 0; 
            
            // Set before returning, so a StopRecord right after this call finds the recording active.
            session.OnRotate = rotate;
            session.IsRecordingActive = true;
            Trace.TraceInformation($"[{uuid}] BeginRecord called. Recording active.");
        }

        public void PauseRecord(string uuid) {
            if (_sessions.TryGetValue(uuid, out var session)) {
                if (session.IsRecordingActive) {}
            }
        }

        public void ResumeRecord(string uuid) {
            if (!_sessions.TryGetValue(uuid, out var session) || session.IsFreed) return;
            if (!session.IsRecordingActive) return;
            // Resuming replays the stored rotation level to the rotate callback, provided
            // recording is active.
            session.OnRotate?.Invoke(session.RotateLevel);
        }

        public void CancelRecord(string uuid, bool restart) {
            if (!_sessions.TryGetValue(uuid, out var session) || session.IsFreed) return;
            
            // With restart, the rotate callback is kept and recording begins again at rotation
            // level 0. Without it, the callbacks are dropped and the session is freed if it is
            // already disconnected.
            if (restart) {
                session.RotateLevel = 0;
                BeginRecord(uuid, session.OnRotate);
            } else {
                session.IsRecordingActive = false;
                session.OnRotate = null;
                session.OnDuration = null;
                TryFreeDevice(uuid);
            }
        }

        public void StopRecord(string uuid) {
            if (!_sessions.TryGetValue(uuid, out var session) || session.IsFreed) return;
            // Unlike CancelRecord, this does nothing when recording is not active.
            if (!session.IsRecordingActive) return;
            
            Trace.TraceInformation($"Device[{uuid}] Stop Record!");
            session.IsRecordingActive = false;
            session.OnDuration = null; 
            session.OnRotate = null; 
            TryFreeDevice(uuid);
        }
    }
}

namespace Core.MirroringConnection.Connection {
    public partial class AppleUSBConnection {
        public Size GetFrameSize(string uuid) {
            // A missing or freed session gives a default Size, and width and height stay 0 until
            // the first raw frame arrives.
            if (!_sessions.TryGetValue(uuid, out var session) || session.IsFreed) return new Size();
            return new Size { width = session.CurrentWidth, height = session.CurrentHeight };
        }

        public bool FrameCome(string uuid) {
            if (!_sessions.TryGetValue(uuid, out var session) || session.IsFreed) return false;
            return session.FrameCome;
        }
    }
}

namespace Core.MirroringConnection.Connection {
    public enum AppleUSBMessageType {
        InstallDriverSuccess = 0, ReconnectDevice = 1, NoDriver = 2, TrustDevice = 3, StreamStarted = 4, Disconnect = 5
    }

    public partial class AppleUSBConnection {
        /// <summary>
        /// Each counter reports only from its third call on. For example, TimeOutError raises 20007
        /// on calls 3, 4 and so on, until Connect resets the counter to 0.
        /// </summary>
        public void TimeOutError() { _timeoutErrorCountDown++; if (_timeoutErrorCountDown > 2) OnConnectMsg?.Invoke(20007, "time out"); }
        public void ConfigError() { _configErrorCountDown++; if (_configErrorCountDown > 2) OnConnectMsg?.Invoke(20006, "could not set config"); }
        public void InvalidInterface() { _invalidInterface++; if (_invalidInterface > 2) OnConnectMsg?.Invoke(20006, "Invalid Interface"); }
        /// <summary>
        /// This reports on every call, with no counter.
        /// </summary>
        public void ReleaseInterface() { OnConnectMsg?.Invoke(20006, "Release Interface"); }
        public void UpdatePreview() { 
            foreach(var session in _sessions.Values) {
                session.PreviewReader?.UpdatePreview(); 
            }
        }
    }
}

namespace Core.MirroringConnection.Connection {
    public enum ConnectFromType { Other = 0, USB = 1, Input = 2, ScanQR = 3 }
    
    public class AppleUSBMsgModel {
        public AppleUSBMessageType MsgType { get; set; }
        public string SerialNumber { get; set; }
    }
}
