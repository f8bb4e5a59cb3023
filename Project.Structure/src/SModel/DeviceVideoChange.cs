/*
 * Records a device video change: rotation angle, animation string and start time in milliseconds.
 */
namespace Project.Structure.SModel;

public class DeviceVideoChange
{
    public int videoRotationAngleForHorizontalLevel { get; set; }
    public string animation { get; set; }
    public double processTimeStartMs { get; set; }
}
