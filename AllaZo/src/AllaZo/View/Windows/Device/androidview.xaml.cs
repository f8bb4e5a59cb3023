/*
 * Both button paths open the connection guide as a dialog owned by this view's window and centred
 * on it, passing true for the Android help link.
 */
using System.Windows;
using System.Windows.Controls;

namespace AllaZo.View.Windows.Device
{

    /// <summary>
    /// AndroidView.xaml 的交互逻辑
    /// </summary>
    public partial class AndroidView : UserControl
    {
        public AndroidView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The dialog is modal, so this handler does not return until the guide window is closed.
        /// </summary>
        private void BtnNoConnection_Click(object sender, RoutedEventArgs e)
        {
            Window window = new ConnectionGuideWindow(true);

            window.Owner = Window.GetWindow(this);
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }

    }
}
