/*
 * Keys for parameters passed along with a navigation, numbered 0 to 3.
 */
namespace Project.Structure.SEnum
{
    public enum NavigationParameter
    {
        ModuleParameters,
        DPIInfo,
        LoginWay,
        WebCardID
    }
}
