/*
 * A modal help window listing connection troubleshooting steps. Two of its lines contain clickable
 * actions: one opens the Android or iOS connection help page, depending on the flag passed in, and
 * the other opens the general help page. When the owner is maximised, the window is re-centred on
 * the primary screen after loading.
 */
using Prism.Commands;
using System.Windows;
using Utilities.TWeb;

namespace AllaZo.View.Windows.Device
{ 

    /// <summary>
    /// ConnectionGuideWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConnectionGuideWindow : UI.Controls.Controls.CustomWindow
    {
        public bool IsAndroid { get; }
        /// <summary>
        /// The system buttons are hidden, so the window closes only through Button_Click.
        /// </summary>
        public ConnectionGuideWindow(bool isAndroid)
        {
            InitializeComponent();
            VisibilityTopSystemButton = Visibility.Collapsed;

            var brush = GetResourceBrushValue("Brush_C");
            var desc5 = GetResourceStringValue("Device_Problem_Desc5");
            var desc5Action = GetResourceStringValue("Device_Problem_Desc5_Action");
            // The delegate commands read IsAndroid only when clicked, so setting it after building
            // them is enough.
            Content5.Content = global::Utilities.UI.UI.UITool.CreateClickTextBlock(desc5, brush, "{0}", desc5Action, new DelegateCommand(OpenHelp1), new Thickness(0), "StyleFontButton");
            var desc6 = GetResourceStringValue("Device_Problem_Desc6");
            var desc6Action = GetResourceStringValue("Device_Problem_Desc6_Action");
            Content6.Content = global::Utilities.UI.UI.UITool.CreateClickTextBlock(desc6, brush, "{0}", desc6Action, new DelegateCommand(OpenHelp2), new Thickness(0), "StyleFontButton");
            IsAndroid = isAndroid;

        }

        private void OpenHelp1()
        {
            if (IsAndroid)
            {
                WebTool.OpenWebPage(Resource.Utilities.ResourceManager.GetResourceValue(@"Link_DeviceConnect_Help_Android"));
            }
            else
            {
                WebTool.OpenWebPage(Resource.Utilities.ResourceManager.GetResourceValue(@"Link_DeviceConnect_Help_iOS"));
            }
        }
        private void OpenHelp2()
        {
            WebTool.OpenWebPage(Resource.Utilities.ResourceManager.GetResourceValue(@"Link_Help"));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }


        /// <summary>
        /// WindowStartupLocation.CenterOwner is set by callers, but for a maximised owner the
        /// window is placed again here using its measured size. Example: on a 1920×1080 screen a
        /// 600×400 window gets Left 660 and Top 340.
        /// </summary>
        private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Window owner = this.Owner;
            if(this.Owner != null)
            {
                if (owner.WindowState == WindowState.Maximized)
                {
                    // 获取主屏幕的宽度和高度
                    var screenWidth = SystemParameters.PrimaryScreenWidth;
                    var screenHeight = SystemParameters.PrimaryScreenHeight;

                    // 计算新窗口的居中坐标
                    Left = (screenWidth - ActualWidth) / 2;
                    Top = (screenHeight - ActualHeight) / 2;
                }
            }
            
        }
    }
}
