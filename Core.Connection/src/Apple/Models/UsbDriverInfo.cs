using System;
using Core.Connection.Apple.Driver;
using Core.Connection.Apple.Enum;
using Core.Connection.Apple.Manager;

namespace Core.Connection.Apple.Models
{
    /// <summary>
    /// One Apple USB device as Windows lists it: its instance ID (USB\VID_05AC&amp;PID_xxxx\serial),
    /// description, driver service and upper filters.
    /// </summary>
    public class UsbDriverInfo
    {
        public string InstanceId { get; set; }

        /// <summary>
        /// The serial part of the instance ID, which is the device's UDID.
        /// </summary>
        public string UUID { get; set; }

        public int VID { get; set; }

        public int PID { get; set; }

        public string VIDStr => "VID_" + VID.ToString("X4");

        public string PIDStr => "PID_" + PID.ToString("X4");

        public string Description { get; set; }

        public string FriendlyName { get; set; }

        /// <summary>
        /// The driver service bound to the device, e.g. usbaapl64 or usbccgp.
        /// </summary>
        public string Driver { get; set; }

        public string UpperFilters { get; set; }

        public DateTime DetectionTime { get; set; } = DateTime.Now;

        public DriverState flag { get; set; }

        public DeviceStatusReport PairStatus { get; set; }

        public bool HasCorrectDriver => Description == DriverChecker.AppleDriverDescription;

        /// <summary>
        /// Product IDs 0x1290 to 0x12AF are the iPhone, iPod touch and iPad family.
        /// </summary>
        public bool likelySupport => PID >= 0x1290 && PID <= 0x12AF;

        public AppleTypeEnum GuessType() => PID switch
        {
            0x129A or 0x129F or 0x12AB => AppleTypeEnum.iPad,
            0x1290 or 0x1292 or 0x1294 or 0x1297 or 0x12A0 or 0x12A8 => AppleTypeEnum.iPhone,
            _ => AppleTypeEnum.iOS,
        };
    }
}
