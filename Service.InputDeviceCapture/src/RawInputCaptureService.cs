using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Service.InputDeviceCapture
{
    /// <summary>
    /// Counts mouse button presses and shortcut keys (a key pressed while Ctrl, Alt or Win is held)
    /// anywhere on the desktop through Raw Input, from its creation until Clear. A message-only
    /// window on its own thread receives WM_INPUT, so no window of the program needs focus.
    /// </summary>
    public class RawInputCaptureService : IInputCaptureService
    {
        private const int WM_INPUT = 0x00FF, RID_INPUT = 0x10000003, RIDEV_INPUTSINK = 0x100, RIM_TYPEMOUSE = 0, RIM_TYPEKEYBOARD = 1;
        // RI_MOUSE_LEFT/RIGHT/MIDDLE/BUTTON_4/BUTTON_5_BUTTON_DOWN
        private const ushort ButtonDownFlags = 0x0001 | 0x0004 | 0x0010 | 0x0040 | 0x0100;
        private const ushort VK_SHIFT = 0x10, VK_CONTROL = 0x11, VK_MENU = 0x12, VK_LWIN = 0x5B, VK_RWIN = 0x5C;

        [StructLayout(LayoutKind.Sequential)]
        private struct RAWINPUTDEVICE
        {
            public ushort UsagePage;
            public ushort Usage;
            public int Flags;
            public IntPtr Target;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterRawInputDevices(RAWINPUTDEVICE[] devices, int count, int size);

        [DllImport("user32.dll")]
        private static extern int GetRawInputData(IntPtr hRawInput, int command, IntPtr data, ref int size, int headerSize);

        private static readonly int HeaderSize = 8 + 2 * IntPtr.Size;

        private int _clickCount, _shortKeyCount;
        private bool _ctrl, _alt, _win;
        private ushort _downKey;
        private InputWindow _window;

        public RawInputCaptureService()
        {
            var thread = new Thread(() =>
            {
                var window = _window = new InputWindow(this);
                // Generic desktop page: 2 = mouse, 6 = keyboard; INPUTSINK keeps input coming while
                // other programs have the focus.
                var devices = new[]
                {
                    new RAWINPUTDEVICE { UsagePage = 1, Usage = 2, Flags = RIDEV_INPUTSINK, Target = window.Handle },
                    new RAWINPUTDEVICE { UsagePage = 1, Usage = 6, Flags = RIDEV_INPUTSINK, Target = window.Handle },
                };
                if (!RegisterRawInputDevices(devices, devices.Length, Marshal.SizeOf(typeof(RAWINPUTDEVICE))))
                {
                    System.Diagnostics.Trace.TraceWarning($"RegisterRawInputDevices failed: {Marshal.GetLastWin32Error()}");
                    return;
                }
                Application.Run();
            })
            { IsBackground = true, Name = "RawInputCapture" };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public int GetClickCount() => Volatile.Read(ref _clickCount);

        public int GetShortKeyCount() => Volatile.Read(ref _shortKeyCount);

        public void Clear()
        {
            Interlocked.Exchange(ref _clickCount, 0);
            Interlocked.Exchange(ref _shortKeyCount, 0);
        }

        private void OnInput(IntPtr hRawInput)
        {
            int size = 0;
            GetRawInputData(hRawInput, RID_INPUT, IntPtr.Zero, ref size, HeaderSize);
            if (size <= HeaderSize)
            {
                return;
            }
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                if (GetRawInputData(hRawInput, RID_INPUT, buffer, ref size, HeaderSize) != size)
                {
                    return;
                }
                int type = Marshal.ReadInt32(buffer);
                if (type == RIM_TYPEMOUSE)
                {
                    // RAWMOUSE: usFlags, padding, then usButtonFlags at offset 4.
                    if (((ushort)Marshal.ReadInt16(buffer, HeaderSize + 4) & ButtonDownFlags) != 0)
                    {
                        Interlocked.Increment(ref _clickCount);
                    }
                }
                else if (type == RIM_TYPEKEYBOARD)
                {
                    // RAWKEYBOARD: MakeCode, Flags (bit 0 = RI_KEY_BREAK), Reserved, VKey.
                    bool isUp = (Marshal.ReadInt16(buffer, HeaderSize + 2) & 1) != 0;
                    OnKey((ushort)Marshal.ReadInt16(buffer, HeaderSize + 6), isUp);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        private void OnKey(ushort vKey, bool isUp)
        {
            switch (vKey)
            {
                case VK_CONTROL: _ctrl = !isUp; return;
                case VK_MENU: _alt = !isUp; return;
                case VK_LWIN:
                case VK_RWIN: _win = !isUp; return;
                case VK_SHIFT: return;
            }
            if (isUp)
            {
                if (_downKey == vKey)
                {
                    _downKey = 0;
                }
                return;
            }
            // A held key repeats its key-down; only the first press counts.
            if (_downKey != vKey && (_ctrl || _alt || _win))
            {
                Interlocked.Increment(ref _shortKeyCount);
            }
            _downKey = vKey;
        }

        private class InputWindow : NativeWindow
        {
            private readonly RawInputCaptureService _owner;

            public InputWindow(RawInputCaptureService owner)
            {
                _owner = owner;
                // HWND_MESSAGE parent: a message-only window.
                CreateHandle(new CreateParams { Parent = new IntPtr(-3) });
            }

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == WM_INPUT)
                {
                    _owner.OnInput(m.LParam);
                }
                base.WndProc(ref m);
            }
        }
    }
}
