using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.Connection.Android.Connnect;
using Core.Connection.Android.Enums;
using Core.Connection.Android.Model;
using Core.Connection.Apple.Driver;
using Core.Connection.Apple.Managers;
using Core.Connection.Apple.Models;

namespace Core.Connection
{
    /// <summary>
    /// Process-wide hub of the phones on USB: while monitoring it reads "adb devices" every second
    /// and lets AppleDeviceManager poll the Apple devices, raising one set of events for both. An
    /// Apple device marked connecting that is not marked connected within 30 seconds is reported
    /// through AppleConnectTimeOutEvent.
    /// </summary>
    public class DeviceConnection
    {
        private const int PollMs = 1000;
        private static readonly TimeSpan AppleConnectTimeOut = TimeSpan.FromSeconds(30);
        private static readonly Lazy<DeviceConnection> _instance = new Lazy<DeviceConnection>(() => new DeviceConnection());

        public static DeviceConnection Instance => _instance.Value;

        /// <summary>
        /// Made by the first poll, since its constructor runs adb.
        /// </summary>
        public ConnectService connectService;

        private AppleDeviceManager _appleManager;
        private Timer _timer;
        private bool _firstChecked;
        private bool _noAdb;
        private readonly Dictionary<string, AdbDevice> _adbDevices = new Dictionary<string, AdbDevice>();
        private readonly Dictionary<string, string> _adbStates = new Dictionary<string, string>();
        private readonly ConcurrentDictionary<string, DateTime> _appleConnecting = new ConcurrentDictionary<string, DateTime>();
        private readonly ConcurrentDictionary<string, DateTime> _appleConnected = new ConcurrentDictionary<string, DateTime>();

        public event Action USBInsertEvent;
        public event Func<MobileDevice, bool> DeviceConnectingEvent;
        public event Action<ConnectMessageType, MobileDevice> DeviceConnectingMessageEvent;
        public event Func<ConnectErrorModel, bool> DeviceConnectFailedEvent;
        public event Action<MobileDevice> DeviceConnectedEvent;
        public event Action<MobileDevice> DeviceDisconnectedEvent;
        /// <summary>
        /// Raised once per StartMonitor, after the first Apple check: whether any phone is there.
        /// </summary>
        public event Action<bool> FirstCheckDevice;
        public event Action<string> AppleConnectTimeOutEvent;

        private DeviceConnection()
        {
        }

        internal static void OnRaiseDeviceConnecting(MobileDevice device) => Instance.DeviceConnectingEvent?.Invoke(device);

        internal static void OnDeviceConnected(MobileDevice device) => Instance.DeviceConnectedEvent?.Invoke(device);

        /// <summary>
        /// True when a handler asks for the check to be made again.
        /// </summary>
        internal static bool OnDeviceConnectFailed(ConnectErrorModel error) => Instance.DeviceConnectFailedEvent?.Invoke(error) ?? false;

        public void StartMonitor(IntPtr handle)
        {
            if (_timer != null)
            {
                return;
            }
            _firstChecked = _noAdb = false;
            _appleManager = new AppleDeviceManager();
            _appleManager.DeviceAdded += (s, e) => DeviceConnectedEvent?.Invoke(e.Device);
            _appleManager.DeviceRemoved += (s, e) =>
            {
                RemoveAppleConnecting(e.Device.UUID);
                RemoveAppleConnected(e.Device.UUID);
                DeviceDisconnectedEvent?.Invoke(e.Device);
            };
            _appleManager.FirstUsableDeviceEvent += usable =>
            {
                if (_firstChecked) return;
                _firstChecked = true;
                lock (_adbStates) usable |= _adbDevices.Values.Any(d => d.IsConnected);
                FirstCheckDevice?.Invoke(usable);
            };
            _appleManager.StartMonitoring(PollMs);
            _timer = new Timer(_ => Poll(), null, 0, PollMs);
        }

        public void CloseConnection()
        {
            _timer?.Dispose();
            _timer = null;
            _appleManager?.Dispose();
            _appleManager = null;
            lock (_adbStates)
            {
                foreach (var device in _adbDevices.Values) device.IsCancled = true;
                _adbDevices.Clear();
                _adbStates.Clear();
            }
            _appleConnecting.Clear();
            _appleConnected.Clear();
        }

        /// <summary>
        /// A serial whose adb state changed gets a connect attempt, unless it is already connected;
        /// the attempt reports unauthorized and offline devices as connect failures.
        /// </summary>
        private void Poll()
        {
            foreach (var item in _appleConnecting)
            {
                if (DateTime.Now - item.Value > AppleConnectTimeOut && _appleConnecting.TryRemove(item.Key, out _))
                {
                    AppleConnectTimeOutEvent?.Invoke(item.Key);
                }
            }
            if (_noAdb || !Monitor.TryEnter(_adbStates))
            {
                return;
            }
            try
            {
                connectService ??= new ConnectService();
                var states = new Dictionary<string, string>();
                foreach (var line in connectService.ListADBDevice().Split('\r', '\n'))
                {
                    var parts = line.Split('\t');
                    if (parts.Length > 1) states[parts[0].Trim()] = parts[1].Trim();
                }
                foreach (var serial in _adbDevices.Keys.Except(states.Keys).ToList())
                {
                    var gone = _adbDevices[serial];
                    gone.IsCancled = true;
                    _adbDevices.Remove(serial);
                    _adbStates.Remove(serial);
                    if (gone.IsConnected) DeviceDisconnectedEvent?.Invoke(gone);
                }
                foreach (var state in states)
                {
                    if (_adbStates.TryGetValue(state.Key, out var old) && old == state.Value) continue;
                    _adbStates[state.Key] = state.Value;
                    if (_adbDevices.TryGetValue(state.Key, out var known) && known.IsConnected) continue;
                    var device = new AdbDevice { SerialNumber = state.Key };
                    _adbDevices[state.Key] = device;
                    Task.Run(() => connectService.ConnectAdbDevice(device));
                }
            }
            catch (Exception ex)
            {
                // Without a working adb the Android check stays off until the next StartMonitor.
                _noAdb = connectService == null;
                Trace.TraceWarning("android device check failed: " + ex.Message);
            }
            finally
            {
                Monitor.Exit(_adbStates);
            }
        }

        public void RefreshApple() => _appleManager?.RefreshDevices();

        public void AddAppleConnecting(string uuid) => Mark(_appleConnecting, uuid, true);

        public void RemoveAppleConnecting(string uuid) => Mark(_appleConnecting, uuid, false);

        public void AddAppleConnected(string uuid) => Mark(_appleConnected, uuid, true);

        public void RemoveAppleConnected(string uuid) => Mark(_appleConnected, uuid, false);

        /// <summary>
        /// While an Apple device is connecting or connected the manager stops reporting the first
        /// usable device.
        /// </summary>
        private void Mark(ConcurrentDictionary<string, DateTime> set, string uuid, bool add)
        {
            if (string.IsNullOrEmpty(uuid)) return;
            if (add) set[uuid] = DateTime.Now; else set.TryRemove(uuid, out _);
            _appleManager?.SetAppleConnecting(_appleConnecting.Keys.Concat(_appleConnected.Keys).FirstOrDefault());
        }

        /// <summary>
        /// Reads the device's drivers again and leaves the bits still missing in ad.flag.
        /// </summary>
        public void CheckAppleDriver(AppleDevice ad)
        {
            DriverChecker.CheckAppleDriver(ad.DriverInfo);
            ad.flag = (int)ad.DriverInfo.flag;
        }
    }
}
