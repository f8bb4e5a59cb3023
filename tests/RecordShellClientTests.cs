using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using NamePipe.Core.IPC;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    /// <summary>RecordShellClient driving the helper stand-in (stubs/RecordShell) over its named pipe.</summary>
    [Collection("RecordShell")]
    public class RecordShellClientTests : IDisposable
    {
        private readonly string saveDir = Path.Combine(Path.GetTempPath(), "rec-" + Guid.NewGuid().ToString("N"));
        private readonly RecordShellClient client = new RecordShellClient();

        public RecordShellClientTests()
        {
            Environment.SetEnvironmentVariable(RecordShellClient.PathVariable, Path.Combine(AppContext.BaseDirectory, "RecordShell.dll"));
        }

        public void Dispose()
        {
            client.Dispose();
            if (Directory.Exists(saveDir)) Directory.Delete(saveDir, true);
        }

        [Fact]
        public void RunsASessionAndReportsCommandsInTheWrongState()
        {
            Assert.True(client.Start(timeoutMs: 10000));
            Assert.False(client.SessionStart().Success);
            Assert.True(client.SessionInit(JsonConvert.SerializeObject(new { OutputContaxt = new { SavePath = saveDir } })).Success);
            Assert.True(client.SessionStart().Success);
            Assert.True(client.SessionPause().Success);
            Assert.Equal("Session is paused", client.SessionPause().ErrorMessage);
            Assert.True(client.SessionResume().Success);
            var stop = client.SessionStop();
            Assert.True(stop.Success);
            Assert.Equal(saveDir, stop.GetData<RecordedSession>().path);
            // After a stop the session can start again, as a restarted recording does.
            Assert.True(client.SessionStart().Success);

            Assert.Equal("CameraRecord not initialized", client.CameraSwitchPreview("", 1280, 720, 30).ErrorMessage);
            Assert.Equal("Unknown action Nope", client.SendCommand("Nope").ErrorMessage);
        }

        [Fact]
        public void RestartsTheHelperWhenItGoesAway()
        {
            int pid = 0;
            var restarted = new ManualResetEventSlim();
            client.StdOutputReceived += line => { if (pid == 0 && line.StartsWith("[RecordShell] pid ")) pid = int.Parse(line.Split(' ')[2]); };
            client.ProcessRestarted += restarted.Set;
            Assert.True(client.Start(timeoutMs: 10000));
            Assert.True(SpinWait.SpinUntil(() => pid != 0, 5000));

            using (var helper = Process.GetProcessById(pid)) helper.Kill();

            Assert.True(restarted.Wait(15000));
            Assert.True(client.IsConnected);
            // The new helper starts with no session.
            Assert.Equal("Session not initialized", client.SessionStart().ErrorMessage);
        }

        [Fact]
        public void FailsToStartWithoutTheHelper()
        {
            Environment.SetEnvironmentVariable(RecordShellClient.PathVariable, Path.Combine(saveDir, "missing.exe"));

            Assert.False(client.Start(timeoutMs: 1000));
            Assert.False(client.SendCommand("Session.Start").Success);
        }

        private class RecordedSession
        {
            public string path { get; set; }
        }
    }
}
