using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NamePipe.Core.IPC;

/// <summary>
/// Starts the recording helper (C++RecordShell.exe beside the program, or the file the
/// RECORDSHELL_PATH variable names; a .dll is run through dotnet) and talks to it over the named
/// pipe "RecordShell_{InstanceId}", one JSON object per line: requests {id, action, params},
/// replies {id, success, errorMessage, data}, pushed events {event, level}. The helper's stdout
/// lines are raised as StdOutputReceived. When the helper goes away it is started again.
/// </summary>
public class RecordShellClient : IDisposable
{
    public const string PathVariable = "RECORDSHELL_PATH";
    private const int DefaultTimeoutMs = 10000;

    private readonly ConcurrentDictionary<long, TaskCompletionSource<IPCResponse>> _pending = new ConcurrentDictionary<long, TaskCompletionSource<IPCResponse>>();
    private readonly object _writeLock = new object();
    private Process _process;
    private NamedPipeClientStream _pipe;
    private StreamWriter _writer;
    private long _nextId;
    private volatile bool _disposed;

    /// <summary>
    /// Names the pipe and the shared memory the helper creates; kept across restarts.
    /// </summary>
    public string InstanceId { get; } = Guid.NewGuid().ToString("N");
    public bool IsConnected { get; private set; }

    public event Action<string> StdOutputReceived;
    public event Action ProcessRestarted;
    /// <summary>
    /// 0 when the output drive runs low, 1 when it is critical.
    /// </summary>
    public event Action<int> DiskSpaceLowEvent;

    public bool Start(int timeoutMs = DefaultTimeoutMs)
    {
        if (IsConnected) return true;
        string pipeName = "RecordShell_" + InstanceId;
        string path = Environment.GetEnvironmentVariable(PathVariable) ?? Path.Combine(AppContext.BaseDirectory, "C++RecordShell.exe");
        bool isDll = path.EndsWith(".dll", StringComparison.OrdinalIgnoreCase);
        var info = new ProcessStartInfo(isDll ? "dotnet" : path, (isDll ? "\"" + path + "\" " : "") + "--pipe " + pipeName)
        {
            UseShellExecute = false,
            CreateNoWindow = true,
            RedirectStandardOutput = true
        };
        Process process = null;
        NamedPipeClientStream pipe = null;
        try
        {
            process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) StdOutputReceived?.Invoke(e.Data); };
            process.BeginOutputReadLine();
            pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            pipe.Connect(timeoutMs);
            _process = process;
            _pipe = pipe;
            _writer = new StreamWriter(pipe, new UTF8Encoding(false)) { AutoFlush = true };
            var reader = new StreamReader(pipe, new UTF8Encoding(false));
            IsConnected = true;
            new Thread(() => ReadLoop(reader)) { IsBackground = true, Name = "RecordShellClient" }.Start();
            return true;
        }
        catch (Exception ex)
        {
            Trace.TraceWarning("[RecordShellClient] Start failed: " + ex.Message);
            pipe?.Dispose();
            try { process?.Kill(); } catch (Exception) { }
            process?.Dispose();
            return false;
        }
    }

    private void ReadLoop(StreamReader reader)
    {
        try
        {
            string line;
            while ((line = reader.ReadLine()) != null) OnLine(line);
        }
        catch (Exception ex)
        {
            if (!_disposed) Trace.TraceWarning("[RecordShellClient] Pipe read failed: " + ex.Message);
        }
        OnHelperGone();
    }

    private void OnLine(string line)
    {
        try
        {
            var message = JObject.Parse(line);
            if (message["id"] == null)
            {
                if ((string)message["event"] == "DiskSpaceLow") DiskSpaceLowEvent?.Invoke((int)message["level"]);
            }
            else if (_pending.TryRemove((long)message["id"], out var reply))
            {
                reply.TrySetResult(message.ToObject<IPCResponse>());
            }
        }
        catch (Exception ex)
        {
            Trace.TraceWarning("[RecordShellClient] Bad line from RecordShell: " + ex.Message);
        }
    }

    /// <summary>
    /// Waiting commands fail at once; unless the client is disposed the helper is started again and
    /// ProcessRestarted is raised, whether or not the new start connected (see IsConnected).
    /// </summary>
    private void OnHelperGone()
    {
        IsConnected = false;
        foreach (var id in _pending.Keys)
        {
            if (_pending.TryRemove(id, out var reply)) reply.TrySetResult(Fail("RecordShell exited"));
        }
        _pipe?.Dispose();
        if (_disposed) return;
        Trace.TraceWarning("[RecordShellClient] RecordShell went away, restarting it");
        try { _process?.Kill(); } catch (Exception) { }
        _process?.Dispose();
        Start(DefaultTimeoutMs);
        ProcessRestarted?.Invoke();
    }

    public IPCResponse SendCommand(string action, object parameters = null, int timeoutMs = DefaultTimeoutMs)
    {
        if (!IsConnected) return Fail("RecordShell not connected");
        long id = Interlocked.Increment(ref _nextId);
        var reply = new TaskCompletionSource<IPCResponse>(TaskCreationOptions.RunContinuationsAsynchronously);
        _pending[id] = reply;
        try
        {
            string line = JsonConvert.SerializeObject(new { id, action, @params = parameters });
            lock (_writeLock) _writer.WriteLine(line);
        }
        catch (Exception ex)
        {
            _pending.TryRemove(id, out _);
            return Fail(ex.Message);
        }
        if (reply.Task.Wait(timeoutMs)) return reply.Task.Result;
        _pending.TryRemove(id, out _);
        return Fail(action + " timed out");
    }

    private static IPCResponse Fail(string message) => new IPCResponse { Success = false, ErrorMessage = message };

    public IPCResponse LogInit(string path) => SendCommand("LogInit", new { path });

    public IPCResponse SessionInit(string json) => SendCommand("Session.Init", JToken.Parse(json));
    public IPCResponse SessionStart() => SendCommand("Session.Start");
    public IPCResponse SessionPause() => SendCommand("Session.Pause");
    public IPCResponse SessionResume() => SendCommand("Session.Resume");
    /// <summary>
    /// Data: {path, durationMs}, the output folder and the recorded time without pauses.
    /// </summary>
    public IPCResponse SessionStop() => SendCommand("Session.Stop");

    public IPCResponse CameraInit(string deviceId, string dirPath, string filename, int captureWidth, int captureHeight, int fps, int bitrate,
        bool enableM3u8, int segmentTime, int previewWidth, int previewHeight, bool isSupportYUV) =>
        SendCommand("Camera.Init", new { deviceId, dirPath, filename, captureWidth, captureHeight, fps, bitrate, enableM3u8, segmentTime, previewWidth, previewHeight, isSupportYUV });
    /// <summary>
    /// Data: [{deviceId, name, isVirtual, hasPermission, formats}].
    /// </summary>
    public IPCResponse CameraGetList() => SendCommand("Camera.GetList");
    public IPCResponse CameraSwitchPreview(string deviceId, int width, int height, int fps) => SendCommand("Camera.SwitchPreview", new { deviceId, width, height, fps });
    public IPCResponse CameraStartPreview() => SendCommand("Camera.StartPreview");
    public IPCResponse CameraStopPreview() => SendCommand("Camera.StopPreview");

    public IPCResponse AppleInit(int vid, int pid, string uuid, string logPath, bool isDecodeWidthYUV) => SendCommand("Apple.Init", new { vid, pid, uuid, logPath, isDecodeWidthYUV });
    public IPCResponse AppleStartPreview() => SendCommand("Apple.StartPreview");
    public IPCResponse AppleStopPreview() => SendCommand("Apple.StopPreview");

    /// <summary>
    /// Closing the pipe ends the helper; it is killed if it has not exited within 3 seconds.
    /// </summary>
    public void Dispose()
    {
        if (_disposed) return;
        _disposed = true;
        IsConnected = false;
        _pipe?.Dispose();
        try
        {
            if (_process != null && !_process.WaitForExit(3000)) _process.Kill();
        }
        catch (InvalidOperationException) { }
        _process?.Dispose();
    }
}
