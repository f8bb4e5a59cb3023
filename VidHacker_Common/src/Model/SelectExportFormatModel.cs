/*
 * Export format option with display text in Title and a second label in TitleGA; the two differ
 * only in case for gif, and any format other than mp4 or gif leaves both null.
 */
using Project.Structure.SModel;

namespace VidHacker_Common.Model;

public class SelectExportFormatModel
{
    public string Title { get; set; }

    public string TitleGA { get; set; }

    public ExportFormat ExportFormat { get; set; }

    public SelectExportFormatModel(ExportFormat format)
    {
        ExportFormat = format;
        switch (format)
        {
            case ExportFormat.mp4:
                Title = "MP4";
                TitleGA = "MP4";
                break;
            case ExportFormat.gif:
                Title = "GIF";
                TitleGA = "Gif";
                break;
            default:
                break;
        }
    }
}
