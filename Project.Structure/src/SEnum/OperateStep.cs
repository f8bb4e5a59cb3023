/*
 * Steps in declaration order, from SelectArea 0 to Recording 3.
 */
namespace Project.Structure.SEnum
{
    public enum OperateStep
    {
        SelectArea,
        SelectedArea,
        CounterDown,
        Recording
    }
}
