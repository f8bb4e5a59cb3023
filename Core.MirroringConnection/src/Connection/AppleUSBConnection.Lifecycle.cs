/*
 * Runs a device's connection lifecycle through the shell client over IPC. Init subscribes to the
 * client's output and restart events, so it must run first for status lines to reach OnConnectMsg.
 * Connect records a session in _sessions, then on a worker task initialises the device, starts
 * preview and copies the reader's frames into an unmanaged buffer that OnFrameCallback hands out.
 * StopConnect marks the session as disconnecting, stops preview in the background and leaves
 * freeing to TryFreeDevice.
 */
using Core.MD.Render;
using Core.MD.Render.Model;
using NamePipe.Core.IPC;
using Project.Structure.SPrism;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Media;
using Utilities;
using Utilities.AppTool;

namespace Core.MirroringConnection.Connection {
    public partial class AppleUSBConnection {
        public void Init() {
            Trace.TraceInformation("AppleUSBConnection: Native ILSCManager Init has been bypassed. Using IPC.");
            
            var client = ServiceLocator.GetInstance<RecordShellClient>();
            if (client != null) { 
                // Removing each handler before adding it means repeated Init calls never subscribe
                // the same handler twice.
                client.StdOutputReceived -= Client_StdOutputReceived; 
                client.StdOutputReceived += Client_StdOutputReceived; 
                client.ProcessRestarted -= Client_ProcessRestarted;
                client.ProcessRestarted += Client_ProcessRestarted;
            }
        }
    }
}

namespace Core.MirroringConnection.Connection {
    public partial class AppleUSBConnection {
        public void Connect(string uuid, int vid, int pid) {
            // The first vid/pid pair seen for a uuid is kept, and later calls with other values do
            // not replace it.
            if (!uuidDevices.ContainsKey(uuid)) { 
                uuidDevices.Add(uuid, new int[] { vid, pid }); 
            }
            // These counters belong to the class, not to a device, so connecting any device resets
            // the thresholds that TimeOutError, ConfigError and InvalidInterface use.
            _timeoutErrorCountDown = 0;
            _configErrorCountDown = 0;
            _invalidInterface = 0;

            if (_sessions.TryGetValue(uuid, out var oldSession)) { 
                Trace.TraceWarning($"Device [{uuid}] already connected. Cleaning up old session synchronously."); 
                try {
                    // The flags are set before the reader stops, so a pending timeout branch and
                    // TryFreeDevice treat the old session as finished. The buffer is freed under
                    // the same lock that the frame handler holds while it copies into the buffer.
                    oldSession.IsDisconnecting = true;
                    oldSession.IsDisconnected = true;
                    oldSession.IsFreed = true;
                    if (oldSession.PreviewReader != null) oldSession.PreviewReader.Stop();
                    lock (RenderEntry.GlobalBufferLock) {
                        if (oldSession.FrameBuffer != IntPtr.Zero) {
                            Marshal.FreeHGlobal(oldSession.FrameBuffer);
                            oldSession.FrameBuffer = IntPtr.Zero;
                        }
                        oldSession.FrameBufferSize = 0;
                    }
                } catch(Exception ex) { Trace.TraceError("Clean up old session error: " + ex.Message); }
            }

            Trace.TraceInformation($"IPC Start Device [{uuid}] call!");
            var client = ServiceLocator.GetInstance<RecordShellClient>();
            var session = new ctxModel { 
                ShellClient = client, 
                IsRecordInitialized = false, 
                IsRecordingActive = false, 
                IsDisconnected = false, 
                IsFreed = false
            };
            // The entry is replaced before the worker starts, so later calls with this uuid see
            // the new session even while it is still starting.
            _sessions[uuid] = session;

            // Connect returns at once. Every failure below is reported only through OnConnectMsg,
            // always with code 20006.
            _ = Task.Run(() => {
                try {
                    if (client == null || !client.IsConnected) {
                        Trace.TraceError("Failed to get RecordShellClient or it's not connected.");
                        OnConnectMsg?.Invoke(20006, "Start Shell Failed");
                        return;
                    }
                    
                    string logPath = ApplicationTool.GetErrorLogPath();
                    bool isDecodeWidthYUV = RenderEntry.Instance.IsDecodeWidthYUV;
                    var initRes = client.AppleInit(vid, pid, uuid, logPath, isDecodeWidthYUV);
                    if (initRes == null || !initRes.Success) {
                        Trace.TraceError($"AppleInit failed for {uuid}.");
                        OnConnectMsg?.Invoke(20006, "Init Failed");
                        return;
                    }

                    var startRes = client.AppleStartPreview();
                    if (startRes == null || !startRes.Success) {
                        Trace.TraceError($"AppleStartPreview failed for {uuid}.");
                        OnConnectMsg?.Invoke(20006, "Start Preview Failed");
                        return;
                    }

                    session.PreviewReader = new ApplePreviewReader(client.InstanceId, null);
                    session.PreviewReader.PreviewFrameReady += (ImageSource bmp) => {
                        OnPreviewBitmapReady?.Invoke(bmp);
                    };
                    // Each raw frame is copied into one unmanaged buffer, which is reallocated
                    // only when the byte count changes. For example, a 1920x1080 BGRA frame of
                    // 8294400 bytes reuses the buffer until the size changes. Subscribers get the
                    // pointer, not a copy, so the next frame overwrites what they see.
                    session.PreviewReader.RawFrameReady += (byte[] bgraData, int w, int h, int pitch) => {
                        session.FrameCome = true;
                        session.CurrentWidth = w;
                        session.CurrentHeight = h;
                        lock (RenderEntry.GlobalBufferLock) {
                            if (session.FrameBufferSize != bgraData.Length) {
                                if (session.FrameBuffer != IntPtr.Zero) Marshal.FreeHGlobal(session.FrameBuffer);
                                session.FrameBuffer = Marshal.AllocHGlobal(bgraData.Length);
                                session.FrameBufferSize = bgraData.Length;
                            }
                            Marshal.Copy(bgraData, 0, session.FrameBuffer, bgraData.Length);
                        }
                        // The colour format is read from the render setting on every frame, not
                        // taken from the value that was passed to AppleInit.
                        var frameArgs = new VideoFreamArgs {
                            Length = bgraData.Length,
                            Buffer = session.FrameBuffer,
                            Width = w,
                            Height = h,
                            ColorFormat = RenderEntry.Instance.IsDecodeWidthYUV ? Core.MD.Render.Model.ColorFormat.YUY2 : Core.MD.Render.Model.ColorFormat.BGRA32
                        };
                        OnFrameCallback?.Invoke(frameArgs);
                    };
                    
                    if (session.PreviewReader.Start()) {
                        // Success means a frame arrived within 15 seconds. OnConnected is raised
                        // on its own task, so subscriber work does not hold up this worker.
                        if (session.PreviewReader.WaitForFirstFrame(15000)) { 
                            Trace.TraceInformation($"Device [{uuid}] Connected Success[10000]! (IPC)"); 
                            OnConnectMsg?.Invoke(10000, "Connected"); 
                            _ = Task.Run(() => { OnConnected?.Invoke(uuid); });
                        } else {
                            // A timeout that happens while the session is being torn down is
                            // expected, so it is not reported.
                            if (!session.IsDisconnecting && !session.IsDisconnected) {
                                Trace.TraceError($"Failed to start ApplePreviewReader for {uuid} (Timeout)");
                                OnConnectMsg?.Invoke(20006, "Start Reader Timeout");
                                _ = Task.Run(() => { TryFreeDevice(uuid); });
                            }
                        }
                    } else {
                        Trace.TraceError($"Failed to start ApplePreviewReader for {uuid}");
                        OnConnectMsg?.Invoke(20006, "Start Reader Failed");
                    }
                } catch(Exception ex) {
                    Trace.TraceError("Connect Exception: " + ex.Message);
                    OnConnectMsg?.Invoke(20006, "Connect Exception");
                }
            });
        }

        /// <summary>
        /// success becomes true only when this call starts the stop; it stays false for an unknown,
        /// freed, stopping or stopped session. OnDisConnected fires right away, before the
        /// background stop finishes.
        /// </summary>
        public void StopConnect(string uUID, out bool success) {
            success = false;
            if (!_sessions.TryGetValue(uUID, out var session) || session.IsFreed) return;
            if (session.IsDisconnecting || session.IsDisconnected) return; 
            
            success = true;
            session.IsDisconnecting = true;

            _ = Task.Run(() => {
                Trace.TraceInformation($"IPC Stop Device [{uUID}] call!");
                session.ShellClient?.AppleStopPreview();
                
                session.PreviewReader?.Stop();
                // IsDisconnected is set only after the reader stops, because TryFreeDevice refuses
                // to free a session that is not yet disconnected. If recording is still active,
                // the buffer stays until StopRecord or CancelRecord frees it.
                session.IsDisconnected = true;
                
                TryFreeDevice(uUID);
            });
            
            OnDisConnected?.Invoke();
        }

        public void StopConnectAll() {
            // This uses the same filter as StopConnect's own guards, so only sessions that can
            // actually be stopped are passed on. The success result is ignored.
            var keys = new List<string>();
            foreach (var kv in _sessions) {
                if (!kv.Value.IsFreed && !kv.Value.IsDisconnected && !kv.Value.IsDisconnecting) {
                    keys.Add(kv.Key);
                }
            }
            foreach (var key in keys) {
                bool success = false;
                StopConnect(key, out success);
            }
        }
    }
}
