/*
 * Shows an About dialog whose button closes it; the constructor hides the beta marker and the top
 * system buttons.
 */
using System.Windows;
using System.Windows.Controls;
using UI.Controls.Controls;
using VidHacker_Common.Properties;
using Utilities.AppTool;
using VidHacker_Common.View;

namespace VidHacker_Common.View
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : CustomWindow
    {
        public AboutWindow()
        {
            this.InitializeComponent();
            // Collapsed after InitializeComponent, because the named element exists only once the
            // XAML has loaded.
            this.BetaRun.Visibility = Visibility.Collapsed;   
            VisibilityTopSystemButton = Visibility.Collapsed;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
