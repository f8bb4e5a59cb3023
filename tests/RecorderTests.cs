using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using VidHacker_Recorder.Uitilities;
using Xunit;
using Kind = VidHacker_Recorder.Uitilities.WindowsDeviceManager.DeviceClassType;

namespace Tests
{
    /// <summary>The recorder's device list kept from the built DeviceScanner, run on a made-up tree.</summary>
    public class RecorderTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "rectree-" + Guid.NewGuid().ToString("N"));
        private readonly WindowsDeviceManager manager = WindowsDeviceManager.Instance;
        private readonly List<string> changes = new List<string>();

        public RecorderTests()
        {
            Environment.SetEnvironmentVariable("DEVICESCANNER_ROOT", root);
            manager.DeviceChanged += OnChanged;
            Write("sys/class/video4linux/video0/name", "Integrated Camera\n");
            Write("proc/asound/pcm", "00-00: ALC Analog : ALC Analog : playback 1 : capture 1\n");
        }

        private void OnChanged(Kind kind, bool arrival, string name) => changes.Add($"{kind}|{arrival}|{name}");

        private void Write(string relative, string text)
        {
            var path = Path.Combine(root, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        [Fact]
        public async Task APlugChangeBetweenScansIsRaisedPerDevice()
        {
            await manager.InitializeAsync();
            Assert.Empty(changes);

            Directory.Delete(Path.Combine(root, "sys/class/video4linux/video0"), true);
            Write("sys/class/video4linux/video2/name", "USB Cam\n");
            await manager.RefreshDevicesAsync();

            Assert.Equal(new[] { "Camera|False|Integrated Camera", "Camera|True|USB Cam" }, changes);
        }

        [Fact]
        public async Task AFailedScanRaisesNothingAndKeepsTheLastList()
        {
            await manager.InitializeAsync();
            var pcm = File.ReadAllText(Path.Combine(root, "proc/asound/pcm"));
            Write("proc/asound/pcm", "xx-00: broken : broken : capture 1\n");
            await manager.RefreshDevicesAsync();
            Assert.Empty(changes);

            Write("proc/asound/pcm", pcm);
            Directory.Delete(Path.Combine(root, "sys/class/video4linux/video0"), true);
            await manager.RefreshDevicesAsync();
            Assert.Equal(new[] { "Camera|False|Integrated Camera" }, changes);
        }

        public void Dispose()
        {
            manager.DeviceChanged -= OnChanged;
            Environment.SetEnvironmentVariable("DEVICESCANNER_ROOT", null);
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }
    }
}
