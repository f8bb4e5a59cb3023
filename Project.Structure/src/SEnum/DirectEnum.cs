/*
 * Sides, corners and center of a rectangle, with None as the 0 default.
 */
namespace Project.Structure.SEnum
{
    public enum DirectEnum
    {
        None,
        Top,
        Left,
        Right,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center
    }
}
