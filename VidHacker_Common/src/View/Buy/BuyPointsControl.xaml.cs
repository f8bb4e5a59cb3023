/*
 * Code-behind that only loads the control's XAML layout, with no logic of its own.
 */
namespace VidHacker_Common.View.Buy
{
    /// <summary>
    /// BuyPointsControl.xaml 的交互逻辑
    /// </summary>
    public partial class BuyPointsControl
    {
        public BuyPointsControl()
        {
            InitializeComponent();
        }
    }
}
