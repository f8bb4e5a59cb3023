/*
 * Confirmation dialog that opens centred on screen with its top system buttons hidden. Its height
 * tracks its content, it gives equal widths to its yes/no buttons and it notifies the view model
 * once it has loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using UI.Controls.Controls.IElement;
using VidHacker_Common.ViewModel;

namespace VidHacker_Common.View
{
    /// <summary>
    /// ConfirmView.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmView
    {
        /// <summary>
        /// Set to true only by the close button, so callers can tell that close apart from a yes/no
        /// answer.
        /// </summary>
        public bool iscancel;
        public ConfirmView()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            VisibilityTopSystemButton = System.Windows.Visibility.Collapsed;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        private void StackPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var window = Window.GetWindow(this);
            if (window == null)
                return;
            // Adds 60 to the panel height for the space around the panel, e.g. a 200-high panel
            // gives a 260-high window.
            window.Height = e.NewSize.Height + 60;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closing this way leaves `DialogResult` null rather than false.
            this.DialogResult = null;
            this.iscancel = true;
            this.Close();
        }

        private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is ConfirmViewModel viewModel)
            {
                viewModel.DialogOpened();
            }
        }

        private void IButtonBase_Click(object sender, RoutedEventArgs e)
        {
        }

        private void IButtonBase_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // When both buttons are visible they share the wider width, e.g. 120 and 150 both
            // become 150. A lone visible button gets a minimum width of 180 instead.
            if (yes.Visibility == Visibility.Visible && no.Visibility == Visibility.Visible)
            {
                var width = Math.Max(yes.ActualWidth, no.ActualWidth);
                yes.Width = width;
                no.Width = width;
            }
            else
            {
                if (sender is Button btn)
                {
                    btn.MinWidth = 180;
                }
            }
        }
    }
}
