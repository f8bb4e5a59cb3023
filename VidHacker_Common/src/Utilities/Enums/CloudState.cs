/*
 * Cloud request states: not logged in, request failed, or request succeeded.
 */
namespace VidHacker_Common.Utilities.Enums
{
    public enum CloudState
    {
        NoLogin,
        RequestFailed,
        RequestSuccess
    }
}
