using System;
using Core.Connection;
using Project.Structure.SModel;

namespace AllaZo.Models
{
    /// <summary>
    /// A phone in the device list of the phone recording window, built from the MobileDevice the
    /// USB monitor reported.
    /// </summary>
    public class DeviceModel : BindableBase
    {
        private string _deviceName;
        public string DeviceName
        {
            get { return _deviceName; }
            set { SetProperty(ref _deviceName, value); }
        }

        public string SerialNumber { get; set; }
        public DeviceType DeviceType { get; set; }
        public string Brand { get; set; }
        public string VID { get; set; }
        public string PID { get; set; }
        public int VID_int { get; set; }
        public int PID_int { get; set; }
        public MobileDevice internal_Device { get; set; }

        /// <summary>Null while the pairing state is unknown.</summary>
        public bool? IsPaired { get; set; }
        public bool IsDriverInstalled { get; set; }

        /// <summary>0 the device may connect; -1 a driver is still missing.</summary>
        public int State { get; set; }

        private DateTime _pendingSince;
        private bool _pending;
        /// <summary>Kept in the list for a while after it was let go, so a quick replug finds it.</summary>
        public bool Pending
        {
            get { return _pending; }
            set
            {
                if (value && !_pending) _pendingSince = DateTime.Now;
                _pending = value;
            }
        }
        public double PendingSeconds => _pending ? (DateTime.Now - _pendingSince).TotalSeconds : 0;

        /// <summary>Shows pairing, driver and name changes made off the UI thread.</summary>
        public void UpdateStatus() => RaisePropertyChanged(string.Empty);

        public void UpdateResource() => RaisePropertyChanged(string.Empty);
    }
}
