/*
 * Enumerates screen aspect-ratio choices, with zero meaning a custom ratio.
 */
namespace AllaZo.Models
{
    public enum ScreenRatioType
    {
        Custom = 0,
        Ratio_16_9 = 1,
        Ratio_9_16 = 2,
        Ratio_4_3 = 3,
        Ratio_3_4 = 4,
        Ratio_1_1 = 5,
    }
}
