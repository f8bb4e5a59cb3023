/*
 * Region names; NotSet, value 0, is the default before any region is recorded.
 */
namespace Project.Structure.SEnum
{
    public enum RegionName
    {
        NotSet,
        Shell_MainView,
        Tool_DrawPopup
    }
}
