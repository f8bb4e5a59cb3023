/*
 * Device family enum; Apple and iPhone are aliases that share IOS's value of zero.
 */
namespace Core.Connection
{
    public enum DeviceType
    {
        IOS = 0,
        Android = 1,
        Apple = IOS,
        iPhone = IOS,
    }
}
