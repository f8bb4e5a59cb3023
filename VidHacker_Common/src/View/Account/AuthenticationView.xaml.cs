/*
 * Code-behind for a window whose only logic is closing itself when the button wired to
 * IButtonBase_Click is clicked.
 */
using System.Windows;

namespace VidHacker_Common.View.Account
{
    /// <summary>
    /// AuthenticationView.xaml 的交互逻辑
    /// </summary>
    public partial class AuthenticationView
    {
        public AuthenticationView()
        {
            InitializeComponent();
        }

        private void IButtonBase_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
