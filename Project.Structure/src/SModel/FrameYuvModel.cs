/*
 * Describes a decoded video frame with a packed buffer, separate Y, U and V plane pointers and
 * their pitches, a sample time and a progress value. IsGpuDirect is true exactly when GpuFrame is
 * non-zero.
 */
using System;

namespace Project.Structure.SModel;

public class FrameYuvModel
{
    public IntPtr Buffer { get; set; }
    public int Stride { get; set; }
    public int Length { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public ulong SampleTime { get; set; }
    public float Progress { get; set; }
    public IntPtr Yplane { get; set; }
    public int Ypitch { get; set; }
    public IntPtr Uplane { get; set; }

    public int Upitch { get; set; }
    public IntPtr Vplane { get; set; }

    public int Vpitch { get; set; }

    public IntPtr Tag { get; set; }

    public bool IsRGBColor { get; set; }

    public IntPtr GpuFrame { get; set; }

    public bool IsGpuDirect => GpuFrame != IntPtr.Zero;
}
