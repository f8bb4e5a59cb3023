/*
 * Carries a camera command. It names a device to stop and one to start, picks a resolution by
 * index, and sets image filter values and a virtual background image with its size.
 */
namespace Core.Contracts.JsonContracts;

public class CamCommandJson
{
    public string StopDeviceMoniker { get; set; }

    public string DeviceMoniker { get; set; }

    public int ResolutionIndex { get; set; } = -1;

    public FilterParamJ Filter { get; set; }

    public VirtualBackgroundModel SelfVirtualBackground { get; set; }
}

/// <summary>
/// Every adjustment is a plain double with no range checks, while filterType and active are
/// integers.
/// </summary>
public class FilterParamJ
{
    public double saturation { get; set; }

    public double bright { get; set; }

    public double contrast { get; set; }

    public double hue { get; set; }

    public double heighlight { get; set; }

    public double gaussianblur { get; set; }

    public double ColorTemperature { get; set; }
    public double Sharpen { get; set; }


    public int filterType { get; set; }

    public int active { get; set; }
}

public class VirtualBackgroundModel
{
    public string path { get; set; }

    /// <summary>
    /// Size is the height and width pair declared in CameraJson.cs.
    /// </summary>
    public Size size { get; set; }
}
