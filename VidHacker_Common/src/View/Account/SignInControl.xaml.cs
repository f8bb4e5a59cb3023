/*
 * Code-behind that keeps the host window's height equal to its panel's height, and moves focus to
 * FocuseTB on any mouse press.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VidHacker_Common.View.Account
{
    /// <summary>
    /// SignInControl.xaml 的交互逻辑
    /// </summary>
    public partial class SignInControl
    {
        public SignInControl()
        {
            InitializeComponent();
        }

        private void StackPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Size changes can fire during first layout, before the control sits in a window, so
            // they are ignored until it has loaded.
            if (!IsLoaded)
                return;

            Window.GetWindow(this).Height = e.NewSize.Height;
        }

        private void CustomWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            FocuseTB.Focus();
        }
    }
}
