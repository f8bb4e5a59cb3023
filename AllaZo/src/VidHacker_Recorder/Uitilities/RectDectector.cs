/*
 * Collects the rectangles and titles of visible, non-minimized top-level windows that belong to
 * other processes. GetRect uses an EnumWindows callback and keeps each window's GetWindowRect
 * bounds. GetRect1 walks the z-order from the top window down and can add both the DWM extended
 * frame bounds and the GetWindowRect bounds for one window. Both build a fresh list of InRECT on
 * each call and keep no state between calls. GetAppName maps a window handle to the product name
 * of its process's executable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using Utilities;
using Utilities.Extensions;
using Utilities.Win32;

namespace VidHacker_Recorder.Uitilities
{
    class RectDectector
    {

        static object _lockInit = new object();
        static RectDectector? _instance;
        private RectDectector()
        {
        }
        public static RectDectector Instance
        {
            get
            {
                // Created lazily once; the inner null check under the lock prevents a second
                // instance when two threads race past the first check.
                if (_instance != null)
                {
                    return _instance;
                }
                lock (_lockInit)
                {
                    if (_instance == null)
                    {
                        _instance = new RectDectector();
                    }
                }
                return _instance;
            }
        }

        public List<InRECT> GetRect()
        {
            List<InRECT> rect = new List<InRECT>();
            int currentPID = Process.GetCurrentProcess().Id;
            // Returning true from the callback continues the enumeration, so every filter below
            // skips one window rather than stopping the walk.
            NativeSharedMethods.EnumWindows(delegate (nint hwnd, nint lParam)
            {
                // A zero return means the thread id lookup failed; such windows are skipped, as
                // are this process's own windows.
                if (NativeSharedMethods.GetWindowThreadProcessId(hwnd, out var processId) == 0 || currentPID == processId) 
                {
                    return true;
                }
                if (NativeSharedMethods.IsIconic(hwnd))
                {
                    return true;
                }
                // Titles longer than 1023 characters are truncated to fit the buffer.
                StringBuilder stringBuilder = new StringBuilder(1024);
                NativeSharedMethods.GetWindowText(hwnd, stringBuilder, stringBuilder.Capacity);
                string windowName = stringBuilder.ToString();
                if (!NativeSharedMethods.IsWindowVisible(hwnd))
                {
                    return true;
                }
                if (NativeSharedMethods.GetWindowHidden(hwnd))
                {
                    return true;
                }
                if (NativeSharedMethods.IsIconic(hwnd))
                {
                    return true;
                }
                Native.RECT lpRect = default;

                // Windows whose rectangle cannot be read are left out.
                if (NativeSharedMethods.GetWindowRect(hwnd, ref lpRect))
                {
                    // A window is dropped only when both sides are under 10 pixels: 5x400 is kept,
                    // 5x8 is not.
                    if (lpRect.Width < 10 && lpRect.Height < 10)
                    {
                        return true;
                    }
                    rect.Add(new InRECT { rECT = lpRect, hwnd = hwnd, Name = windowName });
                }


                Native.RECT lpClinet = default;
                Win32API.GetClientRect(hwnd, out lpClinet);
                
                return true;
            }, IntPtr.Zero);
            return rect;
        }

        public List<InRECT> GetRect1()
        {
            List<InRECT> rect = new List<InRECT>();
            int currentPID = Process.GetCurrentProcess().Id;
            // Starts at the topmost child of the desktop; GetWindow with 2 (GW_HWNDNEXT) steps to
            // the next window below it, so the list comes out in top-to-bottom z-order.
            nint hwnd = NativeSharedMethods.GetTopWindow(NativeSharedMethods.GetDesktopWindow()); 
            while (hwnd != IntPtr.Zero)
            {
                // Unlike in GetRect, a failed process lookup does not skip the window here. The
                // handle must be advanced before continue, or the loop would revisit the same
                // window forever.
                if (NativeSharedMethods.GetWindowThreadProcessId(hwnd, out var processId) != 0 && currentPID == processId)
                {
                    hwnd = NativeSharedMethods.GetWindow(hwnd, 2);
                    continue;
                }

                if (NativeSharedMethods.IsWindowVisible(hwnd) && NativeSharedMethods.GetWindowHidden(hwnd) == false && NativeSharedMethods.IsIconic(hwnd) == false)
                {
                    // Reads the extended style through GWL_EXSTYLE, and the WS_DISABLED bit is
                    // then tested on that value.
                    WindowStyles windowStyles = (WindowStyles)NativeSharedMethods.GetWindowLong(hwnd,(int)WindowLongIndexFlags.GWL_EXSTYLE);

                    Native.RECT lpRect = default;
                    if (!windowStyles.HasFlag(WindowStyles.WS_DISABLED) && NativeSharedMethods.GetWindowRect(hwnd, ref lpRect))
                    {
                        // A window is kept when either side exceeds 10 pixels: 5x400 is kept,
                        // 10x10 is not.
                        if (lpRect.Width > 10 || lpRect.Height > 10)
                        {
                            DWM.MARGINS margins = new DWM.MARGINS();
                            // DWMWA_EXTENDED_FRAME_BOUNDS gives the visible frame rectangle
                            // without the invisible resize borders that GetWindowRect includes;
                            // its four ints are read through MARGINS and reused as left, top,
                            // right and bottom.
                            int nRet = DWM.DwmGetWindowAttribute1(hwnd, NativeSharedMethods.DwmWindowAttribute.DWMWA_EXTENDED_FRAME_BOUNDS, ref margins,
                                Marshal.SizeOf(typeof(DWM.MARGINS)));
                            StringBuilder stringBuilder = new StringBuilder(1024);
                            NativeSharedMethods.GetWindowText(hwnd, stringBuilder, stringBuilder.Capacity);
                            string windowName = stringBuilder.ToString();
                            Console.WriteLine($"Enumtor Window Name :{windowName}");

                            // Untitled windows fall back to the name of the owning process.
                            if (windowName.IsNullOrEmpty())
                            {
                                windowName = NativeSharedMethods.GetProcessByWindowHandle(hwnd).ProcessName;
                            }
                            if (nRet == 0) //获取边框成功
                            {
                                // The frame-bounds entry is added before the GetWindowRect entry,
                                // so one hwnd can appear twice with different bounds.
                                rect.Add(new InRECT { rECT = new Native.RECT(margins.left, margins.top, margins.right, margins.bottom), hwnd = hwnd, Name = windowName });
                            }
                            rect.Add(new InRECT { rECT = lpRect, hwnd = hwnd, Name = windowName });
                        }
                    }
                }
                hwnd = NativeSharedMethods.GetWindow(hwnd, 2);
            }
            return rect;
        }

        public static string GetAppName(IntPtr windowHandle)
        {
            string str = "";

            uint pid = 0;
            // The return value is ignored; if the lookup fails, pid stays 0.
            NativeSharedMethods.GetWindowThreadProcessId(windowHandle, out pid);

            var res=Process.GetProcessById((int)pid);

            // Reading MainModule of another process can throw, for example when access is denied;
            // any exception leaves the result empty.
            try
            {
                if (!string.IsNullOrEmpty(res.MainModule?.FileName))
                {
                    // ProductName can be null when the file's version resource has no product
                    // name, so the method may return null.
                    str = FileVersionInfo.GetVersionInfo(res.MainModule.FileName).ProductName;
                }
            }
            catch (Exception)
            {

            }
            return str;
        }
    }

    /// <summary>
    /// One collected window: its handle, its bounds and a display name that is either its title or
    /// its process name.
    /// </summary>
    class InRECT
    {
        public nint hwnd { get; set; }
        public Native.RECT rECT { get; set; }
        public string Name { get; set; }
    }
}
