// Stand-in for the recording helper process (C++RecordShell.exe, an outside engine not in the
// repo) that NamePipe.Core.IPC.RecordShellClient starts with "--pipe <name>" and drives over that
// named pipe. It records, encodes and mirrors nothing: it keeps the state of the recording
// session, the camera and the iPhone preview from the commands it is sent, lists this machine's
// cameras and ALSA devices, watches the free space of the session's output drive while recording
// and ends when the client closes the pipe. Wire: one JSON object per line; request
// {id, action, params}, reply {id, success, errorMessage, data}, pushed {event:"DiskSpaceLow",
// level:0 low|1 critical}. Its log lines go to stdout and to the folder LogInit names.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using Windows.Devices.Enumeration;

string pipeName = args[Array.IndexOf(args, "--pipe") + 1];
using var pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1);
Console.WriteLine($"[RecordShell] pid {Environment.ProcessId} waiting on pipe {pipeName}");
pipe.WaitForConnection();
var reader = new StreamReader(pipe);
var writer = new StreamWriter(pipe) { AutoFlush = true };
var shell = new Shell(line => { lock (writer) writer.WriteLine(line); });
string request;
while ((request = reader.ReadLine()) != null)
{
    var message = JsonNode.Parse(request);
    string action = (string)message["action"];
    var reply = new JsonObject { ["id"] = message["id"].GetValue<long>() };
    try
    {
        reply["data"] = shell.Handle(action, message["params"]);
        reply["success"] = true;
    }
    catch (Exception ex)
    {
        reply["success"] = false;
        reply["errorMessage"] = ex.Message;
    }
    shell.Log($"[RecordShell] {action}: {(string)reply["errorMessage"] ?? "ok"}");
    shell.Push(reply);
}
shell.Stop();
shell.Log("[RecordShell] pipe closed, exiting");

class Shell(Action<string> send)
{
    private string _session = "idle", _camera = "idle", _apple = "idle", _android = "idle", _savePath, _logPath;
    private readonly Stopwatch _recorded = new Stopwatch();
    private Timer _diskTimer;
    private int _spaceLevel = -1;

    public void Push(JsonNode node) => send(node.ToJsonString());

    /// <summary>
    /// To stdout, and to RecordShell.log in the folder LogInit named.
    /// </summary>
    public void Log(string text)
    {
        Console.WriteLine(text);
        if (_logPath != null) File.AppendAllText(Path.Combine(_logPath, "RecordShell.log"), text + Environment.NewLine);
    }

    public JsonNode Handle(string action, JsonNode p)
    {
        switch (action)
        {
            case "LogInit":
                _logPath = Directory.CreateDirectory((string)p?["path"]).FullName;
                return null;
            case "Session.Init":
                Move(ref _session, "Session", "idle|inited", "inited");
                _savePath = (string)p?["OutputContaxt"]?["SavePath"];
                if (string.IsNullOrEmpty(_savePath)) throw new ArgumentException("OutputContaxt.SavePath is missing");
                Directory.CreateDirectory(_savePath);
                return null;
            case "Session.Start":
                Move(ref _session, "Session", "inited", "recording");
                _recorded.Restart();
                _spaceLevel = -1;
                _diskTimer = new Timer(CheckDisk, null, 0, 1000);
                return null;
            case "Session.Pause": Move(ref _session, "Session", "recording", "paused"); _recorded.Stop(); return null;
            case "Session.Resume": Move(ref _session, "Session", "paused", "recording"); _recorded.Start(); return null;
            case "Session.Stop":
                Move(ref _session, "Session", "recording|paused", "inited");
                Stop();
                return new JsonObject { ["path"] = _savePath, ["durationMs"] = _recorded.ElapsedMilliseconds };
            case "Camera.GetList":
                return new JsonArray(Devices(DeviceClass.VideoCapture).Select(d => (JsonNode)new JsonObject
                    { ["deviceId"] = d.Id, ["name"] = d.Name, ["isVirtual"] = false, ["hasPermission"] = true }).ToArray());
            case "Camera.Init":
                string deviceId = (string)p?["deviceId"];
                if (!Devices(DeviceClass.VideoCapture).Any(d => d.Id == deviceId)) throw new ArgumentException($"Camera {deviceId} not found");
                Move(ref _camera, "CameraRecord", "idle|inited", "inited");
                return null;
            case "Camera.StartPreview": Move(ref _camera, "CameraRecord", "inited", "previewing"); return null;
            case "Camera.SwitchPreview": Move(ref _camera, "CameraRecord", "inited|previewing", "previewing"); return null;
            case "Camera.StopPreview": Move(ref _camera, "CameraRecord", "previewing", "inited"); return null;
            case "Apple.Init": Move(ref _apple, "Apple", "idle|inited", "inited"); return null;
            case "Apple.StartPreview": Move(ref _apple, "Apple", "inited", "previewing"); return null;
            case "Apple.StopPreview": Move(ref _apple, "Apple", "previewing", "inited"); return null;
            case "Android.Init": Move(ref _android, "Android", "idle|inited", "inited"); return null;
            case "Android.StartPreview": Move(ref _android, "Android", "inited", "previewing"); return null;
            case "Android.StopPreview": Move(ref _android, "Android", "previewing", "inited"); return null;
            case "AudioCapture.GetMicDevices": return AudioList(DeviceClass.AudioCapture);
            case "AudioCapture.GetSpkDevices": return AudioList(DeviceClass.AudioRender);
            default: throw new NotSupportedException("Unknown action " + action);
        }
    }

    /// <summary>
    /// A component not yet initialized fails with "{what} not initialized", the text the camera
    /// service waits for before it initializes the camera.
    /// </summary>
    private static void Move(ref string state, string what, string from, string to)
    {
        if (!from.Split('|').Contains(state)) throw new InvalidOperationException(state == "idle" ? what + " not initialized" : $"{what} is {state}");
        state = to;
    }

    private static DeviceInformation[] Devices(DeviceClass deviceClass) => DeviceInformation.FindAllAsync(deviceClass).AsTask().Result.ToArray();

    private static JsonArray AudioList(DeviceClass deviceClass) => new JsonArray(Devices(deviceClass).Select((d, i) => (JsonNode)new JsonObject
        { ["DisplayName"] = d.Name, ["ID"] = d.Id, ["IsDefault"] = i == 0 }).ToArray());

    /// <summary>
    /// Below 1 GB free the drive is low (0), below 200 MB critical (1); each change is pushed once.
    /// </summary>
    private void CheckDisk(object state)
    {
        long free = new DriveInfo(Path.GetFullPath(_savePath)).AvailableFreeSpace;
        int level = free < 200L << 20 ? 1 : free < 1L << 30 ? 0 : -1;
        if (level >= 0 && level != _spaceLevel) Push(new JsonObject { ["event"] = "DiskSpaceLow", ["level"] = level });
        _spaceLevel = level;
    }

    public void Stop()
    {
        _diskTimer?.Dispose();
        _diskTimer = null;
    }
}
