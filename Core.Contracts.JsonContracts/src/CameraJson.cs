/*
 * Lists cameras with their supported capabilities for JSON exchange. Each capability pairs a Size
 * resolution with a frame rate and derives an aspect ratio and display text from them.
 */
using System.Collections.Generic;

namespace Core.Contracts.JsonContracts;

public class CameraJson
{
    public List<Camera> Cameras { get; set; } = new List<Camera>();
}

public class Camera
{
    public string ID { get; set; }

    public string CameraName { get; set; }

    public List<CameraCapbility> SupportResolution { get; set; }

    public bool IsConstant { get; set; }

    public bool IsVirtual { get; set; }

    public bool hasPermission { get; set; }
}

public class CameraCapbility
{
    public Size Resolution { get; set; }

    public int frameRate { get; set; }
    /// <summary>
    /// Divides in double, so 1920 by 1080 gives about 1.778. A zero height gives infinity rather
    /// than an exception.
    /// </summary>
    public double AspectRatio => (double)Resolution.width / (double)Resolution.height;
    /// <summary>
    /// For example, 1280 by 720 at 30 renders as "1280*720,30FPS".
    /// </summary>
    public string DisplayStr => $"{Resolution.width}*{Resolution.height},{frameRate}FPS";
}

public class Size
{
    public int height { get; set; }
    public int width { get; set; }
}
