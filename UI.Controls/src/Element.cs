namespace UI.Controls
{
    /// <summary>The handle of a CaptrueBorder that is hit, and what dragging it changes.</summary>
    public enum SizeChangeType
    {
        None,
        Left,
        Top,
        Right,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        TopLeftRotate,
        TopRightRotete,
        BottomLeftRotate,
        BottomRightRotate
    }

    /// <summary>The item a CaptrueBorder frames; while it is being stretched, edges snap to the parent.</summary>
    public class Element
    {
        public bool IsStretching { get; set; }
    }
}
