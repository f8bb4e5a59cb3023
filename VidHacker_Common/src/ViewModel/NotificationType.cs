/*
 * Notification kinds numbered 0 to 5 in declaration order, from ThreadEnd to FormatError.
 */
namespace VidHacker_Common.ViewModel
{
    public enum NotificationType
    {
        ThreadEnd,
        ThreadCancled,
        ImportSuccess,
        CreateDirError,
        FFmpegFileError,
        FormatError
    }
}
