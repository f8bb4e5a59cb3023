/*
 * Update-check window that hides its top system buttons and beta label when it is constructed. It
 * starts the check on load through its view model, and its button simply closes it.
 */
using System.Windows;
using System.Windows.Controls;
using VidHacker_Common.Utilities;
using VidHacker_Common.ViewModel;

namespace VidHacker_Common.View
{
    /// <summary>
    /// CheckUpdateView.xaml 的交互逻辑
    /// </summary>
    public partial class CheckUpdateView
    {
        public CheckUpdateView()
        {
            InitializeComponent();
            VisibilityTopSystemButton = System.Windows.Visibility.Collapsed;
            BetaRun.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // If the `DataContext` is not a `CheckUpdateViewModel`, no check starts.
            if (this.DataContext is CheckUpdateViewModel viewModel)
            {
                viewModel.StartCheck();
            }
        }
    }
}
