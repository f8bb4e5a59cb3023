/*
 * Plan levels numbered Free 0, Basic 1, Pro 2, Promotion 3.
 */
namespace Project.Structure.SEnum
{
    public enum PlanEnum
    {
        Free,
        Basic,
        Pro,
        Promotion
    }
}
