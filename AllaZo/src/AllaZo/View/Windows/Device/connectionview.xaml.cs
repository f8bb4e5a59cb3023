/*
 * Hosts the device connection screen, with a ConnectionViewModel built around this view as its
 * data context.
 */
using AllaZo.ViewModel.Windows.Device;
using System.Windows.Controls;

namespace AllaZo.View.Windows.Device
{
    /// <summary>
    /// ConnectionView.xaml 的交互逻辑
    /// </summary>
    public partial class ConnectionView : UserControl
    {
        internal ConnectionViewModel Data;
        public ConnectionView()
        {
            InitializeComponent();
            DataContext = Data = new ConnectionViewModel(this);
        }
        /// <summary>
        /// Forwards to the view model's OnBacktoMain with argument 1.
        /// </summary>
        public void ShowMain()
        {
            Data.OnBacktoMain(1);
        }
    }
}
