/*
 * Code-behind that only loads the control's XAML layout; it holds no logic of its own.
 */
using System.Windows.Controls;

namespace VidHacker_Common.View.Account
{
    /// <summary>
    /// ResetPasswordControl.xaml 的交互逻辑
    /// </summary>
    public partial class ResetPasswordControl
    {
        public ResetPasswordControl()
        {
            InitializeComponent();
        }
    }
}
