/*
 * Shows WPF windows modally while keeping a shared set of registered native window handles
 * enabled. ShowDialogEX hooks Loaded and Closed before calling ShowDialog, so once the dialog
 * loads every registered handle is re-enabled, and both hooks are removed again on close. Windows
 * join or leave the set through the Add and Remove methods, keyed by their hash code.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using UI.Controls.Controls;
using Utilities.Win32;

namespace VidHacker_Common.Utilities
{
    public static class ShowDialogHelper
    {
        /// <summary>
        /// Static and shared by every dialog. The key is the window's GetHashCode and the value is
        /// the handle to re-enable, with one entry per key.
        /// </summary>
        private static Dictionary<int, nint> AllaZonableHwnds = new Dictionary<int,nint>();

        public static bool? ShowDialogEX(this Window window)
        {
            if (window != null)
            {
                window.Loaded += Window_Loaded;
                window.Closed += Window_Closed;

                return window.ShowDialog();
            }
            // Null is returned only for a null window; otherwise the result is ShowDialog's.
            return null;
        }

        private static void Window_Closed(object sender, EventArgs e)
        {
            if (sender is Window window)
            {
                window.Closed -= Window_Closed;
                window.Loaded -= Window_Loaded;
            }
        }

        private static void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs after the modal dialog has loaded, by which point ShowDialog has disabled the
            // application's other windows, so re-enabling the registered handles here lets those
            // windows take input while the dialog is open.
            foreach (var hwnd in AllaZonableHwnds.Values)
            {
                NativeSharedMethods.EnableWindow(hwnd, true);
            }
        }

        public static void AddHwndToForceEnableList(CustomWindow window)
        {
            // A window that is already listed, or that has a zero handle, is ignored, so repeated
            // calls keep the first handle that was stored.
            if (window != null && window.Handle != IntPtr.Zero && !AllaZonableHwnds.ContainsKey(window.GetHashCode()))
            {
                AllaZonableHwnds.Add(window.GetHashCode(), window.Handle);
            }
        }
        public static void AddHwndToForceEnableList(Window window, nint handle)
        {
            if (window != null && handle != IntPtr.Zero && !AllaZonableHwnds.ContainsKey(window.GetHashCode()))
            {
                AllaZonableHwnds.Add(window.GetHashCode(), handle);
            }
        }

        public static void RemoveHwndFromForceEnableList(Window window)
        {
            if (window != null && AllaZonableHwnds.ContainsKey(window.GetHashCode()))
            {
                AllaZonableHwnds.Remove(window.GetHashCode());
            }
        }
    }
}
