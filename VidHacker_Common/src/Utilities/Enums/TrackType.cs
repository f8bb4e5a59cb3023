/*
 * Track kinds numbered 0 to 5 in declaration order, from Video through Typing.
 */
namespace VidHacker_Common.Utilities.Enums
{
    public enum TrackType
    {
        Video,
        Zoom,
        ShortCut,
        Layout,
        Annotation,
        Typing
    }
}
