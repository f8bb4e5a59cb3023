/*
 * Code-behind for a sign-up form that focuses the Email field once loaded, keeps the host window
 * as tall as its panel, and sends focus to FocuseTB on mouse presses.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VidHacker_Common.View.Account
{
    /// <summary>
    /// SignUpControl.xaml 的交互逻辑
    /// </summary>
    public partial class SignUpControl
    {
        public SignUpControl()
        {
            InitializeComponent();
            // Focusing waits for Loaded, when Email is part of a displayed window.
            Loaded += SignUpControl_Loaded;
        }

        private void SignUpControl_Loaded(object sender, RoutedEventArgs e)
        {
            Email.Focus();
        }

        private void StackPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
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
