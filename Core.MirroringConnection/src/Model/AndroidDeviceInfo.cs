namespace Core.MirroringConnection.Model;

/// <summary>
/// Plain data holder for one Android device. RemoteId starts at 0, and nothing here validates the
/// other fields.
/// </summary>
public class AndroidDeviceInfo
{
    /// <summary>
    /// 设备型号（例如：HMA-AL00）
    /// </summary>
    public string DeviceModel { get; set; }

    /// <summary>
    /// 设备版本
    /// </summary>
    public string DeviceVersion { get; set; }

    /// <summary>
    /// 设备IP
    /// </summary>
    public string IP { get; set; }

    /// <summary>
    /// 远程ID
    /// </summary>
    public byte RemoteId { get; set; } = 0;

    /// <summary>
    /// 是否已经创建雷达
    /// </summary>
    public bool IsRadar { get; set; }
}
