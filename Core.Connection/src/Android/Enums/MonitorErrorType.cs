/*
 * Error kinds for monitoring: four APK checks and one USB registration failure.
 */
namespace Core.Connection.Android.Enums
{
    public enum MonitorErrorType
    {
        Apk_NotAvailable = 0,
        Apk_NotExists = 1,
        Apk_NotMatch = 2,
        Apk_GetInfoFailed = 3,

        USB_RegistConnectionFailed = 4
    }
}
