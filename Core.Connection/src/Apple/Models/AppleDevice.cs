using Core.Connection.Apple.Manager;

namespace Core.Connection.Apple.Models
{
    /// <summary>
    /// An Apple device as the device list shows it; its serial number is its UDID.
    /// </summary>
    public class AppleDevice : MobileDevice
    {
        public string UUID { get => SerialNumber; set => SerialNumber = value; }

        public UsbDriverInfo DriverInfo { get; set; }

        /// <summary>
        /// DriverState bits still to mend: 1 device support, 2 Apple driver, 4 libusb filter, 8 a
        /// conflicting driver to uninstall; 0 when the device can be mirrored.
        /// </summary>
        public int flag { get; set; }

        /// <summary>
        /// Null until the device was checked with the Apple driver and service in place.
        /// </summary>
        public DeviceStatusReport PairStatus { get; set; }

        public AppleTypeEnum AppleType { get; set; }

        public override DeviceType Type => DeviceType.Apple;
    }
}
