using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace NamePipe.Core.IPC;

/// <summary>
/// PCI vendor ids of the GPUs whose hardware encoders are used.
/// </summary>
public enum EncoderVendorID
{
    None = 0,
    AMD = 0x1002,
    NVIDIA = 0x10DE,
    Intel = 0x8086,
}

/// <summary>
/// Passed by value to native code and sent to the helper in the session's init json; available is
/// 1 when the GPU of vendor can encode.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct EncoderInfo
{
    public int available;
    public EncoderVendorID vendor;
}

public class EncoderDetectorClient
{
    public static EncoderDetectorClient Instance { get; } = new EncoderDetectorClient();

    /// <summary>
    /// Not available until DetectEncoder has run successfully.
    /// </summary>
    public EncoderInfo Info { get; private set; }

    /// <summary>
    /// Runs FFmpeg\CheckGpuEncodeSupport.exe and waits for it; its exit code is the vendor id of a
    /// GPU that can encode, or 0 (or less) when none can.
    /// </summary>
    public void DetectEncoder(string enginePath, bool showWindow)
    {
        try
        {
            using var process = Process.Start(new ProcessStartInfo(enginePath) { UseShellExecute = false, CreateNoWindow = !showWindow });
            process.WaitForExit();
            Info = process.ExitCode > 0 ? new EncoderInfo { available = 1, vendor = (EncoderVendorID)process.ExitCode } : default;
            Trace.TraceInformation($"[EncoderDetector] available: {Info.available}, vendor: {Info.vendor}");
        }
        catch (Exception ex)
        {
            Trace.TraceWarning("[EncoderDetector] " + enginePath + ": " + ex.Message);
        }
    }
}
