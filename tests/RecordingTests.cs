using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using NamePipe.Core.IPC;
using Newtonsoft.Json;
using Project.Structure.SModel;
using Service.Encoding;
using Service.Encoding.Capture;
using VidHacker_Common.Utilities;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs 1 and 2 through CaptureDataWriteService driving the helper stand-in. PrepareCapture logs
    /// and sends the InitialJson, whose types need WPF (WindowsBase), so the session is opened with
    /// the Session.Init the service would send.
    /// </summary>
    [Collection("RecordShell")]
    public class RecordingTests : IDisposable
    {
        private readonly string saveDir = Path.Combine(Path.GetTempPath(), "rec-" + Guid.NewGuid().ToString("N"));
        private readonly RecordShellClient client = new RecordShellClient();
        private readonly CaptureDataWriteService service;
        private int helperPid;

        public RecordingTests()
        {
            Environment.SetEnvironmentVariable(RecordShellClient.PathVariable, Path.Combine(AppContext.BaseDirectory, "RecordShell.dll"));
            client.StdOutputReceived += line => { if (helperPid == 0 && line.StartsWith("[RecordShell] pid ")) helperPid = int.Parse(line.Split(' ')[2]); };
            Assert.True(client.Start(timeoutMs: 10000));
            service = new CaptureDataWriteService(client);
            // Json.NET writes the WPF Rect of the recorded area as "x,y,width,height".
            Assert.True(client.SessionInit(JsonConvert.SerializeObject(new { OutputContaxt = new { SavePath = saveDir }, VideoContaxt = new { rect = "10,20,1280,720" } })).Success);
        }

        public void Dispose()
        {
            client.Dispose();
            if (Directory.Exists(saveDir)) Directory.Delete(saveDir, true);
        }

        // The stand-in refuses a command in the wrong state with "Session is <state>".
        [Fact]
        public async Task RecordsPausesResumesRestartsAndStops()
        {
            Assert.True(await service.StartCapture());
            service.PauseCapture();
            Assert.Equal("Session is paused", client.SessionPause().ErrorMessage);
            service.ResumeCapture();
            Assert.Equal("Session is recording", client.SessionResume().ErrorMessage);

            await service.Restart();
            Assert.Equal("Session is inited", client.SessionPause().ErrorMessage);
            Assert.True(await service.StartCapture());

            await service.StopCapture(false);
            Assert.Equal("Session is inited", client.SessionPause().ErrorMessage);
        }

        [Fact]
        public async Task ADiscardedRecordingDoesNotStartAgain()
        {
            Assert.True(await service.StartCapture());
            await service.StopCapture(true);

            Assert.False(await service.StartCapture());
            Assert.Equal("Session is inited", client.SessionPause().ErrorMessage);
        }

        // The start-up recovery check (MainWindow with RecordErrorRecoveryUtil) drops a folder it reads as interrupted.
        [Fact]
        public async Task AStoppedRecordingIsReadBackAsFinished()
        {
            string metadataPath = Path.Combine(saveDir, "recording", "metadata.json");
            Assert.True(await service.StartCapture());
            Assert.True(RecordErrorRecoveryUtil.IsRepairNeeded(saveDir, metadataPath));

            await service.StopCapture(false);
            Assert.False(RecordErrorRecoveryUtil.IsRepairNeeded(saveDir, metadataPath));
            var display = JsonConvert.DeserializeObject<metadata>(File.ReadAllText(metadataPath)).GetSession<IDisplaySession>();
            Assert.Equal((1280.0, 720.0), (display.bounds.width, display.bounds.height));
        }

        [Fact]
        public void AHelperCrashIsReportedAsCrashStop()
        {
            var stopped = new TaskCompletionSource<RecordingStateEnum>();
            service.RecordingEvent += e => stopped.TrySetResult(e.state);
            Assert.True(SpinWait.SpinUntil(() => helperPid != 0, 5000));

            using (var helper = Process.GetProcessById(helperPid)) helper.Kill();

            Assert.True(stopped.Task.Wait(15000));
            Assert.Equal(RecordingStateEnum.CrashStop, stopped.Task.Result);
        }
    }
}
