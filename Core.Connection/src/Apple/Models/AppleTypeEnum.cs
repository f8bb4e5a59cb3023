/*
 * Apple device categories: iPhone, iPad, or a generic iOS device, numbered from zero.
 */
namespace Core.Connection.Apple.Models
{
    public enum AppleTypeEnum
    {
        iPhone,
        iPad,
        iOS,
    }
}
