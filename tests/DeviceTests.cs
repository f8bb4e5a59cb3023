using System;
using System.Collections.Generic;
using System.IO;
using Core.Connection.Apple.Driver;
using Core.Connection.Apple.Manager;
using Xunit;

namespace Tests
{
    /// <summary>iPhone pairing checks against a made-up idevicepair, and the in-process driver install.</summary>
    public class DeviceTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "idevice-" + Guid.NewGuid().ToString("N"));
        private readonly IDeviceTool tool;

        public DeviceTests()
        {
            Directory.CreateDirectory(dir);
            tool = new IDeviceTool(dir);
        }

        public void Dispose() => Directory.Delete(dir, true);

        /// <summary>The made-up tool prints its arguments and the given lines, then exits with the code.</summary>
        private void Answer(string stdout, string stderr, int code)
        {
            var path = Path.Combine(dir, "idevicepair.exe");
            File.WriteAllText(path, $"#!/bin/sh\necho \"$*\"\necho '{stdout}'\necho '{stderr}' >&2\nexit {code}\n");
            File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        }

        [Fact]
        public void PairingAndValidationFollowTheToolsAnswers()
        {
            if (OperatingSystem.IsWindows()) return; // the made-up tool is a shell script

            Answer("SUCCESS: Validated pairing with device", "", 0);
            var valid = tool.ValidatePairing("00008101000519AABBCCDDEE");
            Assert.True(valid.IsValid);
            Assert.StartsWith("validate -u 00008101-000519AABBCCDDEE", valid.RawOutput);

            Answer("ERROR: No device found with udid", "", 1);
            var gone = tool.ValidatePairing();
            Assert.False(gone.IsValid);
            Assert.True(gone.NeedReplugin);

            Answer("", "ERROR: Please accept the trust dialog on the screen of device", 1);
            var waiting = tool.PairDevice("ABCDEF0123");
            Assert.False(waiting.Success);
            Assert.True(waiting.WaitingUserTrust && waiting.RequiresUserAction);

            Answer("", "ERROR: device is already paired", 1);
            var paired = tool.PairDevice();
            Assert.True(paired.Success && paired.AlreadyPaired);
            Assert.StartsWith("pair -u abcdef0123", paired.Message);
        }

        [Fact]
        public void DriverInstallRunsTheFlaggedStepsAndReportsTheFailedOnes()
        {
            var progress = new List<double>();
            DriverInstaller.Init(0, false);
            Assert.Equal(0, DriverInstaller.Start(progress.Add));
            Assert.Equal(new double[] { 33, 66, 100 }, progress);

            // No driver files are beside the tests, so each of the three flagged steps fails.
            DriverInstaller.Init(7, false);
            Assert.Equal(7, DriverInstaller.Start(null));
        }
    }
}
