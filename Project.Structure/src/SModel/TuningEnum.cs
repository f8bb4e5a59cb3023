/*
 * Lists tuning options; each nonzero value is a distinct bit, so values can be OR-combined.
 */
namespace Project.Structure.SModel
{
    public enum TuningEnum
    {
        None = 0,
        Max = 1,
        Min = 2,
        Stay = 4,
        Key = 8
    }

}
