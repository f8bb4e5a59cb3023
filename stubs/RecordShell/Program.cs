// Stand-in for the recording helper process (C++RecordShell.exe, an outside engine not in the
// repo) that NamePipe.Core.IPC.RecordShellClient starts with "--pipe <name>" and drives over that
// named pipe. It records, encodes and mirrors nothing: it keeps the state of the recording
// session, the camera, the phone previews and the opened microphone and speaker from the commands
// it is sent, lists this machine's cameras and audio devices, leaves a stopped session's
// recording/metadata.json, watches the free space of the session's output drive while recording
// and ends when the client closes the pipe. Wire: one JSON object per line; request
// {id, action, params}, reply {id, success, errorMessage, data}, pushed {event:"DiskSpaceLow",
// level:0 low|1 critical}. Its log lines go to stdout and to the folder LogInit names.
using System;
using System.Diagnostics;
using System.Globalization;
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
    private string _session = "idle", _camera = "idle", _apple = "idle", _android = "idle", _mic = "closed", _speaker = "closed", _savePath, _logPath;
    private double[] _area;
    private long _startedAt;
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
                // The recorded area, a WPF Rect that Json.NET writes as "x,y,width,height".
                _area = ((string)p?["VideoContaxt"]?["rect"])?.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray() ?? new double[4];
                Directory.CreateDirectory(_savePath);
                return null;
            case "Session.Start":
                Move(ref _session, "Session", "inited", "recording");
                _recorded.Restart();
                _startedAt = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                _spaceLevel = -1;
                _diskTimer = new Timer(CheckDisk, null, 0, 1000);
                return null;
            case "Session.Pause": Move(ref _session, "Session", "recording", "paused"); _recorded.Stop(); return null;
            case "Session.Resume": Move(ref _session, "Session", "paused", "recording"); _recorded.Start(); return null;
            case "Session.Stop":
                Move(ref _session, "Session", "recording|paused", "inited");
                Stop();
                _recorded.Stop();
                WriteMetadata();
                return new JsonObject { ["path"] = _savePath, ["durationMs"] = _recorded.ElapsedMilliseconds };
            case "Camera.GetList":
                return new JsonArray(Devices(DeviceClass.VideoCapture).Select(d => (JsonNode)new JsonObject
                    { ["deviceId"] = d.Id, ["name"] = d.Name, ["isVirtual"] = false, ["hasPermission"] = true }).ToArray());
            case "Camera.Init":
                Find(DeviceClass.VideoCapture, "Camera", (string)p?["deviceId"]);
                Move(ref _camera, "CameraRecord", "idle|inited", "inited");
                return null;
            case "Camera.StartPreview": Move(ref _camera, "CameraRecord", "inited", "previewing"); return null;
            case "Camera.SwitchPreview":
                // "not initialized" comes before the id check: that answer makes the camera service initialize it.
                if (_camera != "idle") Find(DeviceClass.VideoCapture, "Camera", (string)p?["deviceId"]);
                Move(ref _camera, "CameraRecord", "inited|previewing", "previewing");
                return null;
            case "Camera.StopPreview": Move(ref _camera, "CameraRecord", "previewing", "inited"); return null;
            // A new Init is taken in any state and ends the old preview.
            case "Apple.Init": Move(ref _apple, "Apple", "idle|inited|previewing", "inited"); return null;
            case "Apple.StartPreview": Move(ref _apple, "Apple", "inited", "previewing"); return null;
            case "Apple.StopPreview": Move(ref _apple, "Apple", "previewing", "inited"); return null;
            case "Android.Init": Move(ref _android, "Android", "idle|inited|previewing", "inited"); return null;
            case "Android.StartPreview": Move(ref _android, "Android", "inited", "previewing"); return null;
            case "Android.StopPreview": Move(ref _android, "Android", "previewing", "inited"); return null;
            case "AudioCapture.GetMicDevices": return AudioList(DeviceClass.AudioCapture);
            case "AudioCapture.GetSpkDevices": return AudioList(DeviceClass.AudioRender);
            case "AudioCapture.OpenMic": Find(DeviceClass.AudioCapture, "Microphone", (string)p?["id"]); Move(ref _mic, "Microphone", "closed", "open"); return null;
            case "AudioCapture.CloseMic": Move(ref _mic, "Microphone", "open", "closed"); return null;
            case "AudioCapture.OpenSkp": Find(DeviceClass.AudioRender, "Speaker", (string)p?["id"]); Move(ref _speaker, "Speaker", "closed", "open"); return null;
            case "AudioCapture.CloseSkp": Move(ref _speaker, "Speaker", "open", "closed"); return null;
            // It keeps no app's sound apart: app audio is unsupported, no app is listed and none opens.
            case "AudioCapture.CheckSupportAppAudio": return false;
            case "AudioCapture.GetAppSounds": return new JsonArray();
            case "AudioCapture.OpenApp": throw new ArgumentException($"App {p?["pid"]} not found");
            case "AudioCapture.CloseApp": throw new InvalidOperationException($"App {p?["pid"]} is not open");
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

    private static void Find(DeviceClass deviceClass, string what, string id)
    {
        if (!Devices(deviceClass).Any(d => d.Id == id)) throw new ArgumentException($"{what} {id} not found");
    }

    private static JsonArray AudioList(DeviceClass deviceClass) => new JsonArray(Devices(deviceClass).Select((d, i) => (JsonNode)new JsonObject
        { ["DisplayName"] = d.Name, ["ID"] = d.Id, ["IsDefault"] = i == 0 }).ToArray());

    /// <summary>
    /// Below 1 GB free the drive is low (0), below 200 MB critical (1); each change is pushed once.
    /// A folder it can't measure (a network share, a removed folder) is left unwatched.
    /// </summary>
    private void CheckDisk(object state)
    {
        long free;
        try
        {
            free = new DriveInfo(Path.GetFullPath(_savePath)).AvailableFreeSpace;
        }
        catch (Exception ex) when (ex is ArgumentException || ex is IOException || ex is UnauthorizedAccessException)
        {
            return;
        }
        int level = free < 200L << 20 ? 1 : free < 1L << 30 ? 0 : -1;
        if (level >= 0 && level != _spaceLevel) Push(new JsonObject { ["event"] = "DiskSpaceLow", ["level"] = level });
        _spaceLevel = level;
    }

    /// <summary>
    /// Leaves recording/metadata.json as the recorder reads a finished recording: the session of
    /// the measured length, and the display recorder's session with the recorded area's bounds.
    /// </summary>
    private void WriteMetadata()
    {
        double durationMs = _recorded.Elapsed.TotalMilliseconds;
        var session = new JsonObject { ["durationMs"] = durationMs, ["processTimeStartMs"] = 0, ["processTimeEndMs"] = durationMs,
            ["unixStartMs"] = _startedAt, ["unixEndMs"] = DateTimeOffset.Now.ToUnixTimeMilliseconds() };
        var display = session.DeepClone();
        display["bounds"] = new JsonObject { ["x"] = _area[0], ["y"] = _area[1], ["width"] = _area[2], ["height"] = _area[3] };
        var recorder = new JsonObject { ["id"] = "channel-1-legacy-display", ["type"] = "legacyDisplay", ["sessions"] = new JsonArray(display) };
        var recording = Directory.CreateDirectory(Path.Combine(_savePath, "recording")).FullName;
        File.WriteAllText(Path.Combine(recording, "metadata.json"), new JsonObject { ["sessions"] = new JsonArray(session), ["recorders"] = new JsonArray(recorder) }.ToJsonString());
    }

    public void Stop()
    {
        _diskTimer?.Dispose();
        _diskTimer = null;
    }
}
