/*
 * Template file actions used within this assembly: apply, set or cancel default, rename, and
 * delete.
 */
namespace VidHacker_Common.ViewModel
{
    internal enum TemplateFileOperate
    {
        Apply,
        CancelDefault,
        SetDefault,
        Rename,
        Delete
    }
}
