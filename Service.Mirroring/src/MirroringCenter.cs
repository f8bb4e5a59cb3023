/*
 * Singleton that starts the mirroring services and passes connect and disconnect requests to the
 * Android and Apple connection objects. InitService subscribes to the connection EventCenter, then
 * on a named background thread adds a firewall rule for the running executable when none exists
 * and initialises the Android connection, reporting failure through EventInitError. Apple USB
 * initialisation runs meanwhile on the calling thread. The handlers pass close and connect
 * requests to ConnectCenter and re-raise connect failures. AppleUSBMirror reads
 * IsAppleUSBConnectCanceled to end its waits for handlers.
 */
using System;
using Core.MirroringConnection;
using Core.MD.Render.API.iOS;
using Core.MirroringConnection.Connection;
using System.IO;
using Service.Mirroring.Model;
using System.Diagnostics;
using Core.MD.Transit;
using Core.MD.Transit.Model;
using Utilities;

namespace Service.Mirroring
{
    public class MirroringCenter
    {
        private static MirroringCenter _instance;
        private static object _lockInit = new object();

        CallBackMsg msg;
        IOSMirrorModel IOSMirrorModel;

        /// <summary>
        /// Read by AppleUSBMirror's OnGetHwnd and OnReportMsg to stop waiting; nothing in this
        /// class sets or resets it.
        /// </summary>
        public bool IsAppleUSBConnectCanceled { get; set; }

        /// <summary>
        /// InitService ignores the bool the handler returns.
        /// </summary>
        public Func<WiFiMirroringError, bool> EventInitError;
        public event Action EventConnectFailed;

        STATE_CODE lastState = (STATE_CODE)(-999);
        private bool _isAppleUSBConnected;
        private bool _isUSBInited;
        private object _lockConnect = new object();
        private object _lockUSB = new object();

        private MirroringCenter()
        {
        }

        public static MirroringCenter Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new MirroringCenter();
                        }
                    }
                }
                return _instance;
            }
        }

        public void InitService()
        {
            // Subscribed with += on each call, so calling InitService twice attaches each handler
            // twice.
            Core.MirroringConnection.EventCenter.Instance.EventConnectionClosed += Instance_EventConnectionClosed;
            Core.MirroringConnection.EventCenter.Instance.EventRequestConnect += Instance_EventRequestConnect;
            Core.MirroringConnection.EventCenter.Instance.EventConnectFailed += Instance_EventConnectFailed;

            new System.Threading.Thread(() =>
            {
                // The firewall rule is checked and added for this path: base directory plus the
                // app domain's friendly name.
                string selfPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppDomain.CurrentDomain.FriendlyName);
                Trace.TraceInformation($"check firewall rule of <{selfPath}>");
                if (!FirewallTool.Instance.IsRuleAvailable(selfPath))
                {
                    Trace.TraceInformation("add new firewall rule");
                    FirewallTool.Instance.AddRule(selfPath);
                }

                // An Android init failure is logged and reported as AndroidUSB, so the thread ends
                // without an unhandled exception.
                try
                {
                    Trace.TraceInformation("init android usb");
                    AndroidScrcpyConnection.Instance.Init();
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Init android usb service exception: " + ex.Message);
                    this.EventInitError?.Invoke(WiFiMirroringError.AndroidUSB);
                }
            })
            { Name = "InitService" }.Start();

            // Runs on the calling thread while the background thread above is still working.
            InitAppleUSB();
        }

        private void Instance_EventConnectFailed()
        {
            this.EventConnectFailed?.Invoke();
        }

        private void Instance_EventConnectionClosed(string obj)
        {
            ConnectCenter.Instance.CloseConnection(obj);
        }

        public void ConnectAndroidUSB(string serialNumber)
        {
            // Selects the device by serial number and clears IPport before the USB connect.
            AndroidScrcpyConnection.Instance.DeviceNumber = serialNumber;
            AndroidScrcpyConnection.Instance.IPport = "";
            AndroidScrcpyConnection.Instance.Connect(ConnectFromType.USB);
        }

        public void DisconnectAll()
        {
            AndroidScrcpyConnection.Instance.StopConnect();
            AppleUSBConnection.Instance.StopConnectAll();
        }

        public void DisconnectAndroid()
        {
            AndroidScrcpyConnection.Instance.StopConnect();
        }

        public void DisconnectApple(string uUID, out bool success)
        {
            AppleUSBConnection.Instance.StopConnect(uUID, out success);
        }

        /// <summary>
        /// Always returns true without checking anything.
        /// </summary>
        public bool CheckAudioDriver()
        {
            return true;
        }

        private bool Instance_EventRequestConnect(string arg)
        {
            return ConnectCenter.Instance.RequestConnect(arg);
        }

        public void InitAppleUSB()
        {
            AppleUSBConnection.Instance.Init();
            // Set without checking a result; an exception from Init propagates before this line.
            _isUSBInited = true;
        }

        public void ConnectAppleUSB(string uuid, int vid, int pid)
        {
            // The flag is set only after Connect returns, so an exception leaves it unchanged.
            AppleUSBConnection.Instance.Connect(uuid, vid, pid);
            lock (_lockConnect)
            {
                _isAppleUSBConnected = true;
            }
        }

        public void DisconnectAppleUSB()
        {
            // Returns unless both flags are set; the connected flag is checked again under the
            // lock in case another thread disconnected.
            if (!_isAppleUSBConnected || !_isUSBInited)
            {
                return;
            }

            lock (_lockConnect)
            {
                if (!_isAppleUSBConnected)
                {
                    return;
                }

                try
                {
                    // Calls the native USB layer directly, and the flag below is cleared even if
                    // this throws.
                    USB.Disconnect();
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("ios usb disconnect exception: " + ex.Message);
                }
                _isAppleUSBConnected = false;
            }
            Trace.TraceInformation("disconnect device");
        }
    }
}
