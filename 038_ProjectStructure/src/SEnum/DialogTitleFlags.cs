namespace Project.Structure.SEnum
{
    /// <summary>
    /// Not a [Flags] enum; Icon is 0 and cannot act as a bit.
    /// </summary>
    public enum DialogTitleFlags
    {
        Icon,
        Title
    }
}
