/*
 * Adds two read-write strings to the base recorder item: a cursor images folder and a cursor info
 * file.
 */
namespace Project.Structure.SModel
{
    public interface ICursorRecordersItem : IRecordersItemBase
    {
        string cursorImagesFolder { get; set; }

        string cursorsInfoFile { get; set; }


    }

}
