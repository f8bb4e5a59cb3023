namespace Utilities.UI.Photo
{
    /// <summary>EXIF tag ids of the GPS properties PhtotoInfoHelper reads and writes.</summary>
    public enum ExifTags : ushort
    {
        Latitude = 0x0002,
        Longitude = 0x0004
    }
}
