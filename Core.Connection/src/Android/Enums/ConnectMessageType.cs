/*
 * Progress message kinds, numbered zero to four, covering APK install, app startup and ADB driver
 * installation.
 */
namespace Core.Connection.Android.Enums
{
    public enum ConnectMessageType
    {
        InstallingApk = 0,
        StartupApp = 1,
        Radar_Allow = 2,
        InstallADBDriver = 3,
        InstallADBDriverSuccessfully = 4
    }
}
