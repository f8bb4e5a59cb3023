using System;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using Xunit;

namespace Tests
{
    /// <summary>DeviceScanner started as its built program against a made-up device tree.</summary>
    public class DeviceScannerTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "devtree-" + Guid.NewGuid().ToString("N"));

        private void Write(string relative, string text)
        {
            var path = Path.Combine(root, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        private (int code, string output) Run()
        {
            var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "DeviceScanner.dll"))
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            info.Environment["DEVICESCANNER_ROOT"] = root;
            using var process = Process.Start(info);
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output);
        }

        [Fact]
        public void PrintsTheDevicesOfTheTreeAsJson()
        {
            Write("sys/class/video4linux/video0/name", "Integrated Camera\n");
            Write("sys/class/video4linux/video0/index", "0\n");
            Write("sys/class/video4linux/video1/name", "Integrated Camera\n");
            Write("sys/class/video4linux/video1/index", "1\n");
            Write("sys/class/video4linux/video2/name", "USB Cam\n");
            Write("proc/asound/pcm", "00-00: ALC Analog : ALC Analog : playback 1 : capture 1\n01-03: HDMI 0 : HDMI 0 : playback 1\n");
            Write("sys/class/drm/card0-HDMI-A-1/status", "connected\n");
            Write("sys/class/drm/card0-DP-1/status", "disconnected\n");
            Write("sys/class/drm/card0-eDP-1/status", "connected\n");
            Write("sys/class/drm/card0-eDP-1/enabled", "disabled\n");

            var (code, output) = Run();

            Assert.Equal(0, code);
            var devices = JsonDocument.Parse(output).RootElement;
            string Row(int i) => $"{devices[i].GetProperty("Type").GetInt32()}|{devices[i].GetProperty("Id").GetString()}|{devices[i].GetProperty("Name").GetString()}";
            Assert.Equal(6, devices.GetArrayLength());
            Assert.Equal("1|/dev/video0|Integrated Camera", Row(0));
            Assert.Equal("1|/dev/video2|USB Cam", Row(1));
            Assert.Equal("2|hw:0,0|ALC Analog", Row(2));
            Assert.Equal("3|hw:0,0|ALC Analog", Row(3));
            Assert.Equal("3|hw:1,3|HDMI 0", Row(4));
            Assert.Equal($"0|{Path.Combine(root, "sys/class/drm/card0-HDMI-A-1")}|\\DISPLAY\\CARD0-HDMI-A-1", Row(5));
        }

        [Fact]
        public void AnErrorPrintsNothingAndExitsWithOne()
        {
            Write("proc/asound/pcm", "xx-00: broken : broken : capture 1\n");

            var (code, output) = Run();

            Assert.Equal(1, code);
            Assert.Equal("", output);
        }

        public void Dispose()
        {
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }
    }
}
