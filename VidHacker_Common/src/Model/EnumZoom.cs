/*
 * Zoom choices None, D2 and D3, numbered 0 to 2 by declaration order.
 */
namespace VidHacker_Common.Model
{
    public enum EnumZoom
    {
        None,
        D2,
        D3
    }
}
