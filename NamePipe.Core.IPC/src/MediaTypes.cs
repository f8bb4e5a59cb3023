using System;
using System.Runtime.InteropServices;

namespace NamePipe.Core.IPC;

public enum VideoQuality
{
    High,
    Medium,
    Low,
    Lowest,
    HighMedium_super,
    HighLow_super,
    Lowest_super,
    HighSpeed,
    P1VPhoto,
    follower4x,
    follower6x,
    auto,
}

public enum Codec
{
    AV_CODEC_ID_H264 = 27,
    gff_video_h264 = AV_CODEC_ID_H264,
}

public enum WorkerEnum
{
    SOUND_SKP,
    SOUND_APP,
}

/// <summary>
/// level 0 is low, 1 critical (see RecordShellClient.DiskSpaceLowEvent).
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void SpaceLowCallback(string drive, ulong freeSpace, int level);

/// <summary>
/// Handed by reference to mediamuxer_init; url and callbacks are unmanaged memory the caller frees.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct MediaMuxerParams
{
    public IntPtr url;
    public int width;
    public int height;
    public int frames_per_second;
    public long bitrate;
    public int qmin;
    public int qmax;
    public int sample_rate;
    public int channel_count;
    public int enable_hardware;
    public int enable_log;
    public int insert_frame;
    public int enable_m3u8;
    public int segment_time;
    public int available;
    public EncoderVendorID vendor;
    /// <summary>
    /// Points at a mediaio_callbacks_s.
    /// </summary>
    public IntPtr callbacks;
    public ulong notice_size;
    [MarshalAs(UnmanagedType.FunctionPtr)] public SpaceLowCallback notice_callback;
}

/// <summary>
/// Native audio re-encoding structs; the managed side only passes them on.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct clip_s
{
}

[StructLayout(LayoutKind.Sequential)]
public struct audio_reencoding_t
{
}
