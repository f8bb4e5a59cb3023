/*
 * Quality levels with the values 1, 3 and 5, where a smaller value marks higher quality.
 */
namespace VidHacker_Common.Model
{
    public enum EnumQuality
    {
        High=1,
        Medium=3,
        Low=5
    }
}
