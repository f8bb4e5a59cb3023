namespace Utilities.ZIP
{
    /// <summary>
    /// Archive formats to unpack; the values are the 7-zip library's InArchiveFormat numbers.
    /// </summary>
    public enum OperationInType
    {
        Tar = 18,
        UnPack = 21,
    }

    /// <summary>
    /// Archive formats to pack; the values are the 7-zip library's OutArchiveFormat numbers.
    /// </summary>
    public enum OperationOutType
    {
        Zip = 1,
        Tar = 5,
    }
}
