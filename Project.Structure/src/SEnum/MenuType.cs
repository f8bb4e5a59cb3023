/*
 * Menu action kinds, numbered from Upload 0 to Export 4 in order.
 */
namespace Project.Structure.SEnum
{
    public enum MenuType
    {
        Upload,
        ViewVideo,
        Share,
        GoiMobie,
        Export,
    }
}
