/*
 * Result of a service check: working, failing, or not installed.
 */
namespace Core.Connection.Apple.Enum
{
    public enum ServiceCheckResult
    {
        Success,
        ServiceError,
        NotInstall,
    }
}
