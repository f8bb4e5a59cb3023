using System.Windows;

namespace VidHacker_Common.View
{
    /// <summary>
    /// Sharing options of one cloud share (ShareSettingViewModel): link on/off, password on/off, new password.
    /// </summary>
    public partial class ShareSettingWindow
    {
        public ShareSettingWindow()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
