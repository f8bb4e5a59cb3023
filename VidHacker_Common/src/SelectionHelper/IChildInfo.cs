using System.Windows;

namespace VidHacker_Common.SelectionHelper 
{
    /// <summary>
    /// Contract that returns the layout rectangle of the child at a given item index.
    /// </summary>
    public interface IChildInfo
    {
        Rect GetChildRect(int itemIndex );
    }
}
