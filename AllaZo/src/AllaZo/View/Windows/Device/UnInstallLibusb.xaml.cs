/*
 * A dialog for a driver conflict. On load it resolves the analytics service, fills the note area
 * with a text block whose clickable part opens a help page, and records that the dialog was shown.
 * The uninstall button opens Windows Device Manager so the user can remove the driver by hand. The
 * close button only closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VidHacker_Common.ViewModel;
using System.Diagnostics;
using Project.Structure;
using Project.Structure.SPrism;
using Core.GA4Tracing;
using Resource.Utilities;
using Utilities.UI;
using Prism.Commands;
using Utilities.Extensions;
using Utilities.TWeb;
using UI.Controls.Controls;

namespace AllaZo.View.Windows.Device
{
    /// <summary>
    /// UnInstallLibusb.xaml 的交互逻辑
    /// </summary>
    public partial class UnInstallLibusb : CustomWindow
    {
        /// <summary>
        /// Null until CustomWindow_Loaded resolves it, so OpenHowUninstall depends on the window
        /// having loaded first.
        /// </summary>
        IGA4Service _gA4;
        public UnInstallLibusb()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnUninstall_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If launching the snap-in directly throws, the catch retries through mmc.exe with
                // the snap-in as its argument; failures are only traced and the user sees nothing.
                Process.Start("devmgmt.msc", "");
            }
            catch (Exception ex)
            {
                Trace.TraceError($"uninstall driver error : {ex.Message}");
                try
                {
                    Process.Start("mmc.exe", "devmgmt.msc");
                }
                catch (Exception exs)
                {
                    Trace.TraceError($"uninstall driver error : {exs.Message}");
                }
            }
        }


        private void CustomWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _gA4 = ServiceLocator.GetInstance<IGA4Service>();
            var primary = GetResourceBrushValue("Brush_6");
            var title = GetResourceStringValue("Device_Driver_Conflict_Note");
            var titleNote = GetResourceStringValue("Device_Driver_Conflict_Note_Desc");

            // The title and description resources are combined by the utility with "{0}" as the
            // format; the DelegateCommand makes the clickable part run OpenHowUninstall.
            var noteTextBlock = global::Utilities.UI.UI.UITool.CreateClickTextBlock(title, primary, "{0}", titleNote, new DelegateCommand(OpenHowUninstall), new Thickness(0), "StyleDeviceButton");

            noteTextBlock.TextAlignment = TextAlignment.Center;

            TxtNote.Content = noteTextBlock;

            _gA4.Tracing("Create_Video", "CV_Device_Driver_Pop", "");
        }

        private void OpenHowUninstall()
        {
            WebTool.OpenWebPage(ResourceManager.GetResourceValue("Link_DeviceConnect_Help_iOS"));
            _gA4.Tracing("Create_Video", "CV_Device_Driver_Pop_Uninstall", "");
        }
    }
}
