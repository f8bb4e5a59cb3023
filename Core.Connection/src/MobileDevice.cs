namespace Core.Connection
{
    /// <summary>
    /// A phone found on USB; Type tells an Android device from an Apple one.
    /// </summary>
    public abstract class MobileDevice
    {
        public string SerialNumber { get; set; }

        public string DeviceName { get; set; }

        public virtual string Brand { get; set; }

        public int VID { get; set; }

        public int PID { get; set; }

        public string VIDStr { get; set; }

        public string PIDStr { get; set; }

        public bool IsConnected { get; set; }

        /// <summary>
        /// Set when the device went away, so a connect still running for it gives up.
        /// </summary>
        public bool IsCancled { get; set; }

        public abstract DeviceType Type { get; }
    }
}
