/*
 * Code-behind that resizes the host window to the panel's new height on each size change, ignoring
 * changes raised before the control has loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace VidHacker_Common.View.Account
{
    /// <summary>
    /// SignUpSuccessControl.xaml 的交互逻辑
    /// </summary>
    public partial class SignUpSuccessControl
    {
        public SignUpSuccessControl()
        {
            InitializeComponent();
        }

        private void StackPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!IsLoaded)
                return;

            Window.GetWindow(this).Height = e.NewSize.Height;
        }
    }
}
