/*
 * Wraps an asynchronous object callback, and a window handle passed when a window opens.
 */
using System;

namespace Project.Structure.SParameters;

public struct WindowCallback
{
    public Action<object> AsyncCallback { get; set; }
}

public class WindowOpenArgs
{
    public IntPtr Hwnd { get; set; }
}
