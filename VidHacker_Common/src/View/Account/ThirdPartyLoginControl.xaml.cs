/*
 * Code-behind that, when the control unloads, tells its ThirdParyLoginControlViewModel data
 * context to stop listening for third-party login, so listening ends with the view.
 */
using VidHacker_Common.ViewModel.Account;
using System.Windows;
using System.Windows.Controls;

namespace VidHacker_Common.View.Account
{
    /// <summary>
    /// ThirdParyLoginControl.xaml 的交互逻辑
    /// </summary>
    public partial class ThirdParyLoginControl
    {
        public ThirdParyLoginControl()
        {
            InitializeComponent();
            Unloaded += ThirdParyLoginControl_Unloaded;
        }

        private void ThirdParyLoginControl_Unloaded(object sender, RoutedEventArgs e)
        {
            (DataContext as ThirdParyLoginControlViewModel).StopListenThirdPartLogin();
        }
    }
}
