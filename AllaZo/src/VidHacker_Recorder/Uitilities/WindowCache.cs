using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace AllaZo.Uitilities
{
    /// <summary>
    /// Hides the taskbars and the desktop icons while recording when their settings are on, and
    /// shows them again when the recording ends or at the next start after a crash.
    /// </summary>
    public static class WindowCache
    {
        private static readonly List<IntPtr> _hidden = new List<IntPtr>();

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindowEx(IntPtr parent, IntPtr after, string className, string windowName);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        private static IEnumerable<IntPtr> TaskBars()
        {
            foreach (var name in new[] { "Shell_TrayWnd", "Shell_SecondaryTrayWnd" })
            {
                for (var h = FindWindowEx(IntPtr.Zero, IntPtr.Zero, name, null); h != IntPtr.Zero; h = FindWindowEx(IntPtr.Zero, h, name, null))
                {
                    yield return h;
                }
            }
        }

        /// <summary>The icon list of the shell's desktop view, under Progman or a WorkerW.</summary>
        private static IEnumerable<IntPtr> DesktopIcons()
        {
            foreach (var name in new[] { "Progman", "WorkerW" })
            {
                for (var h = FindWindowEx(IntPtr.Zero, IntPtr.Zero, name, null); h != IntPtr.Zero; h = FindWindowEx(IntPtr.Zero, h, name, null))
                {
                    var view = FindWindowEx(h, IntPtr.Zero, "SHELLDLL_DefView", null);
                    var icons = view == IntPtr.Zero ? IntPtr.Zero : FindWindowEx(view, IntPtr.Zero, "SysListView32", null);
                    if (icons != IntPtr.Zero)
                    {
                        yield return icons;
                    }
                }
            }
        }

        public static void HideTaskBar() => Hide(TaskBars());

        public static void HideDesktopIcons() => Hide(DesktopIcons());

        private static void Hide(IEnumerable<IntPtr> windows)
        {
            lock (_hidden)
            {
                foreach (var h in windows)
                {
                    if (IsWindowVisible(h) && ShowWindow(h, 0))
                    {
                        _hidden.Add(h);
                    }
                }
            }
        }

        public static void ResetDesktop()
        {
            lock (_hidden)
            {
                _hidden.ForEach(h => ShowWindow(h, 5));
                _hidden.Clear();
            }
        }

        public static void ShowAllTaskBar()
        {
            foreach (var h in TaskBars())
            {
                ShowWindow(h, 5);
            }
        }
    }
}
