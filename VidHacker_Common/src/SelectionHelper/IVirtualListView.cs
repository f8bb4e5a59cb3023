/*
 * Contract for a list view that clears every selection with one call.
 */
namespace VidHacker_Common.SelectionHelper
{
    public interface IVirtualListView
    {
        void UnselectAll();
    }
}
