/*
 * Export settings panel that creates its own `ExportSettingViewModel` and binds it as
 * `DataContext` in the constructor.
 */
using System.Windows.Controls;
using VidHacker_Common.ViewModel;

namespace VidHacker_Common.View
{
    /// <summary>
    /// ExportSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class ExportSettingView : UserControl
    {
        ExportSettingViewModel data;
        public ExportSettingView()
        {
            InitializeComponent();
            data = new ExportSettingViewModel();
            this.DataContext = data;
        }
    }
}
