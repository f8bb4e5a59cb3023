/*
 * Feedback window that hides its top system buttons, sizes itself to its content panel and, once
 * loaded, tells the view model the dialog has opened. Focus on the theme text box is forwarded to
 * a view-model command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using UI.Controls.Controls.IElement;
using VidHacker_Common.ViewModel;

namespace VidHacker_Common.View
{
    /// <summary>
    /// FeedBackView.xaml 的交互逻辑
    /// </summary>
    public partial class FeedBackView
    {
        /// <summary>
        /// Changes how `StackPanel_SizeChanged` sizes the window once `Loaded` has fired.
        /// </summary>
        private bool isLoaded;
        public FeedBackView()
        {
            InitializeComponent();
            VisibilityTopSystemButton = System.Windows.Visibility.Collapsed;
        }

        private void StackPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Before load the window matches the panel height. After load it adds 50, e.g. a
            // 300-high panel gives a 350-high window.
            if (isLoaded)
            {
                this.Height = e.NewSize.Height + 50;
            }
            else
            {
                this.Height = e.NewSize.Height;
            }
        }

        private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            isLoaded = true;
            if (this.DataContext is FeedBackViewModel viewModel)
            {
                viewModel.DialogOpened();
            }
        }

        /// <summary>
        /// `?.` skips the command when the `DataContext` is not a `FeedBackViewModel`.
        /// </summary>
        private void themeTBox_GotFocus(object sender, RoutedEventArgs e)
        {
            (DataContext as FeedBackViewModel)?.TextBoxGotFocusCommand.Execute(null);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void EmailTBox_GotFocus(object sender, RoutedEventArgs e)
        {

        }
    }
}
