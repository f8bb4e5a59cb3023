/*
 * A window whose constructor only loads its XAML content; it has no other code-behind logic.
 */
using VidHacker_Common.ViewModel;

namespace VidHacker_Common.View
{
    /// <summary>
    /// LimitedWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LimitedWindow
    {
        public LimitedWindow()
        {
            InitializeComponent();
        }
    }
}
