/*
 * Kinds of device change: a device was added, removed or updated.
 */
using Core.Connection.Apple.NativeMethods;

namespace Core.Connection.Apple.Managers
{
    public enum DeviceChangeType
    {
        Added,
        Removed,
        Updated,
    }
}
