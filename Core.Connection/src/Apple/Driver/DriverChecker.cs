using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using System.Text.RegularExpressions;
using Core.Connection.Apple.Enum;
using Core.Connection.Apple.Models;
using Core.Connection.Apple.NativeMethods;

namespace Core.Connection.Apple.Driver
{
    /// <summary>
    /// Reads the present Apple USB devices through SetupAPI, works out which of the Apple driver,
    /// the Apple Mobile Device service and the libusb0 filter they lack, and restarts devices and the
    /// service around driver installs.
    /// </summary>
    public static class DriverChecker
    {
        public const string AppleDriverDescription = "Apple Mobile Device USB Composite Device";
        private const string AppleServiceName = "Apple Mobile Device Service";
        private const int DIGCF_PRESENT = 0x2, DIGCF_ALLCLASSES = 0x4;
        private const int SPDRP_DEVICEDESC = 0x0, SPDRP_SERVICE = 0x4, SPDRP_FRIENDLYNAME = 0xC, SPDRP_UPPERFILTERS = 0x11;
        private const int DIF_PROPERTYCHANGE = 0x12, DICS_PROPCHANGE = 3, DICS_FLAG_GLOBAL = 1;

        /// <summary>
        /// Composite parents only: interface children (…&amp;MI_xx\…) carry no serial and are skipped.
        /// </summary>
        private static readonly Regex AppleInstanceId = new Regex(@"^USB\\VID_(05AC)&PID_([0-9A-F]{4})\\(\w+)$", RegexOptions.IgnoreCase);

        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr SetupDiGetClassDevs(IntPtr classGuid, string enumerator, IntPtr hwndParent, int flags);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiEnumDeviceInfo(IntPtr set, int index, ref SP_DEVINFO_DATA data);

        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetupDiGetDeviceInstanceId(IntPtr set, ref SP_DEVINFO_DATA data, StringBuilder id, int size, out int required);

        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetupDiGetDeviceRegistryProperty(IntPtr set, ref SP_DEVINFO_DATA data, int property, out int regType, byte[] buffer, int size, out int required);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern IntPtr SetupDiCreateDeviceInfoList(IntPtr classGuid, IntPtr hwndParent);

        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetupDiOpenDeviceInfo(IntPtr set, string instanceId, IntPtr hwndParent, int flags, ref SP_DEVINFO_DATA data);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiSetClassInstallParams(IntPtr set, ref SP_DEVINFO_DATA data, ref SP_PROPCHANGE_PARAMS parameters, int size);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiCallClassInstaller(int function, IntPtr set, ref SP_DEVINFO_DATA data);

        [DllImport("setupapi.dll")]
        private static extern bool SetupDiDestroyDeviceInfoList(IntPtr set);

        public static List<UsbDriverInfo> EnumerateAppleDevices()
        {
            var devices = new List<UsbDriverInfo>();
            IntPtr set = SetupDiGetClassDevs(IntPtr.Zero, "USB", IntPtr.Zero, DIGCF_PRESENT | DIGCF_ALLCLASSES);
            if (set == new IntPtr(-1))
            {
                return devices;
            }
            try
            {
                var data = new SP_DEVINFO_DATA { cbSize = Marshal.SizeOf<SP_DEVINFO_DATA>() };
                for (int i = 0; SetupDiEnumDeviceInfo(set, i, ref data); i++)
                {
                    var id = new StringBuilder(512);
                    if (!SetupDiGetDeviceInstanceId(set, ref data, id, id.Capacity, out _))
                    {
                        continue;
                    }
                    var match = AppleInstanceId.Match(id.ToString());
                    if (!match.Success)
                    {
                        continue;
                    }
                    string description = GetProperty(set, ref data, SPDRP_DEVICEDESC);
                    devices.Add(new UsbDriverInfo
                    {
                        InstanceId = id.ToString(),
                        VID = Convert.ToInt32(match.Groups[1].Value, 16),
                        PID = Convert.ToInt32(match.Groups[2].Value, 16),
                        UUID = match.Groups[3].Value,
                        Description = description,
                        FriendlyName = GetProperty(set, ref data, SPDRP_FRIENDLYNAME) ?? description,
                        Driver = GetProperty(set, ref data, SPDRP_SERVICE),
                        UpperFilters = GetProperty(set, ref data, SPDRP_UPPERFILTERS),
                    });
                }
            }
            finally
            {
                SetupDiDestroyDeviceInfoList(set);
            }
            return devices;
        }

        /// <summary>
        /// The first string of a text or multi-text property; null when the device has none.
        /// </summary>
        private static string GetProperty(IntPtr set, ref SP_DEVINFO_DATA data, int property)
        {
            var buffer = new byte[2048];
            if (!SetupDiGetDeviceRegistryProperty(set, ref data, property, out _, buffer, buffer.Length, out int size))
            {
                return null;
            }
            return Encoding.Unicode.GetString(buffer, 0, size).Split('\0')[0];
        }

        public static ServiceCheckResult CheckAppleMobileDeviceService()
        {
            try
            {
                using var service = new ServiceController(AppleServiceName);
                return service.Status == ServiceControllerStatus.Running ? ServiceCheckResult.Success : ServiceCheckResult.ServiceError;
            }
            catch (InvalidOperationException)
            {
                return ServiceCheckResult.NotInstall;
            }
        }

        public static void CloseAppleMobileDeviceService() => SetAppleService(false);

        public static void OpenAppleMobileDeviceService() => SetAppleService(true);

        private static void SetAppleService(bool run)
        {
            try
            {
                using var service = new ServiceController(AppleServiceName);
                if (run) service.Start(); else service.Stop();
                service.WaitForStatus(run ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(10));
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"{(run ? "start" : "stop")} apple mobile device service failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Reads the device again and sets its flag afresh with the rules the device manager applies
        /// when the device is found.
        /// </summary>
        public static void CheckAppleDriver(UsbDriverInfo info)
        {
            var now = EnumerateAppleDevices().FirstOrDefault(d => d.InstanceId == info.InstanceId);
            if (now != null)
            {
                info.Description = now.Description;
                info.Driver = now.Driver;
                info.UpperFilters = now.UpperFilters;
            }
            DriverState state = DriverState.Success;
            if (!info.HasCorrectDriver) state |= DriverState.NotAppleDriver;
            if (info.Description?.EndsWith("(Composite Parent)") == true) state |= DriverState.NeedUninstall;
            if (!string.IsNullOrEmpty(info.Description) && !"libusb0".Equals(info.UpperFilters)) state |= DriverState.NotLibusb0;
            if (CheckAppleMobileDeviceService() != ServiceCheckResult.Success) state |= DriverState.NotDeviceSupport;
            info.flag = state;
        }

        public static bool RefreshUsbPort(UsbDriverInfo info) => RestartDevice(info.InstanceId);

        public static void RefreshDevice(UsbDriverInfo info) => RestartDevice(info.InstanceId);

        /// <summary>
        /// Restarts the device the way Device Manager does after a property change, so newly
        /// installed drivers and filters are loaded.
        /// </summary>
        public static bool RestartDevice(string instanceId)
        {
            IntPtr set = SetupDiCreateDeviceInfoList(IntPtr.Zero, IntPtr.Zero);
            try
            {
                var data = new SP_DEVINFO_DATA { cbSize = Marshal.SizeOf<SP_DEVINFO_DATA>() };
                var change = new SP_PROPCHANGE_PARAMS
                {
                    ClassInstallHeader = new SP_CLASSINSTALL_HEADER { cbSize = Marshal.SizeOf<SP_CLASSINSTALL_HEADER>(), InstallFunction = DIF_PROPERTYCHANGE },
                    StateChange = DICS_PROPCHANGE,
                    Scope = DICS_FLAG_GLOBAL,
                };
                bool done = SetupDiOpenDeviceInfo(set, instanceId, IntPtr.Zero, 0, ref data)
                    && SetupDiSetClassInstallParams(set, ref data, ref change, Marshal.SizeOf<SP_PROPCHANGE_PARAMS>())
                    && SetupDiCallClassInstaller(DIF_PROPERTYCHANGE, set, ref data);
                if (!done)
                {
                    Trace.TraceWarning($"restart device <{instanceId}> failed: {Marshal.GetLastWin32Error()}");
                }
                return done;
            }
            finally
            {
                SetupDiDestroyDeviceInfoList(set);
            }
        }
    }
}
