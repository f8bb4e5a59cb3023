/*
 * Defines the initial setup payload. InitialJson groups display, device, webcam, audio, output and
 * input settings with a unique ID, a restart flag, zoom options, a version string and encoder
 * info. Every group type is a plain property bag with no logic, so each value is used as received.
 */
using Core.Contracts;
using NamePipe.Core.IPC;
using System.Windows;

namespace Core.Contracts.JsonContracts;

public class InitialJson
{
    public string UniqueID { get; set; }

    public DisplayInitial VideoContaxt { get; set; }

    public DeviceInitial DeviceContaxt { get; set; }

    public WebcamInitial WebcamContaxt { get; set; }

    public AudioInitial AudioContaxt { get; set; }

    public OutputInitial OutputContaxt { get; set; }

    public InputInitial InputContaxt { get; set; }

    public bool IsRestart { get; set; }

    public string AutoZoomStyle { get; set; }

    public bool EnableTypingZoom { get; set; }

    public string Version { get; set; }

    public EncoderInfo EncoderInfo { get; set; }
}

/// <summary>
/// 输入采集参数
/// </summary>
public class InputInitial
{
    public bool captureKeyStrokes { get; set; }
}

/// <summary>
/// Picks the webcam by device id with an explicit width, height and frame rate, unlike
/// CamCommandJson, which picks a resolution by index.
/// </summary>
public class WebcamInitial
{
    public string deviceId { get; set; }
    public int width { get; set; }
    public int height { get; set; }
    public int frameRate { get; set; }
}


public class OutputInitial
{
    public string SavePath { get; set; }

    /// <summary>
    /// Reuses the Size type from CameraJson.cs, which holds an integer height and width.
    /// </summary>
    public Size Resolution { get; set; }

    public string Suffix { get; set; }
    /// <summary>
    /// 是否开启生成M3U8切片
    /// </summary>
    public bool EnableM3u8 { get; set; }
    /// <summary>
    /// 切片时间应当1-3S
    /// </summary>
    public int SegmentTime { get; set; }

    public VideoQuality quality { get; set; }
}

public class AudioInitial
{

    /// <summary>
    /// Mic and Speaker share one shape: a device Id, an app id array, an excluded pid, and a volume
    /// defaulting to 100.
    /// </summary>
    public AudioDeviceInitial Mic { get; set; }

    public AudioDeviceInitial Speaker { get; set; }

    /// <summary>
    /// 视频专辑封面
    /// </summary>
    public string ArtworkImg { get; set; }
    /// <summary>
    /// 音频专辑封面
    /// </summary>
    public string CoverImg { get; set; }
}
public class AudioDeviceInitial
{
    public string Id { get; set; }

    public uint[] Appids { get; set; }

    public uint ExcludePid { get; set; }

    public double Volume { get; set; } = 100;
}
public class DisplayInitial
{

    public bool Custom { get; set; }

    /// <summary>
    /// hwnd is an int here, while DisplayMedia.hwnd is a long.
    /// </summary>
    public int hwnd { get; set; }

    public Rect rect { get; set; }

    public Rect screenRect { get; set; }

    public Point screenLTPoint { get; set; }
}
public class DeviceInitial
{
    public string id { get; set; }

    public string path { get; set; }

    public string os { get; set; }
}

/// <summary>
/// Selects a camera by ID and a resolution index, mirroring ResolutionIndex in CamCommandJson.
/// </summary>
public class CameraInitial
{
    public string ID { get; set; }

    public int ResolutionIdx { get; set; }
}
