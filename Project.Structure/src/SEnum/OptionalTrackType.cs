/*
 * Option kinds with None as 0; members are separate values, not bit flags.
 */
namespace Project.Structure.SEnum
{
    public enum OptionalTrackType
    {
        None,
        shortcutKey,
        layout,
        annotation,
        Mic,
        System,
        Use,
        NoUse,
        SingleTrackOptional,
        MultipleTracks
    }
}
