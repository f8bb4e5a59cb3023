namespace Core.Connection.Android.Enums
{
    public enum ConnectErrorType
    {
        /// <summary>
        /// 未知
        /// </summary>
        UnKnown = 0,
        /// <summary>
        /// MIUI及EMUI等系统可能会关闭USB调试选项
        /// </summary>
        OpenUSBDebug = 1,
        /// <summary>
        /// 开始安装apk
        /// </summary>
        StartInstallApk = 2,
        /// <summary>
        /// 安装apk失败
        /// </summary>
        InstallAPKFailed = 3,
        /// <summary>
        /// 安装apk失败，内存不足
        /// </summary>
        InstallAPKFailedMemoryNotEnough = 4,
        /// <summary>
        /// 启动识图APP
        /// </summary>
        LaunchApp = 5,
        /// <summary>
        /// 安装CC应用时若点击拒绝>3次，
        /// </summary>
        InstallAPKAfterRefuse = 6,
        /// <summary>
        /// App启动失败
        /// </summary>
        StartupAppFailed = 7,
        /// <summary>
        /// USB调试未授权
        /// </summary>
        USBUnauthorized = 8,

        /// <summary>
        /// USB驱动异常 
        /// </summary>
        Offline = 9,
        /// <summary>
        /// 华为PC使用本机存储打开 失败
        /// </summary>
        OpenMTP = 10,
        /// <summary>
        /// IosSoftware Connect Error
        /// </summary>
        iOSConnectError = 11,
        /// <summary>
        /// Install Windwos USB Driver 
        /// </summary>
        InstallAdbDriver
    }
}
