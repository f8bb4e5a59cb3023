/*
 * A user control whose no-connection button opens a connection guide as a modal dialog centred
 * over the hosting window.
 */
using System.Windows;
using System.Windows.Controls;

namespace AllaZo.View.Windows.Device
{
    /// <summary>
    /// IOSView.xaml 的交互逻辑
    /// </summary>
    public partial class IOSView : UserControl
    {
        public IOSView()
        {
            this.InitializeComponent();
        }
        private void BtnNoConnection_Click(object sender, RoutedEventArgs e)
        {
            // The owner is the window containing this control, so the guide centres over it.
            Window win = new ConnectionGuideWindow(false)
            {
                Owner = Window.GetWindow(this),
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // Blocks until the guide closes.
            win.ShowDialog();
        }
    }
}
