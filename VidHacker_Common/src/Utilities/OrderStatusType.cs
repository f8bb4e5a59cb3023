/*
 * Order status kinds numbered 0 to 4 by declaration, from Expired to NoOrder.
 */
namespace VidHacker_Common.Utilities
{
    public enum OrderStatusType
    {
        Expired,
        NotSupportVersion,
        MultipleErrors,
        OutOfDeviceLimitCount,
        NoOrder
    }
}
