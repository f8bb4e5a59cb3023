/*
 * Code-behind that loads the control's XAML layout and, on any mouse press inside it, moves
 * keyboard focus to FocuseTB.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace VidHacker_Common.View.Account
{
    /// <summary>
    /// ForgetPasswordControl.xaml 的交互逻辑
    /// </summary>
    public partial class ForgetPasswordControl
    {
        public ForgetPasswordControl()
        {
            InitializeComponent();
        }

        private void CustomWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            FocuseTB.Focus();
        }
    }
}
