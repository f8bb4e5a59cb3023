/*
 * Navigation target names, numbered from Shell_Main 0 to NoInterNet 6.
 */
namespace Project.Structure.SEnum
{
    public enum NavigationName
    {
        Shell_Main,
        Module1_Main,
        Module2_Main,
        Popup_Pen,
        Popup_Mouse,
        Shell_Login,
        NoInterNet
    }
}
