using Prism.Commands;
using System.Windows.Input;
using UITool = Utilities.UI.UI.UITool;

namespace AllaZo.ViewModel.Windows.Device
{
    partial class ConnectionViewModel
    {
        /// <summary>
        /// Builds the help texts of the main page: the supported-device lists and the Android
        /// steps 1 and 3, each with its link.
        /// </summary>
        private void InitView()
        {
            var brush = GetResourceBrushValue("Brush_C");
            SupportContent = UITool.CreateClickTextBlock(GetResourceStringValue("Device_Support_Desc"), brush, new[] { "{0}", "{0}" },
                new[] { GetResourceStringValue("Device_Support_iOS"), GetResourceStringValue("Device_Support_Android") },
                new ICommand[] { new DelegateCommand(OpenIOS), new DelegateCommand(OpenAndroid) }, new[] { "StyleFontButton", "StyleFontButton" });
            Desc1Content = UITool.CreateClickTextBlock(GetResourceStringValue("Device_Problem_Desc1"), brush, "{0}", GetResourceStringValue("Device_Problem_Desc1_Action"), new DelegateCommand(OpenStep1));
            Desc3Content = UITool.CreateClickTextBlock(GetResourceStringValue("Device_Problem_Desc3"), brush, "{0}", GetResourceStringValue("Device_Problem_Desc3_Action"), new DelegateCommand(OpenStep3));
        }
    }
}
