/*
 * Playback state with two values, play (0) and pause (1).
 */
namespace VidHacker_Common.Utilities.Events
{
    public enum PlayStateEnum
    {
        play,
        pause
    }
}
