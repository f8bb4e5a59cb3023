/*
 * Runs the adb command-line tool to find, check, pair and connect Android devices, and reads every
 * answer by parsing the tool's text output. Every command goes through ExecuteCmd, which creates a
 * new ADBServer for each call. ConnectAdbDevice is the main path: it raises a connecting event,
 * polls the device list through DeviceExist, reads the version and name, then sets IsConnected and
 * raises the connected event. It checks the device's IsCancled flag between steps, so a cancel
 * stops the flow before the connected event. The Wi-Fi pairing and connect methods check the
 * host:port and pairing code before putting them into a command line.
 */
using Core.Connection.Android.Brand;
using Core.Connection.Android.Enums;
using Core.Connection.Android.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading;

namespace Core.Connection.Android.Connnect
{
    public class ConnectService
    {
        /// <summary>
        /// Timeout passed to ExecuteCmd for adb connect commands; it is shorter than ExecuteCmd's
        /// default of 30.
        /// </summary>
        private const int TimeOut = 10;
        private BrandTool brandTool;
        private Dictionary<string, object> tcpipDevice = new Dictionary<string, object>();

        public ConnectService()
        {
            brandTool = new BrandTool();
            // Runs adb version once during construction and discards the output.
            _ = ExecuteCmd("adb version", true, timeout: 30);
        }

        /// <summary>
        /// Packs the error type and the device serial into the model that
        /// DeviceConnection.OnDeviceConnectFailed receives.
        /// </summary>
        private ConnectErrorModel GetConnectErrorModel(AdbDevice device, ConnectErrorType errorType)
        {
            switch (errorType)
            {
                case ConnectErrorType.OpenUSBDebug:
                case ConnectErrorType.USBUnauthorized:

                    break;
            }

            ConnectErrorModel errorModel = new ConnectErrorModel
            {
                connectErrorType = errorType,
                SerialNumber = device.SerialNumber
            };
            return errorModel;
        }

        /// <summary>
        /// DeviceExist may replace device.SerialNumber with the spelling adb prints, so the version
        /// and name lookup below uses that spelling. Unauthorized and offline devices get their
        /// failure event inside DeviceExist, which leaves only a log line here.
        /// </summary>
        public void ConnectAdbDevice(AdbDevice device, int retryCheckAdb = 3)
        {
            if (device.IsCancled)
            {
                return;
            }

            DeviceConnection.OnRaiseDeviceConnecting(device);

            bool adbExist = DeviceExist(device);

            if (device.IsCancled)
            {
                return;
            }

            if (adbExist)
            {
                GetDeviceVersionAndName(device.SerialNumber, out string version, out string name);
                device.Version = version;
                device.DeviceName = name;
                if (device.IsCancled)
                {
                    return;
                }

                // IsConnected is set before the event is raised, so handlers already see the
                // connected state.
                device.IsConnected = true;
                DeviceConnection.OnDeviceConnected(device);
            }
            else
            {
                System.Diagnostics.Trace.TraceWarning("device is offline.");
            }
        }

        /// <param name="serialNumber"></param>
        private void RemoveAllTcpForward(string serialNumber)
        {
            string result = ExecuteCmd($"adb -s {serialNumber} forward --remove-all");
        }

        /// <summary>
        /// Queries WMI for every Plug and Play entity and returns true at the first one with id
        /// VID_12D1 whose caption contains "ADB Interface" or, failing that, whose description
        /// contains "ADB". Returns false when no entity qualifies.
        /// </summary>
        public bool ExistHuaweiAdb()
        {
            using var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity");
            foreach (var obj in searcher.Get())
            {
                #region PNPDeviceID first line

                // An entity without a PNPDeviceID value throws here.
                var usbStr = obj["PNPDeviceID"]!.ToString();

                string vid = string.Empty;
                // The class [0-9|A-Z] accepts digits, uppercase letters and '|', and only the
                // first match counts, so "USB\VID_12D1&PID_..." gives "VID_12D1". The comparison
                // below is exact, so a lowercase id never matches.
                var match = Regex.Match(usbStr, "VID_[0-9|A-Z]{4}");
                if (match.Success)
                {
                    vid = match.Value;
                }

                if (vid == "VID_12D1")
                {
                    #region caption judge ADB
                    var caption = obj["Caption"]?.ToString();
                    if (!(caption?.Contains("ADB Interface") ?? false))
                    {

                        var Description = obj["Description"]?.ToString();
                        if (!(Description?.Contains("ADB") ?? false))
                        {
                            continue;
                        }
                    }
                    #endregion

                    return true;
                }
                #endregion
            }
            return false;
        }

        /// <summary>
        /// Returns 1 when the device is unauthorized, 2 when it is offline, 3 for any other listed state, 0 when it is not listed.
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <param name="vid"></param>
        public int CheckDeviceConnectStatus(string serialNumber, string vid)
        {
            // The test is a case-insensitive substring search, so the first listed line that
            // contains the serial decides the result.
            string result_devices = ExecuteCmd($"adb devices", false);

            if (result_devices.ToLower().Contains(serialNumber.ToLower()))
            {
                // Splitting on '\r' leaves a leading '\n' on later lines. This does no harm,
                // because the serial test is a substring search and the state is trimmed.
                var lines = result_devices.Split('\r');

                foreach (var line in lines)
                {
                    if (line.ToLower().Contains(serialNumber.ToLower()))
                    {
                        // The state is the second tab-separated column of an adb devices line,
                        // such as "device", "unauthorized" or "offline".
                        string adbDeviceState = line.Split('\t')[1].ToString().Trim();

                        if (adbDeviceState == "unauthorized")
                        {
                            return 1;
                        }
                        else if (adbDeviceState == "offline")
                        {
                            return 2;
                        }
                        else
                        {
                            return 3;
                        }
                    }
                }
            }

            return 0;
        }

        /// <param name="ipport">stand for ip port</param>
        public int PairDeviceByIPCode(string ipport, string code)
        {
            // Both values are concatenated into the command line, so only a host:port and a code
            // made of letters and digits get through; anything else returns 0 without running adb.
            // Success (1) requires adb to print "successfully paired to".
            if (!IsHostPort(ipport) || !IsPairingCode(code))
            {
                return 0;
            }

            string command = $"adb pair " + ipport + " " + code;
            string result = ExecuteCmd(command);
            if (result.ToLower().Contains("successfully paired to"))
            {
                return 1;
            }
            return 0;
        }

        /// <param name="ipport">stand for ip port</param>
        public int ConnectDeviceByIP(string ipport)
        {
            if (!IsHostPort(ipport))
            {
                return 0;
            }

            string command = $"adb connect " + ipport;
            // Uses the shorter TimeOut instead of the default of 30.
            string result = ExecuteCmd(command, true, TimeOut);
            // Success means adb reports it connected to the address; error text that only repeats
            // the address does not count.
            if (result.ToLower().Contains("connected to") && result.ToLower().Contains(ipport.ToLower()))
            {
                return 1;
            }
            return 0;
        }

        private static bool IsHostPort(string ipport)
        {
            if (string.IsNullOrEmpty(ipport) || ipport.StartsWith("-"))
            {
                return false;
            }

            if (Uri.CheckHostName(ipport) != UriHostNameType.Unknown)
            {
                return true;
            }

            int sep = ipport.LastIndexOf(':');
            if (sep <= 0)
            {
                return false;
            }

            string host = ipport.Substring(0, sep);
            return Uri.CheckHostName(host) != UriHostNameType.Unknown
                && ushort.TryParse(ipport.Substring(sep + 1), NumberStyles.None, CultureInfo.InvariantCulture, out _);
        }

        /// <summary>
        /// Null counts as valid and leaves no code in the pair command, and an empty string also
        /// passes. Otherwise every character must pass char.IsLetterOrDigit, which also accepts
        /// non-ASCII letters.
        /// </summary>
        private static bool IsPairingCode(string code)
        {
            if (code == null)
            {
                return true;
            }

            foreach (char c in code)
            {
                if (!char.IsLetterOrDigit(c))
                {
                    return false;
                }
            }
            return true;
        }

        /// <param name="device"></param>
        private bool DeviceExist(AdbDevice device)
        {
            // Polls adb devices until the serial appears, one second apart. Once the serial is
            // found, the method stops at the first line containing it: an unauthorized or offline
            // state raises a failure event and returns false, and any other state returns true.
            bool result = false;

            int count = 3;
            string serialNumber;
            while (true)
            {
                if (device.IsCancled)
                {
                    return false;
                }

                serialNumber = device.SerialNumber.ToLower();

                result = false;

                string list = ListADBDevice();

                if (device.IsCancled)
                {
                    return false;
                }

                if (list.ToLower().Contains(serialNumber))
                {
                    #region unauthorized
                    var lines = list.Split('\r');

                    foreach (var line in lines)
                    {
                        if (line.ToLower().Contains(serialNumber.ToLower()))
                        {
                            System.Diagnostics.Trace.TraceInformation("DeviceExist adb devices: " + line);

                            string preSN = line.Split('\t')[0].ToString().Trim();

                            // The first column replaces the caller's serial, so later -s commands
                            // use adb's exact spelling.
                            device.SerialNumber = preSN;

                            string adbDeviceState = line.Split('\t')[1].ToString().Trim();

                            if (adbDeviceState == "unauthorized")
                            {
                                DeviceConnection.OnDeviceConnectFailed(GetConnectErrorModel(device, ConnectErrorType.USBUnauthorized));
                                break;
                            }
                            else if (adbDeviceState == "offline")
                            {
                                DeviceConnection.OnDeviceConnectFailed(GetConnectErrorModel(device, ConnectErrorType.Offline));
                                break;
                            }
                            result = true;
                            break;
                        }
                    }

                    #endregion
                    // Leaves the poll on any sighting of the serial, even with a failed state, so
                    // retries only cover a device that is not yet listed.
                    break;
                }


                // Count starts at 3, so this test fails for 3, 2 and 1 and passes at 0. A missing
                // device is therefore listed four times, with three one-second sleeps in between.
                if (count-- <= 0)
                {
                    break;
                }

                Thread.Sleep(1000);
            }

            return result;
        }

        internal string ListADBDevice()
        {
            return ExecuteCmd("adb devices");
        }

        /// <summary>
        /// The -l flag makes adb add extra device attributes to each line.
        /// </summary>
        internal string ListADBWiFiDevice()
        {
            return ExecuteCmd($"adb devices -l");
        }

        /// <param name="number"></param>
        /// <param name="version"></param>
        /// <param name="name"></param>
        internal void GetDeviceVersionAndName(string number, out string version, out string name)
        {

            version = "";
            name = "";

            // One shell call echoes two tagged lines: V= with the Android release from getprop,
            // and N= with the global device_name setting. The tags let the parser pick each value
            // out wherever it appears and ignore other lines. Each output stays empty when its tag
            // is missing.
            string cmd = "adb -s " + number + " shell \"echo V=$(getprop ro.build.version.release); echo N=$(settings get global device_name)\"";

            string result = ExecuteCmd(cmd);
            foreach (var line in result.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.StartsWith("V="))
                {
                    version = line.Substring(2).Trim();
                }
                else if (line.StartsWith("N="))
                {
                    name = line.Substring(2).Trim();
                }
            }

            // A name containing adb error text is treated as no name.
            if (name.Contains("device offline") || name.Contains("not found") || name.Contains("error"))
            {  name = ""; }
        }

        /// <param name="number"></param>
        internal string GetDeviceIP(string number)
        {
            // Reads the ip addr output line by line. A line starting with digits is an interface
            // header such as "3: wlan0: ...", and it decides whether the following lines belong to
            // a wlan interface. The first inet line under such a header yields the first match of
            // four 1-3 digit groups; if there is none, "" is returned.
            string ip = "";

            bool validWlan = false;
            // Splits on CRLF or bare line feeds, so the output is read line by line either way.
            foreach (var item in ExecuteCmd("adb -s " + number + " shell ip addr").Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None))
            {
                if (Regex.IsMatch(item, "^[0-9]{1,3}"))
                {
                    validWlan = item.Contains("wlan");
                }

                if (validWlan && item.TrimStart().Contains("inet"))
                {
                    var match = Regex.Matches(item, "[0-9]{1,3}.[0-9]{1,3}.[0-9]{1,3}.[0-9]{1,3}");

                    if (match.Count > 0)
                    {
                        ip = match[0].Value;

                        break;
                    }
                }
            }
            return ip;
        }

        internal bool IsWiFiDeviceCanConnected(string number, string ip, string port)
        {
            // Checks ip:port the same way as the public connect methods and returns false on
            // failure. Otherwise success means the adb output contains "connected to".
            string ipport = ip + ":" + port;
            if (!IsHostPort(ipport))
            {
                System.Diagnostics.Trace.TraceInformation("connect to <" + ipport + "> failed");
                return false;
            }
            bool isConnected = ExecuteCmd($"adb -s " + number + " connect " + ipport, true, TimeOut).Contains("connected to");

            if (!isConnected)
            {
                System.Diagnostics.Trace.TraceInformation("connect to <" + ipport + "> failed");
            }
            return isConnected;
        }

        private bool DeviceIsConnected(AdbDevice device)
        {
            if (device.IsCancled)
            {
                return false;
            }

            bool isConnected = false;
            // Asks adb get-state for the lowercased serial. A "device" line marks success. A
            // not-found error switches to the serial as stored on the device for the next try. An
            // unauthorized error raises a failure event and, if a handler returns true, the method
            // calls itself to check again. Without success the loop runs at most two rounds: the
            // first failure clears reTry and the second one exits.
            string preSN = device.SerialNumber.ToLower();

            //When Authorize USB Debug–Transfer mode failed, need give more try the re-connect this device

            bool reTry = true;

            do
            {
                string result = ExecuteCmd($"adb -s {preSN} get-state");

                System.Diagnostics.Trace.TraceWarning("Device Check Connected CMD Line :<" + result + ">");

                if (device.IsCancled)
                {
                    return false;
                }

                string[] arr = result.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var item in arr)
                {
                    if (item == "device")
                    {
                        device.SerialNumber = preSN;
                        isConnected = true;
                    }
                    else if (item.ToLower().StartsWith("error:"))
                    {
                        if (item.Contains("not found"))
                        {
                            preSN = device.SerialNumber;
                        }
                        else if (item.Contains("unauthorized") && DeviceConnection.OnDeviceConnectFailed(GetConnectErrorModel(device, ConnectErrorType.USBUnauthorized)))
                        {
                            DeviceIsConnected(device);
                        }
                    }
                }

                if (!isConnected)
                {
                    if (!reTry)
                    {
                        break;
                    }

                    reTry = false;
                }
            } while (!isConnected);

            if (!isConnected)
            {
                System.Diagnostics.Trace.TraceWarning("Device Check Connected Error :SN:<" + device.SerialNumber + ">");
            }
            return isConnected;
        }

        /// <summary>
        /// Creates a new ADBServer on every call and passes the command, the logging flag and the
        /// timeout through to it.
        /// </summary>
        public string ExecuteCmd(string cmd, bool writeLog = true, int timeout = 30)
        {
            ADBServer aDBServer = new ADBServer();
            return aDBServer.ExcuteWidthResult(cmd, writeLog, timeout);
        }
    }

}
