namespace Project.Structure.SEnum
{
    /// <summary>
    /// OKCancel and YesNo are members of their own, not combinations of the single buttons.
    /// </summary>
    public enum DialogWindowButtonType
    {
        Ok,
        Cancel,
        OKCancel,
        Yes,
        No,
        YesNo,
        Custom
    }
}
