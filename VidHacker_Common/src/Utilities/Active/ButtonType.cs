/*
 * Button kinds used within this assembly: Upgrade and Close, numbered 0 and 1.
 */
namespace VidHacker_Common.Utilities.Active
{
    internal enum ButtonType
    {
        Upgrade,
        Close
    }
}
