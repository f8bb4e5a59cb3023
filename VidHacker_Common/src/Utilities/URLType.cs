/*
 * URL kinds with explicit values 0 to 7, so each member keeps its number if the members are
 * reordered.
 */
namespace VidHacker_Common.Utilities
{
    public enum URLType
    {
        Forget =0,
        Register=1,
        HomePage=2,
        VideoDetail =3,
        RedirectUrl=4,
        Feadback=5,
        Upgrade=6,
        interact=7
    }
}
