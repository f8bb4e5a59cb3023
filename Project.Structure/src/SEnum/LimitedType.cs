/*
 * Limit kinds; None is an alias equal to none, value 0.
 */
namespace Project.Structure.SEnum
{
    public enum LimitedType
    {
        none,
        export,
        share,
        plan_expired,
        ExpiredTime,
        None = none
    }
}
