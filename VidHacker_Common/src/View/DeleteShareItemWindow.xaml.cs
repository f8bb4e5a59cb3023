/*
 * Dialog for deleting a shared item; it opens centred with its top system buttons hidden and logs
 * a show event when it is constructed.
 */
using System.Windows;
using System.Windows.Controls;
using Core.GA4Tracing;
using SPrism = Project.Structure.SPrism;
using VidHacker_Common.ViewModel;

namespace VidHacker_Common.View
{
    /// <summary>
    /// DeleteShareItemWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DeleteShareItemWindow
    {
        public bool iscancel;
        public DeleteShareItemWindow()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            VisibilityTopSystemButton = System.Windows.Visibility.Collapsed;
            // Logged at construction, before the window is shown.
            SPrism.ServiceLocator.GetInstance<IGA4Service>().Tracing("File_History", "FH_Share_Delete_Show", "");
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A null `DialogResult` plus `iscancel` set to true marks a close that was neither
            // confirm nor decline.
            this.DialogResult = null;
            this.iscancel = true;
            this.Close();
        }
    }
}
