/*
 * Subtitle positions: None is -1, and Bottom, Center and Top take 0, 1 and 2.
 */
namespace VidHacker_Common.Model
{
    public enum SubtitlePostion
    {
        None=-1,
        Bottom,
        Center,
        Top
    }
}
