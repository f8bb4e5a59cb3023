/*
 * Resolution choices valued by the number in each name, with P2K at 1440, P4K at 2160 and PO at
 * -1.
 */
namespace VidHacker_Common.Model
{
    public enum EnumResolution
    {
        PO=-1,
        P360=360,
        P480=480,
        p640=640,
        P720=720,
        P1080=1080,
        P2K=1440,
        P4K=2160
    }
}
