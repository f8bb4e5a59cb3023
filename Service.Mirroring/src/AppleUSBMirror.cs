/*
 * Wraps the native Apple USB mirroring library behind a lazily created singleton. Init builds a
 * CallBackMsg whose delegates let native code ask for a window handle and for fixed decode,
 * display, render, rotation and record values, and push state codes and screen sizes back as .NET
 * events. ConnectAsync and DisconnectAsync wait the given delay on a pool thread, then run Connect
 * or Disconnect under one shared lock. Connect initialises the library on its first success, using
 * the callbacks and log path that Init stored, so Init should run first. A static helper runs a
 * driver check through cmd.exe.
 */
using Core.MD.Render.API.iOS;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Service.Mirroring
{
    public class AppleUSBMirror
    {
        private static AppleUSBMirror _instance;
        /// <summary>
        /// Guards only the first creation in Instance; once _instance is set, reads skip the lock.
        /// </summary>
        private static object _lockInit = new object();

        /// <summary>
        /// Last state passed on by OnReportMsg, so a repeated code is dropped; -999 makes a first
        /// report differ unless the native side sends that same value.
        /// </summary>
        private STATE_CODE lastState = (STATE_CODE)(-999);
        /// <summary>
        /// Holds the delegates handed to USB.Init; keeping them in a field keeps them reachable
        /// while native code may call them.
        /// </summary>
        private CallBackMsg _callBackMsg;
        string _logPath;
        /// <summary>
        /// Serialises Connect and Disconnect so initialisation and the connected flag change one
        /// caller at a time.
        /// </summary>
        private object _lockConnect = new object();

        /// <summary>
        /// Raised for each new state code and for the waiting state at the start of Connect; having
        /// no subscriber is allowed.
        /// </summary>
        public event Action<STATE_CODE> EventAppleUSBConnectingMessage;
        /// <summary>
        /// Unlike the event above, OnReportMsg waits until this delegate is assigned before
        /// forwarding a state.
        /// </summary>
        public Action<STATE_CODE> EventAppleUSBConnectMessage;
        /// <summary>
        /// Supplies the render window handle to the native side; OnGetHwnd polls until it is
        /// assigned.
        /// </summary>
        public Func<IntPtr> EventAppleUSBGetWindowHandle;
        public Action<bool, int, int> EventAppleUSBMirrorSizeChanged;
        /// <summary>
        /// Set once USB.Init and SetLogPath return without throwing; InitConnection then skips all
        /// later initialisation.
        /// </summary>
        private bool _isUSBInited;

        private AppleUSBMirror()
        {
        }

        /// <summary>
        /// Double-checked lock: the outer null test avoids locking on every read, the inner one
        /// stops two threads that both saw null from creating two instances.
        /// </summary>
        public static AppleUSBMirror Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new AppleUSBMirror();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Only wires the callbacks and stores the log path; the native library is initialised on
        /// the first Connect, so a later Init has no effect once that succeeded.
        /// </summary>
        public void Init(string logPath)
        {
            try
            {
                _callBackMsg = new CallBackMsg();
                _callBackMsg.m_CallBackGetHwnd = OnGetHwnd;
                _callBackMsg.m_CallBackReportMsg = OnReportMsg;
                _callBackMsg.m_CallBackWndState = OnWndStateChanged;
                _callBackMsg.m_CallBackGetDecodeMode = OnGetDecodeMode;
                _callBackMsg.m_CallBackGetDisplayMode = OnGetDisplayMode;
                _callBackMsg.m_CallBackGetRenderMode = OnGetRenderMode;
                _callBackMsg.m_CallBackGetRotateAngle = OnGetRotateAngle;
                _callBackMsg.m_CallBackGetRecordStatus = OnGetRecordStatus;

                _logPath = logPath;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("ios usb mirroring exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Blocks the native calling thread in 10 ms steps until a handle supplier is assigned,
        /// returning IntPtr.Zero if MirroringCenter marks the connect as canceled.
        /// </summary>
        private IntPtr OnGetHwnd(ulong id)
        {
            while (EventAppleUSBGetWindowHandle == null)
            {
                Thread.Sleep(10);

                if (MirroringCenter.Instance.IsAppleUSBConnectCanceled)
                {
                    return IntPtr.Zero;
                }
            }

            return EventAppleUSBGetWindowHandle();
        }

        private int OnReportMsg(int code)
        {
            // Turns the raw number into its STATE_CODE by looking up the enum member's name and
            // parsing that name back.
            STATE_CODE status = (STATE_CODE)Enum.Parse(typeof(STATE_CODE), typeof(STATE_CODE).GetEnumName(code));
            // Only changes are forwarded: native reports 5, 5, 7 reach the handlers as 5 and 7.
            if (status != lastState)
            {
                Console.WriteLine($"conenct code: {status}");
                lastState = status;

                // Waits for a handler so early reports are not lost; a cancel ends the wait and
                // drops this state, though lastState already holds it.
                while (this.EventAppleUSBConnectMessage == null)
                {
                    Thread.Sleep(10);

                    if (MirroringCenter.Instance.IsAppleUSBConnectCanceled)
                    {
                        return 0;
                    }
                }

                // The optional event fires before the required delegate.
                EventAppleUSBConnectingMessage?.Invoke(status);
                EventAppleUSBConnectMessage(status);
            }
            return 0;
        }

        private int OnWndStateChanged(ref WindowStatus window)
        {
            // Sizes with zero or negative width or height are not passed on.
            if (window.iScreenW <= 0 || window.iScreenH <= 0)
            {
                return 0;
            }

            // Only iIPad equal to 1 is passed as true.
            EventAppleUSBMirrorSizeChanged?.Invoke(window.iIPad == 1, window.iScreenW, window.iScreenH);
            return 0;
        }

        /// <summary>
        /// These mode queries each return a fixed constant to the native side on every call.
        /// </summary>
        private int OnGetDecodeMode()
        {
            return 0;
        }

        private int OnGetDisplayMode()
        {
            return 1;
        }

        private int OnGetRenderMode()
        {
            return 3;
        }

        private int OnGetRotateAngle()
        {
            return 0;
        }

        private static int OnGetRecordStatus()
        {
            return 0;
        }
        /// <summary>
        /// Set only after USB.Connect returns without throwing and cleared by Disconnect; both
        /// methods read it before and again inside the lock.
        /// </summary>
        private bool _isAppleUSBConnected;
        /// <summary>
        /// Runs under _lockConnect from Connect. The results of USB.Init and SetLogPath are logged
        /// but not checked, so only an exception leaves the flag false and makes the next Connect
        /// try again.
        /// </summary>
        private void InitConnection()
        {
            if (_isUSBInited)
            {
                return;
            }

            try
            {
                int init = USB.Init(_callBackMsg);
                Trace.TraceInformation($"init connection result: {init}");

                int logPath = USB.SetLogPath(_logPath);

                _isUSBInited = true;
                Trace.TraceInformation("usb inited");
            }
            catch (Exception ex)
            {
                _isUSBInited = false;
                Trace.TraceWarning("init usb connection failed: " + ex.Message);
            }
        }

        /// <summary>
        /// The delay and the native connect run on a pool thread, so the caller is not blocked; the
        /// task completes after Connect returns.
        /// </summary>
        public async Task ConnectAsync(int delayTime)
        {
            await Task.Run(async () =>
            {
                await Task.Delay(delayTime);
                Connect();
            });
        }

        private void Connect()
        {
            // Fast path without the lock; the flag is checked again inside it because another
            // thread may have connected meanwhile.
            if (_isAppleUSBConnected)
            {
                return;
            }

            lock (_lockConnect)
            {
                InitConnection();

                // Stops if initialisation failed or a concurrent caller connected while this one
                // waited for the lock.
                if (!_isUSBInited || _isAppleUSBConnected)
                {
                    return;
                }

                try
                {
                    Trace.TraceInformation("connect apple usb device");
                    EventAppleUSBConnectingMessage?.Invoke(STATE_CODE.REPORT_MSG_CODE_WAITING);
                    USB.Connect();
                    // On an exception the flag stays false, so a later call retries.
                    _isAppleUSBConnected = true;
                    Trace.TraceInformation("apple usb device connected");
                }
                catch (Exception ex)
                {
                    _isAppleUSBConnected = false;
                    Trace.TraceWarning("connect apple device failed: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Only a native result of exactly 1 makes this return true.
        /// </summary>
        public bool IsDeviceTrusted()
        {
            int retVoid = 0;
            retVoid = USB.GetTrustState();
            Trace.TraceInformation($"check apple device is trusted: {retVoid == 1}");

            return retVoid == 1;
        }

        public async Task DisconnectAsync(int delayTime)
        {
            await Task.Run(async () =>
            {
                await Task.Delay(delayTime);
                Disconnect();
            });
        }

        private void Disconnect()
        {
            if (!_isAppleUSBConnected)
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
                    Trace.TraceInformation("disconnect apple usb device");
                    USB.Disconnect();
                    Trace.TraceInformation("apple usb device disconnected");
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("disconnect apple device failed: " + ex.Message);
                }
                // Cleared even if USB.Disconnect throws, so a later Connect can still run.
                _isAppleUSBConnected = false;
            }
        }

        /// <summary>
        /// Runs driver.exe with argument c from the application folder and checks the combined
        /// stdout and stderr for the text Has driver.
        /// </summary>
        public bool IsHasAppleDriver()
        {
            var devicePath = ExecuteCmd("driver.exe c");
            return devicePath.Contains("Has driver");
        }

        /// <summary>
        /// Starts cmd.exe in the application's base directory with all three pipes redirected,
        /// types the command plus &amp;exit so the shell ends when it finishes, and returns stdout
        /// followed by stderr.
        /// </summary>
        public static string ExecuteCmd(string cmd)
        {
            Process p = new Process();
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            p.Start();
            p.StandardInput.WriteLine(cmd + "&exit");
            p.StandardInput.AutoFlush = true;
            var errTask = p.StandardError.ReadToEndAsync();
            var result = p.StandardOutput.ReadToEnd();
            // Only output shorter than 400 characters is traced.
            if (result.Length < 400)
            {
                Trace.TraceInformation("check has apple driver:" + result);
            }
            // Stderr is read concurrently with stdout, so neither pipe can fill and block the
            // command.
            var err = errTask.Result;
            if (!string.IsNullOrEmpty(err))
            {
                Trace.TraceInformation("check has apple driver error:" + err);
            }
            // Waiting comes after both streams are read to the end, which happens once the shell
            // closes them.
            p.WaitForExit();
            p.Close();
            return result + err;
        }
    }
}
