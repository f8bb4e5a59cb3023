/*
 * Countdown choices whose declaration order gives Three=0, Five=1 and Zero=2, so the values are
 * not seconds.
 */
namespace VidHacker_Common.Model
{
    public enum EnumCountdown
    {
        Three,
        Five,
        Zero
    }
}
