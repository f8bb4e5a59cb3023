namespace Project.Structure.SEnum
{
    /// <summary>
    /// Not a [Flags] enum; Icon is 0 and cannot act as a bit.
    /// </summary>
    public enum DialogTitleFlags
    {
        Icon,
        Title,
        // Callers combine these with |, so each is its own bit.
        DialogTitleText = 2,
        DialogTitleIconSource = 4,
        Display = 8,
        CheckOpenFileLocation = 16,
        Error = 32,
        CloseButton = 64,
        IsClearIcon = 128,
        Warning_Icon = 256
    }
}
