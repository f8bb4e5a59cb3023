/*
 * Export formats whose member names are lowercase, so ToString gives mp4 or gif.
 */
namespace VidHacker_Common.Model
{
    public enum ExportFormat
    {
        mp4,
        gif
    }
}
