/*
 * Tells whether code runs in a designer and reads or raises the process's DPI awareness.
 * GetDpiAwereness picks an API by Windows version, and TrySetPerMonitorDpiAware uses its answer to
 * decide whether to request per-monitor awareness.
 */
using System;
using System.ComponentModel;
using System.Windows;

using Utilities.Win32;

namespace UI.Controls.Utilities
{
    public static class ModernUIHelper
    {
        /// <summary>
        /// 获取是否是设计时
        /// </summary>
        private static bool? isInDesignMode;

        /// <summary>
        /// 是否是设计时
        /// </summary>
        public static bool IsInDesignMode
        {
            get
            {
                if (!isInDesignMode.HasValue)
                {
                    // Read once from a new DependencyObject, then cached for the life of the
                    // process.
                    isInDesignMode = DesignerProperties.GetIsInDesignMode(new DependencyObject());
                }
                return isInDesignMode.Value;
            }
        }

      
        /// <summary>
        /// On 8.1 and later, asks for the current process's level and throws Win32Exception on a
        /// failing HRESULT. Vista to 8 maps the boolean check to system-aware or unaware, and
        /// earlier versions report system-aware.
        /// </summary>
        public static NativeSharedMethods.PROCESS_DPI_AWARENESS GetDpiAwereness()
        {
            NativeSharedMethods.PROCESS_DPI_AWARENESS level;
            if (OSVersionHelper.IsWindows8Point1OrGreater)
            {
                int hresult = NativeSharedMethods.GetProcessDpiAwareness(IntPtr.Zero, out level);
                if (hresult != 0)
                    throw new Win32Exception(hresult);
                return level;
            }
            else
            {
                if (OSVersionHelper.IsWindowsVistaOrGreater)
                {
                    if (NativeSharedMethods.IsProcessDPIAware())
                        return NativeSharedMethods.PROCESS_DPI_AWARENESS.PROCESS_SYSTEM_DPI_AWARE;
                    else
                        return NativeSharedMethods.PROCESS_DPI_AWARENESS.PROCESS_DPI_UNAWARE;
                }
                else
                {
                    return NativeSharedMethods.PROCESS_DPI_AWARENESS.PROCESS_SYSTEM_DPI_AWARE;
                }
            }
        }

        /// <summary>
        /// Only an unaware process is changed; one already system-aware returns false, one already
        /// per-monitor returns true. May throw through GetDpiAwereness.
        /// </summary>
        public static bool TrySetPerMonitorDpiAware()
        {
            var awareness = GetDpiAwereness();
            if (awareness == NativeSharedMethods.PROCESS_DPI_AWARENESS.PROCESS_DPI_UNAWARE)
            {
                if (OSVersionHelper.IsWindows8Point1OrGreater)
                    return NativeSharedMethods.SetProcessDpiAwareness(NativeSharedMethods.PROCESS_DPI_AWARENESS.PROCESS_PER_MONITOR_DPI_AWARE) == 0;
                else
                    return NativeSharedMethods.SetProcessDPIAware() != 0;
            }
            else
            {
                return awareness == NativeSharedMethods.PROCESS_DPI_AWARENESS.PROCESS_PER_MONITOR_DPI_AWARE;
            }
        }


    }
}
