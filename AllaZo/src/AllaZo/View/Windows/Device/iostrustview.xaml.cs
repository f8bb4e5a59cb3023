/*
 * Matches AndroidView, but passes false so the guide's first help action opens the iOS connection
 * page.
 */
using System.Windows;
using System.Windows.Controls;

namespace AllaZo.View.Windows.Device
{

    /// <summary>
    /// IOSTrustView.xaml 的交互逻辑
    /// </summary>
    public partial class IOSTrustView : UserControl
    {
        public IOSTrustView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// ShowDialog blocks until the guide window is closed.
        /// </summary>
        private void BtnNoConnection_Click(object sender, RoutedEventArgs e)
        {
            Window window = new ConnectionGuideWindow(false);

            window.Owner = Window.GetWindow(this);
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }

    }
}
