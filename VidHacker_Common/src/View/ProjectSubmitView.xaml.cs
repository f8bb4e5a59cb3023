/*
 * A window whose button copies a support address to the clipboard and waits one second. It then
 * opens the default mail handler with a localized subject and body. Last, it shows the file
 * history window on the main thread with a share history view model. Errors from the mail or
 * window steps are traced and swallowed, and the close button only closes this window.
 */
using Core.GA4Tracing;
using Project.Structure.SPrism;
using System;
using System.IO;
using System.Net.Mail;
using VidHacker_Common.ViewModel;
using VidHacker_Common.Utilities;
using System.Windows;
using Utilities.TWeb;
using Utilities.ThreadInvoke;
using Utilities.AppTool;
using System.Threading.Tasks;
using Core.UMS;
using Resource.Utilities;

namespace VidHacker_Common.View
{
    /// <summary>
    /// ProjectSubmitView.xaml 的交互逻辑
    /// </summary>
    public partial class ProjectSubmitView
    {
        public ProjectSubmitView()
        {
            InitializeComponent();
            // Hides the top system buttons that the base window type provides.
            this.VisibilityTopSystemButton = Visibility.Collapsed;
        }

        private void IButtonBase_Click(object sender, RoutedEventArgs e)
        {
            OpenEmail();
        }


        private async Task OpenEmail()
        {
            // This call is before the try, so a clipboard error is not caught by the handler
            // below.
            Clipboard.SetDataObject("support@company.example");
     
            try
            {
                var sharePath = Path.Combine(ApplicationTool.GetAPPDATAPath(), @"Projects");
                await Task.Delay(1000);
                // Despite the variable names, these two resource strings become the mail subject
                // and body, each wrapped in double quotes in the mailto URI.
                string filePath = GetResourceStringValue("FeedBack_Email_Tilte");
                string fileContent = GetResourceStringValue("FeedBack_Email_Tip");
                // UseShellExecute lets the shell hand the mailto URI to whatever mail handler is
                // registered.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = $"mailto: support@company.example?Subject=\"{filePath}\"&body=\"{fileContent}\"",
                    UseShellExecute = true,
                });

                // The history window is owned by and centred on the main window, starts with an
                // empty CurrenUserProject, and gets a view model that holds a reference to it.
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    var w=new FileHistoryWindow()
                    {
                        CurrenUserProject = "",
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = Application.Current.MainWindow
                    };
                    w.DataContext = new ShareHistoryViewModel(w);
                    ShowDialogHelper.ShowDialogEX(w);
                });
             
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("FeedBack Send Email:" + ex.ToString());

            }
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
