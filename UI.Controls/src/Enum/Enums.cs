namespace UI.Controls.Enum
{
    /// <summary>How an IElement button shows itself; Zoom enlarges it automatically.</summary>
    public enum ButtonMode
    {
        Normal,
        Zoom
    }

    /// <summary>
    /// Where PlacementTool puts a popup around its target. Bottom comes first, as Popup's own
    /// default placement does.
    /// </summary>
    public enum PlacementEnum
    {
        Bottom,
        BottomCenter,
        Top,
        TopCenter,
        Left,
        LeftCenter,
        LeftBottom,
        Right,
        RightCenter,
        RightBottom,
        Center
    }
}
