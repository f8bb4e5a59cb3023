/*
 * Holds two sets of recording parameters: a region, a work area and a window handle, plus either a
 * screen index or a DPI scale stored as a Point.
 */
using System;
using System.Windows;

namespace Project.Structure.SParameters;

public class RecordParameter
{
    public Rect Rect { get; set; }
    public Rect WorkArea { get; set; }
    public IntPtr Hwnd { get; set; }
    public int ScreenIndex { get; set; }
}
public class NewRecordParameter
{
    public Rect Rect { get; set; }
    public Point DpiScale { get; set; }
    public Rect WorkArea { get; set; }
    public IntPtr Hwnd { get; set; }
}
