/*
 * Keeps a locked list of Apple USB devices, refreshed from DriverChecker on demand or by a timer,
 * and reports additions, removals and driver changes as events. Each refresh compares the new
 * enumeration with the stored list by UUID, replaces the list under the lock, then leaves event
 * raising to a background task. That task runs CheckInfo on added and updated entries. CheckInfo
 * sets DriverState flags and, for devices that pass its checks, gets a status report from
 * IDeviceTool that may start pairing. The query methods return filtered or sorted copies taken
 * under the same lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.Connection.Apple.Driver;
using Core.Connection.Apple.Enum;
using Core.Connection.Apple.Manager;
using Core.Connection.Apple.Models;

namespace Core.Connection.Apple.Managers
{
    // 设备管理者
    public class AppleDeviceManager:IDisposable
    {
        /// <summary>
        /// Every access to the list itself goes through _devicesLock.
        /// </summary>
        private readonly List<UsbDriverInfo> _currentDevices = new List<UsbDriverInfo>();
        private readonly object _devicesLock = new object();
        private Timer _refreshTimer;
        private bool _isMonitoring;
        /// <summary>
        /// Set by SetAppleConnecting; while it is empty, each refresh raises
        /// FirstUsableDeviceEvent.
        /// </summary>
        private string _connectin_guuid;
        /// <summary>
        /// A single shared tool instance, so its remembered device ID is whichever device CheckInfo
        /// handled last.
        /// </summary>
        IDeviceTool deviceTool = new IDeviceTool();
        // 事件定义
        public event EventHandler<DeviceChangedEventArgs> DeviceAdded;
        /// <summary>
        /// These events are raised from a thread-pool task started by RefreshDevices, not on the
        /// caller's thread.
        /// </summary>
        public event EventHandler<DeviceChangedEventArgs> DeviceRemoved;
        public event EventHandler<DeviceChangedEventArgs> DeviceUpdated;
        /// <summary>
        /// Raised with true when a device added in that refresh has DriverState.Success and is
        /// paired, and with false otherwise, including refreshes that add nothing.
        /// </summary>
        public event Action<bool> FirstUsableDeviceEvent;
        // 只读属性
        public IReadOnlyList<UsbDriverInfo> CurrentDevices
        {
            get
            {
                lock (_devicesLock)
                {
                    // Returns a copy of the list, so callers can enumerate it without the lock;
                    // the device objects are shared and CheckInfo can still change them.
                    return _currentDevices.ToList().AsReadOnly();
                }
            }
        }
        /// <summary>
        /// 开始监控设备变化
        /// </summary>
        /// <param name="refreshIntervalMs">刷新间隔（毫秒）</param>
        public void StartMonitoring(int refreshIntervalMs = 1000)
        {
            if (_isMonitoring)
                return;

            _isMonitoring = true;
            // A due time of 0 runs the first refresh at once. Timer callbacks can overlap when a
            // refresh outlasts the interval, and the lock makes them run one after another.
            _refreshTimer = new Timer(RefreshDevicesCallback, null, 0, refreshIntervalMs);
        }
        /// <summary>
        /// 停止监控设备变化
        /// </summary>
        public void StopMonitoring()
        {
            // The flag is cleared first, so a callback that is already queued skips its refresh.
            _isMonitoring = false;
            _refreshTimer?.Dispose();
            _refreshTimer = null;
        }
        /// <summary>
        /// 立即刷新设备列表
        /// </summary>
        /// <returns>是否有变化</returns>
        public bool RefreshDevices()
        {
            lock (_devicesLock)
            {
                // 从DriverChecker获取最新设备列表
                var newDevices = DriverChecker.EnumerateAppleDevices()
                    .Where(p => !string.IsNullOrEmpty(p.UUID))
                    .ToList();
                // Service state is read once per refresh and applied to every device checked in
                // this pass.
                var services = DriverChecker.CheckAppleMobileDeviceService();
                // 检测变化
                var addedDevices = newDevices
                    .Where(newDev => !_currentDevices.Any(current => current.UUID == newDev.UUID))
                    .ToList();

                var removedDevices = _currentDevices
                    .Where(current => !newDevices.Any(newDev => newDev.UUID == current.UUID))
                    .ToList();

                // A device counts as updated when its UUID is still present but its driver, upper
                // filters or correct-driver flag differ.
                var updatedDevices = newDevices
                    .Where(newDev =>
                    {
                        var current = _currentDevices.FirstOrDefault(c => c.UUID == newDev.UUID);
                        return current != null &&
                               (current.HasCorrectDriver != newDev.HasCorrectDriver ||
                                current.Driver != newDev.Driver ||
                                current.UpperFilters != newDev.UpperFilters);
                    })
                    .ToList();
                // 更新当前设备列表
                _currentDevices.Clear();
                // The list now holds the fresh objects, so the flags and PairStatus that CheckInfo
                // sets later land on the entries the queries return.
                _currentDevices.AddRange(newDevices);
                // RefreshDevices returns without waiting for this task, and the lock is not held
                // inside it. Several such tasks can run at once when refreshes come faster than
                // status reports finish.
                Task.Run(async () => { 
                    // 触发事件
                    bool hasUsable = false;
                    foreach (var added in addedDevices)
                    {
                        await CheckInfo(services, added);
                        // Added devices are checked one after another, so each may wait for its
                        // own pairing flow before the next one starts.
                        if (added.flag == DriverState.Success && added.PairStatus.DevicePaired)
                        {
                            hasUsable = true;
                        }
                        DeviceAdded?.Invoke(this, new DeviceChangedEventArgs(added, DeviceChangeType.Added));
                    }
                    if (string.IsNullOrEmpty(_connectin_guuid))
                    {
                        FirstUsableDeviceEvent?.Invoke(hasUsable);
                    }
                    foreach (var removed in removedDevices)
                    {
                        DeviceRemoved?.Invoke(this, new DeviceChangedEventArgs(removed, DeviceChangeType.Removed));
                    }
                    foreach (var updated in updatedDevices)
                    {
                        await CheckInfo(services,updated);
                        DeviceUpdated?.Invoke(this, new DeviceChangedEventArgs(updated, DeviceChangeType.Updated));
                    }
                });

                // Reports only additions; a refresh with only removals or updates returns false.
                return addedDevices.Any();
            }
        }

        /// <summary>
        /// Flags are only added with |= and never cleared here.
        /// </summary>
        private async Task CheckInfo(ServiceCheckResult services, UsbDriverInfo added)
        {
            if (string.IsNullOrEmpty(added.UUID))
            {
                added.flag |= DriverState.NotAppleDriver;
            }
            else
            {
                // This is an exact text match, so any other description, including null, sets
                // NotAppleDriver.
                if (added.Description != "Apple Mobile Device USB Composite Device")
                {
                    added.flag |= DriverState.NotAppleDriver;
                }

                if (!string.IsNullOrEmpty(added.Description))
                {
                    if (added.Description.EndsWith("(Composite Parent)"))
                    {
                        added.flag |= DriverState.NeedUninstall;
                    }

                    // Compared with "libusb0" exactly, so a null filter also sets NotLibusb0.
                    if (!"libusb0".Equals(added.UpperFilters))
                    {
                        added.flag |= DriverState.NotLibusb0;
                    }
                }

            }
            if (services != ServiceCheckResult.Success)
            {
                added.flag |= DriverState.NotDeviceSupport;
            }

            // The status report, which can trigger pairing, runs only when the services check
            // passed and the description matched; NeedUninstall and NotLibusb0 do not block it.
            if (!added.flag.HasFlag(DriverState.NotDeviceSupport) && (!added.flag.HasFlag(DriverState.NotAppleDriver)))
            {
                var status = await deviceTool.GetDeviceStatusReport(added.UUID);
                if (status.DevicePaired)
                {
                    // The friendly name is replaced only for a paired device, but PairStatus is
                    // stored in every case.
                    added.FriendlyName = status.DeviceName;
                }

                added.PairStatus = status;
            }
        }
        /// <summary>
        /// 按连接顺序获取设备
        /// </summary>
        public IReadOnlyList<UsbDriverInfo> GetDevicesByConnectionOrder()
        {
            lock (_devicesLock)
            {
                // Sorted by DetectionTime, earliest first.
                return _currentDevices.OrderBy(d => d.DetectionTime).ToList().AsReadOnly();
            }
        }
        /// <summary>
        /// 查找特定设备
        /// </summary>
        public UsbDriverInfo FindDeviceByInstanceId(string instanceId)
        {
            lock (_devicesLock)
            {
                return _currentDevices.FirstOrDefault(d => d.InstanceId == instanceId);
            }
        }
        /// <summary>
        /// 获取支持Apple设备的驱动
        /// </summary>
        public IReadOnlyList<UsbDriverInfo> GetDevicesWithCorrectDriver()
        {
            lock (_devicesLock)
            {
                return _currentDevices.Where(d => d.HasCorrectDriver).ToList().AsReadOnly();
            }
        }
        /// <summary>
        /// 按PID过滤设备
        /// </summary>
        public IReadOnlyList<UsbDriverInfo> GetDevicesByPid(int pid)
        {
            lock (_devicesLock)
            {
                return _currentDevices.Where(d => d.PID == pid).ToList().AsReadOnly();
            }
        }
        /// <summary>
        /// 获取Apple移动设备
        /// </summary>
        public IReadOnlyList<UsbDriverInfo> GetSupportedDevices()
        {
            lock (_devicesLock)
            {
                return _currentDevices
                    .Where(d => d.likelySupport)
                    .ToList()
                    .AsReadOnly();
            }
        }
        /// <summary>
        /// 获取设备统计信息
        /// </summary>
        public DeviceStatistics GetDeviceStatistics()
        {
            lock (_devicesLock)
            {
                return new DeviceStatistics
                {
                    TotalDevices = _currentDevices.Count,
                    SupportedDevices = _currentDevices.Count(d => d.likelySupport),
                    DevicesWithCorrectDriver = _currentDevices.Count(d => d.HasCorrectDriver),
                    OldestDeviceTime = _currentDevices.Any() ? _currentDevices.Min(d => d.DetectionTime) : DateTime.MinValue,
                    NewestDeviceTime = _currentDevices.Any() ? _currentDevices.Max(d => d.DetectionTime) : DateTime.MinValue
                };
            }
        }
        private void RefreshDevicesCallback(object state)
        {
            if (_isMonitoring)
            {
                RefreshDevices();
            }
        }
        // 实现IDisposable
        public void Dispose()
        {
            // StopMonitoring already disposes and clears the timer, so the next line acts on null.
            StopMonitoring();
            _refreshTimer?.Dispose();
        }

        internal bool RestartAppleDevice(AppleDevice ad)
        {
            return DriverChecker.RefreshUsbPort(ad.DriverInfo);
        }

        internal void CheckAppleDriver(UsbDriverInfo driverInfo)
        {
            DriverChecker.CheckAppleDriver(driverInfo);
        }

        internal void CheckLibusb0(UsbDriverInfo driverInfo)
        {
            DriverChecker.RefreshDevice(driverInfo);
        }

        internal void SetAppleConnecting(string uuid)
        {
            // Once this is non-empty, refreshes stop raising FirstUsableDeviceEvent.
            this._connectin_guuid= uuid;
        }
    }

    // 事件参数
    public class DeviceChangedEventArgs : EventArgs
    {
        public AppleDevice Device { get; }
        public DeviceChangeType ChangeType { get; }

        public DeviceChangedEventArgs(UsbDriverInfo device, DeviceChangeType changeType)
        {
            // Builds a separate AppleDevice with flag stored as its int value; DriverInfo and
            // PairStatus are the same objects the manager holds.
            Device = new AppleDevice
            {
                UUID = device.UUID,
                DriverInfo = device,
                VIDStr = device.VIDStr,
                PIDStr = device.PIDStr,
                PID = device.PID,
                VID = device.VID,
                flag = (int)device.flag,
                PairStatus = device.PairStatus,
                DeviceName = device.FriendlyName,
                AppleType = device.GuessType()
            };
            ChangeType = changeType;
        }
    }
    // 设备统计
    public class DeviceStatistics
    {
        public int TotalDevices { get; set; }
        public int SupportedDevices { get; set; }
        public int DevicesWithCorrectDriver { get; set; }
        public DateTime OldestDeviceTime { get; set; }
        public DateTime NewestDeviceTime { get; set; }

        public override string ToString()
        {
            return $"总设备: {TotalDevices}, 支持设备: {SupportedDevices}, 正确驱动: {DevicesWithCorrectDriver}";
        }
    }
}
