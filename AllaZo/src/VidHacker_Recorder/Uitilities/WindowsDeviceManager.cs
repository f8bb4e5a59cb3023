using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace VidHacker_Recorder.Uitilities
{
    /// <summary>
    /// Keeps the list of cameras, microphones, speakers and monitors that the DeviceScanner program
    /// beside the recorder prints, and raises DeviceChanged for each device that came or went
    /// between two scans. A failed scan keeps the last list and raises nothing.
    /// </summary>
    public class WindowsDeviceManager
    {
        /// <summary>Same order and numbers as DeviceScanner's DeviceClassType.</summary>
        public enum DeviceClassType { Monitor, Camera, Microphone, Speaker }

        private class DeviceItem
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public DeviceClassType Type { get; set; }
        }

        public static WindowsDeviceManager Instance { get; } = new WindowsDeviceManager();

        /// <summary>Type, true on arrival and false on removal, device name.</summary>
        public event Action<DeviceClassType, bool, string> DeviceChanged;

        private readonly string _scannerPath = Path.Combine(AppContext.BaseDirectory, OperatingSystem.IsWindows() ? "DeviceScanner.exe" : "DeviceScanner");
        private List<DeviceItem> _devices = new List<DeviceItem>();

        private readonly SemaphoreSlim _scanLock = new SemaphoreSlim(1, 1);

        private WindowsDeviceManager() { }

        /// <summary>Takes the first list without raising any change.</summary>
        public Task InitializeAsync() => ScanAsync(false);

        public Task RefreshDevicesAsync() => ScanAsync(true);

        private async Task ScanAsync(bool notify)
        {
            await _scanLock.WaitAsync();
            try
            {
                var found = await RunScannerAsync();
                if (found == null)
                {
                    return;
                }
                var old = _devices;
                _devices = found;
                if (!notify)
                {
                    return;
                }
                foreach (var gone in old.Where(o => !found.Any(n => Same(n, o))))
                {
                    DeviceChanged?.Invoke(gone.Type, false, gone.Name);
                }
                foreach (var added in found.Where(n => !old.Any(o => Same(n, o))))
                {
                    DeviceChanged?.Invoke(added.Type, true, added.Name);
                }
            }
            finally
            {
                _scanLock.Release();
            }
        }

        private static bool Same(DeviceItem a, DeviceItem b) => a.Type == b.Type && a.Id == b.Id;

        /// <summary>Returns null when the scanner cannot run, exits with an error or prints no list.</summary>
        private async Task<List<DeviceItem>> RunScannerAsync()
        {
            try
            {
                var info = new ProcessStartInfo(_scannerPath)
                {
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                };
                using var process = Process.Start(info);
                var output = await process.StandardOutput.ReadToEndAsync();
                await process.WaitForExitAsync();
                if (process.ExitCode != 0)
                {
                    Trace.TraceWarning($"DeviceScanner exited with {process.ExitCode}");
                    return null;
                }
                return JsonSerializer.Deserialize<List<DeviceItem>>(output)
                    .Where(d => Enum.IsDefined(d.Type)).ToList();
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("DeviceScanner failed: " + ex.Message);
                return null;
            }
        }
    }
}
