// Stand-in for the Windows SDK projection of Windows.Devices.Enumeration (an OS API that exists only
// on Windows), used by DeviceScanner when it is built elsewhere. It lists the devices this machine's
// kernel shows: video4linux capture nodes (cameras), ALSA PCMs (microphones and speakers) and DRM
// connectors (monitors). DEVICESCANNER_ROOT points it at another root folder, e.g. a made-up tree.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Devices.Enumeration
{
    public enum DeviceClass
    {
        AudioCapture,
        AudioRender,
        VideoCapture,
    }

    public class DeviceInformation
    {
        private const string InstanceIdKey = "System.Devices.DeviceInstanceId";

        public string Id { get; private set; }
        public string Name { get; private set; }
        public bool IsEnabled { get; private set; }
        public IReadOnlyDictionary<string, object> Properties { get; private set; }

        private static string Root => Environment.GetEnvironmentVariable("DEVICESCANNER_ROOT") ?? "/";

        public static IAsyncOperation<DeviceInformationCollection> FindAllAsync(DeviceClass deviceClass)
        {
            return new AsyncOperation<DeviceInformationCollection>(Task.Run(() =>
                new DeviceInformationCollection(deviceClass == DeviceClass.VideoCapture ? Cameras() : Pcms(deviceClass == DeviceClass.AudioCapture ? "capture" : "playback"))));
        }

        /// <summary>Only the monitor selector is known: every connected DRM connector.</summary>
        public static IAsyncOperation<DeviceInformationCollection> FindAllAsync(string aqsFilter, IEnumerable<string> additionalProperties)
        {
            return new AsyncOperation<DeviceInformationCollection>(Task.Run(() =>
                new DeviceInformationCollection(Monitors(additionalProperties.Contains(InstanceIdKey)))));
        }

        private static IEnumerable<DeviceInformation> Cameras()
        {
            var dir = Path.Combine(Root, "sys/class/video4linux");
            if (!Directory.Exists(dir)) yield break;
            foreach (var node in Directory.GetDirectories(dir).OrderBy(p => p, StringComparer.Ordinal))
            {
                // A camera shows several nodes; index 0 is its capture node, the others metadata.
                if (ReadLine(Path.Combine(node, "index"), "0") != "0") continue;
                yield return Device("/dev/" + Path.GetFileName(node), ReadLine(Path.Combine(node, "name"), Path.GetFileName(node)), true);
            }
        }

        /// <summary>Lines of /proc/asound/pcm: "00-00: id : name : playback 1 : capture 1".</summary>
        private static IEnumerable<DeviceInformation> Pcms(string direction)
        {
            var file = Path.Combine(Root, "proc/asound/pcm");
            if (!File.Exists(file)) yield break;
            foreach (var line in File.ReadAllLines(file))
            {
                var fields = line.Split(':').Select(p => p.Trim()).ToArray();
                var card = fields[0].Split('-');
                if (fields.Length < 4 || card.Length != 2 || !fields.Skip(3).Any(p => p.StartsWith(direction))) continue;
                yield return Device($"hw:{int.Parse(card[0])},{int.Parse(card[1])}", fields[2], true);
            }
        }

        private static IEnumerable<DeviceInformation> Monitors(bool withInstanceId)
        {
            var dir = Path.Combine(Root, "sys/class/drm");
            if (!Directory.Exists(dir)) yield break;
            foreach (var connector in Directory.GetDirectories(dir).OrderBy(p => p, StringComparer.Ordinal))
            {
                if (ReadLine(Path.Combine(connector, "status"), "") != "connected") continue;
                var name = Path.GetFileName(connector);
                var device = Device(connector, name, ReadLine(Path.Combine(connector, "enabled"), "enabled") == "enabled");
                if (withInstanceId)
                {
                    device.Properties = new Dictionary<string, object> { [InstanceIdKey] = "DISPLAY\\" + name };
                }
                yield return device;
            }
        }

        private static DeviceInformation Device(string id, string name, bool enabled)
        {
            return new DeviceInformation { Id = id, Name = name, IsEnabled = enabled, Properties = new Dictionary<string, object>() };
        }

        private static string ReadLine(string file, string fallback)
        {
            return File.Exists(file) ? File.ReadAllText(file).Trim() : fallback;
        }
    }

    public class DeviceInformationCollection : List<DeviceInformation>
    {
        public DeviceInformationCollection(IEnumerable<DeviceInformation> devices) : base(devices) { }
    }
}

namespace Windows.Foundation
{
    public interface IAsyncOperation<TResult>
    {
        Task<TResult> AsTask();
    }

    internal class AsyncOperation<TResult> : IAsyncOperation<TResult>
    {
        private readonly Task<TResult> task;

        public AsyncOperation(Task<TResult> task) { this.task = task; }

        public Task<TResult> AsTask() => task;
    }
}
