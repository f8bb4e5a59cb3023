/*
 * Resolution option. The first constructor fills TitleGA and Title for each resolution and copies
 * Title into TitleStr. The second also appends the original size to Title, leaving TitleStr as the
 * bare name.
 */
using System.Windows;
using Project.Structure.SModel;
using Resource.Utilities;

namespace VidHacker_Common.Model;

public class SelectResolutionModel : ModelBase
{
    /// <summary>
    /// //用于显示
    /// </summary>
    public string Title { get; private set; }

    /// <summary>
    /// //分辨率
    /// </summary>
    public string ResolutionStr { get; private set; }

    /// <summary>
    /// //标题名认
    /// </summary>
    public string TitleStr { get; private set; }

    /// <summary>
    /// GA的标签名附加
    /// </summary>
    public string TitleGA { get; private set; }

    public EnumResolution Resolution { get; private set; }

    public SelectResolutionModel(EnumResolution resolution)
    {
        Resolution = resolution;
        switch (resolution)
        {
            case EnumResolution.PO:
                TitleGA = "original";
                // Looked up once here, so unlike the Title of the quality models this text does
                // not follow a later language change.
                Title = ResourceManager.GetResourceValue("Aoto_Ratio");
                break;
            case EnumResolution.P360:
                TitleGA = "360p";
                Title = "360P";
                break;
            case EnumResolution.P480:
                TitleGA = "480p";
                Title = "480P";
                break;
            case EnumResolution.p640:
                TitleGA = "640p";
                Title = "640P";
                break;
            case EnumResolution.P720:
                TitleGA = "720p";
                Title = "720P";
                break;
            case EnumResolution.P1080:
                TitleGA = "1080p";
                Title = "1080P";
                break;
            case EnumResolution.P2K:
                TitleGA = "2k";
                Title = "2K";
                break;
            case EnumResolution.P4K:
                TitleGA = "4k";
                Title = "4K";
                break;
        }

        // Taken before any size suffix; a value not listed above leaves Title, TitleStr and
        // TitleGA null.
        TitleStr = Title;
    }


    private Size originalsize;

    public SelectResolutionModel(EnumResolution resolution, Size originalsize) : this(resolution)
    {
        this.originalsize = originalsize;
        // Formats the size as (W*H): P1080 with 1920 by 1080 gives ResolutionStr (1920*1080),
        // Title 1080P(1920*1080) and TitleStr 1080P.
        ResolutionStr = $"({originalsize.Width}*{originalsize.Height})";
        Title = Title + ResolutionStr;
    }
}
