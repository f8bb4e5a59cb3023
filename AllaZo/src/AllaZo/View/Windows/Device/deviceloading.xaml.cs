/*
 * Code-behind for the device loading view; only the XAML is initialised.
 */
using System.Windows.Controls;

namespace AllaZo.View.Windows.Device
{
    /// <summary>
    /// DeviceLoading.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceLoading : UserControl
    {
        public DeviceLoading()
        {
            InitializeComponent();
        }
    }

}
