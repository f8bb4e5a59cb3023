/*
 * Update outcome codes: None is 0, Success is 1, and the failure kinds run from 2 to 6.
 */
namespace VidHacker_Common.UpdateConfig
{
    public enum UpdateStatueEnum
    {
        None=0,
        Success=1,
        Failed=2,
        NoNetwork=3,
        ServerRespondError=4,
        NetworkNotAllowAccess=5,
        BadRequest = 6
    }
}
