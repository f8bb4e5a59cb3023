/*
 * Runs a capture session through an optional RecordShellClient and keeps its timing and status in
 * one reused CaptureSharedContext. PrepareCapture resets the context and hands
 * FunctionInvoke.InvokeByThread a worker. That worker creates the output folders, sends the
 * serialized settings, completes the returned task, then blocks on a ManualResetEvent. StopCapture
 * stores the cancel choice, stops the client session, signals the event and polls until the worker
 * sets Completed; by then the worker has either deleted the output folder or stamped the session
 * end times. Pause, resume and restart adjust the pause offset, sequence number and start stamps.
 */
using Core.Contracts.JsonContracts;
using Project.Structure;
using SEnum = Project.Structure.SEnum;
using Newtonsoft.Json;
using NamePipe.Core.IPC;
using Service.Encoding.Capture;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Utilities.Exceptions;
using Utilities.FileOperation;
using Utilities.Converts;
using Utilities.ThreadInvoke;
using System.Collections.Generic;
using Utilities.Config;
using Core.MirroringConnection.Connection;
using VidHacker_Common.Model;
using Project.Structure.SModel;

namespace Service.Encoding
{
    /// <summary>
    /// PrepareCapture must run before StartCapture, and StopCapture is what releases the worker
    /// that PrepareCapture leaves waiting.
    /// </summary>
    public interface ICaptureDataWriteService
    {
        event Action<RecordingState> RecordingEvent;
        event Action<int, int> DeviceResolutionChange;
        Task<StartInfo> PrepareCapture(InitialJson initialJson, SEnum.RecordType recordType, VideoQuality level = VideoQuality.HighSpeed);
        Task StopCapture(bool? cancel);
        void PauseCapture();
        void ResumeCapture();
        Task<bool> StartCapture();
        Task Restart();
        void SetVersion(string version);
    }

    public class CaptureDataWriteService : ICaptureDataWriteService
    {
        #region Events

        public event Action<RecordingState> RecordingEvent;
        public event Action<int, int> DeviceResolutionChange;

        #endregion

        private CaptureSharedContext _context;
        private RecordShellClient _recordShellClient;
        /// <summary>
        /// Created by each PrepareCapture worker and set by StopCapture; while it is still null,
        /// StopCapture skips the completion wait.
        /// </summary>
        private ManualResetEvent _StopEvent;

        #region Public Properties

        /// <summary>
        /// Falls back to true when no context exists; the value is copied into the settings sent at
        /// session init.
        /// </summary>
        public bool EnableM3u8
        {
            get => _context?.EnableM3u8 ?? true;
            set { if (_context != null) _context.EnableM3u8 = value; }
        }

        public int SegmentTime
        {
            get => _context?.SegmentTime ?? 5;
            set { if (_context != null) _context.SegmentTime = value; }
        }

        #endregion

        public CaptureDataWriteService(RecordShellClient recordShellClient = null)
        {
            _context = new CaptureSharedContext();
            _recordShellClient = recordShellClient;
            if (_recordShellClient != null)
            {
                // The level is cast straight to RecordingStateEnum, so 0 becomes SpaceLow and 1
                // becomes SpaceCritical.
                _recordShellClient.DiskSpaceLowEvent += (level) =>
                {
                    RecordingEvent?.Invoke(new RecordingState() { state = (RecordingStateEnum)level });
                };
                // A restart of the client's process is reported as CrashStop.
                _recordShellClient.ProcessRestarted += () =>
                {
                    RecordingEvent?.Invoke(new RecordingState() { state = RecordingStateEnum.CrashStop });
                };
            }
        }

        public void SetVersion(string version)
        {
            _context.Version = version;
        }

        //开始截取所需要的信息
        public Task<StartInfo> PrepareCapture(InitialJson initialJson, SEnum.RecordType recordType, VideoQuality level = VideoQuality.HighSpeed)
        {
            // Per-session fields are reset here so a new session inherits no pause offset, cancel
            // choice or status from the last one.
            _context.RecordType = recordType;
            _context.InitialJson = initialJson;
            _context.PauseOffset = 0;
            _context.IsPause = false;
            _context.IsAndroidStartPushing = false;
            _context.PaustTick = 0;
            _context.Cancel = null;
            _context.Completed = true;
            _context.MetaType = MetaEnum.display;
            _context.StatusJson = new RecordingContext();
            _context.TargetDirPath = initialJson.OutputContaxt.SavePath;
            // Recording files go in a subfolder of the save path, so D:\out gives
            // D:\out\recording; Restart clears only this subfolder.
            _context.RecordingPath = System.IO.Path.Combine(initialJson.OutputContaxt.SavePath, "recording");

            _context.Tsjsons = new List<TSIOContext>();
            _context.Tsjsons_temp = new List<TSIOContext>();
            if (recordType == SEnum.RecordType.Android)
            {
                // Android sessions keep the connection's last init arguments.
                _context.ScrcpyArgs = AndroidScrcpyConnection.Instance.LastInitArgs;
            }
            var tcs = new TaskCompletionSource<StartInfo>();
            var info = new StartInfo();

            Trace.TraceInformation("Start Capture Initial Info:" + JsonConvert.SerializeObject(initialJson));
            FunctionInvoke.InvokeByThread(() =>
            {
                // TickCount is masked with int.MaxValue so the start tick stays non-negative after
                // the counter wraps; pause and end ticks use the same mask so they subtract on one
                // scale.
                _context.RecordSession = new Project.Structure.SModel.SessionsItemBase() { processTimeStartMs = (double)(Environment.TickCount & int.MaxValue), unixStartMs = (double)ConvertDateTime.GetTimeStamp };
                _StopEvent = new ManualResetEvent(false);

                if (initialJson.IsRestart)
                {
                    // A restart waits one second before the folders are checked and created.
                    Thread.Sleep(1000);
                }
                if (!Directory.Exists(_context.TargetDirPath))
                {
                    Directory.CreateDirectory(_context.TargetDirPath);
                }
                if (!Directory.Exists(_context.RecordingPath))
                    Directory.CreateDirectory(_context.RecordingPath);
                if (initialJson.DeviceContaxt != null)
                {
                    initialJson.DeviceContaxt.path = _context.RecordingPath;
                }
                // Settings are sent only when the client is connected; without a client, setup
                // still reports success.
                if (_recordShellClient != null && _recordShellClient.IsConnected)
                {
                    if (initialJson.OutputContaxt != null)
                    {
                        initialJson.OutputContaxt.EnableM3u8 = EnableM3u8;
                        // A segment time of zero or less is replaced by 5.
                        initialJson.OutputContaxt.SegmentTime = _context.SegmentTime > 0 ? _context.SegmentTime : 5;
                    }
                    long autoZoom = ConfigTool.Instance.GetValueOfNode<long>(CRootKey.BaseSetting, CSecondNodeKey.IsOpenZoom);
                    initialJson.AutoZoomStyle = ((EnumZoom)autoZoom).ToString();
                    initialJson.EnableTypingZoom = ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.BaseSetting, CSecondNodeKey.EnableInputZoom);
                    initialJson.Version = _context.Version;
                    _recordShellClient.SessionInit(JsonConvert.SerializeObject(initialJson));
                }
                Trace.TraceInformation("Start Capture Success");
                _context.Completed = false;
                _context.StatusJson.startsuccess = true;
                // A restart pre-increments the sequence and stores it, so 2 becomes 3; a fresh
                // session resets it to 0.
                _context.RecorderSequence = initialJson.IsRestart ? ++_context.RecorderSequence : 0;
                // The task completes here, before the stop wait, so awaiting PrepareCapture
                // returns once setup is done rather than when capture ends.
                tcs.TrySetResult(info);

                _StopEvent.WaitOne();
                // Null and true both delete the whole target folder, not only the recording
                // subfolder; only an explicit false keeps the output.
                if (_context.Cancel != false)
                {
                    DirectoryTool.DeleteFolder(_context.TargetDirPath);
                }
                else
                {
                    _context.RecordSession.unixEndMs = (double)ConvertDateTime.GetTimeStamp;
                    // If the session is still paused, the pause tick stands in for now, and
                    // accumulated pauses are subtracted. Started at 1000, paused from 5000 to 7000
                    // and stopped at 10000 gives 10000 - 2000 = 8000, which is 7000 ms after the
                    // start.
                    _context.RecordSession.processTimeEndMs = (double)((_context.IsPause ? _context.PaustTick : (Environment.TickCount & int.MaxValue)) - _context.PauseOffset);
                    _context.RecordSession.durationMs = 0;
                }
                // Setting Completed lets the poll loop in StopCapture return.
                _context.Completed = true;
            }, "CaptureDataWriteServcie", true, null, (ex) =>
            {
                OnWriteWrror(ex);
                tcs.TrySetException(ex);
            });
            return tcs.Task;
        }

        void OnWriteWrror(Exception ex)
        {
            // The error code is the hash code of the exception's Type object, not a fixed error
            // number.
            _context.StatusJson.errorcode = ex.GetType().GetHashCode();
            _context.StatusJson.errorocurred = true;
            _context.StatusJson.startsuccess = false;
            Trace.TraceWarning($"Write File Error: {ex}");
        }

        public async Task<bool> StartCapture()
        {
            // A session already cancelled is not started on the client.
            if (_context.Cancel == true)
            {
                return false;
            }
            if (_recordShellClient != null && _recordShellClient.IsConnected)
            {
                var retCode = await Task.Run(() =>
                {
                    return _recordShellClient.SessionStart();
                });
                // A null reply counts as success; only a reply with Success false fails the start.
                if (retCode != null && !retCode.Success)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Stops the client session and clears the recording subfolder but starts nothing. Failures
        /// on single files or folders are ignored so one locked item does not stop the rest.
        /// </summary>
        public async Task Restart()
        {
            if (_recordShellClient != null && _recordShellClient.IsConnected)
            {
                _recordShellClient.SessionStop();
            }

            // 等待旧的录制进程完全停止
            await Task.Delay(500);

            // 清理旧的录制文件（只清理recording目录）
            if (System.IO.Directory.Exists(_context.RecordingPath))
            {
                try
                {
                    var di = new System.IO.DirectoryInfo(_context.RecordingPath);
                    // 删除录制目录下的文件
                    foreach (var file in di.GetFiles())
                    {
                        try { file.Delete(); } catch { }
                    }
                    // 删除子目录
                    foreach (var dir in di.GetDirectories())
                    {
                        try { dir.Delete(true); } catch { }
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning($"Delete recording files failed: {ex}");
                }
            }

            _context.IsPause = false;
            _context.PauseOffset = 0;
            // The sequence and start stamps move forward so the next run is timed from now with no
            // carried pause offset.
            _context.RecorderSequence++;
            if (_context.RecordSession != null)
            {
                _context.RecordSession.processTimeStartMs = (double)(Environment.TickCount & int.MaxValue);
                _context.RecordSession.unixStartMs = (double)ConvertDateTime.GetTimeStamp;
            }
        }

        public async Task StopCapture(bool? cancel)
        {
            // Cancel is stored before the event is set, so the worker reads the caller's choice
            // when it wakes.
            _context.Cancel = cancel;
            Trace.TraceInformation($"Stop Capture Cancel:{cancel}");
            if (_recordShellClient != null && _recordShellClient.IsConnected)
            {
                _recordShellClient.SessionStop();
            }
            Trace.TraceInformation($"Close Capture Complete");
            GC.Collect();
            if (_StopEvent != null)
            {
                _StopEvent.Set();
                // Polls every 500 ms until the worker sets Completed; a worker that already
                // finished leaves it true, so the loop ends at once.
                while (!_context.Completed)
                {
                    Trace.TraceInformation("Stop Capture Wait Completed for 500ms!");
                    await Task.Delay(500);
                }
            }
        }

        public void PauseCapture()
        {
            // The pause tick is used by ResumeCapture and, if the session is stopped while paused,
            // as its end tick.
            _context.PaustTick = Environment.TickCount & int.MaxValue;
            if (_recordShellClient != null && _recordShellClient.IsConnected)
            {
                _recordShellClient.SessionPause();
            }
            _context.IsPause = true;
            Trace.TraceInformation("Pause Capture");
        }

        public void ResumeCapture()
        {
            // Pausing at 5000 and resuming at 7000 adds 2000 to PauseOffset.
            int currentPausetick = (Environment.TickCount & int.MaxValue) - _context.PaustTick;
            _context.PauseOffset += currentPausetick;
            if (_recordShellClient != null && _recordShellClient.IsConnected)
            {
                _recordShellClient.SessionResume();
            }
            _context.IsPause = false;
            Trace.TraceInformation("Resume Capture");
        }
    }
}
