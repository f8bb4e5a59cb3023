using System;
using System.IO;
using NamePipe.Core.IPC;
using Xunit;

namespace Tests
{
    /// <summary>RecordShellClient without its helper program (the rest of its jobs: RecordingTests).</summary>
    [Collection("RecordShell")]
    public class RecordShellClientTests
    {
        [Fact]
        public void FailsToStartWithoutTheHelper()
        {
            Environment.SetEnvironmentVariable(RecordShellClient.PathVariable, Path.Combine(TestFolders.Root, "missing.exe"));
            using var client = new RecordShellClient();

            Assert.False(client.Start(timeoutMs: 1000));
            Assert.False(client.SendCommand("Session.Start").Success);
        }
    }
}
