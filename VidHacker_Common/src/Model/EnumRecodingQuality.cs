/*
 * Recoding quality levels numbered 0 to 3, with Original first and Low last.
 */
namespace VidHacker_Common.Model
{
    public enum EnumRecodingQuality
    {
        Original=0,
        High=1,
        Medium=2,
        Low=3
    }
}
