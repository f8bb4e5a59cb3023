namespace Service.Mirroring
{
    /// <summary>
    /// Source of an initialization failure, passed to MirroringCenter.EventInitError.
    /// </summary>
    public enum WiFiMirroringError
    {
        /// <summary>
        /// 初始化失败
        /// </summary>
        NoBonjour,
        StartBonjourFailed,
        AppleUSB,
        AndroidUSB,
        AndroidWiFi,
        /// <summary>
        /// 初始化失败
        /// </summary>
        AirPlay
    }
}
