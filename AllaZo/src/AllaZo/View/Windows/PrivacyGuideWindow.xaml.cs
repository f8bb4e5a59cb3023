/*
 * Dialog that walks the user through granting microphone and/or camera access. It picks its title,
 * three step texts, image and bottom link from the flags in the device value it is given. Loading
 * logs a GA4 event and builds the UI. Retry asks the recorder tools to try the devices again, then
 * either rebuilds the UI for the nonzero value returned or closes with a true result. Continue
 * also closes with true, while each close path logs a click and leaves the result non-true.
 * Preview and Next flip the image between microphone and camera.
 */
using SPrism = Project.Structure.SPrism;

using Core.GA4Tracing;

using VidHacker_Recorder.View.Windows;

using Prism.Commands;

using Microsoft.Win32;

using Resource.Utilities;

using Service;
using Service.MultiMediaRecord;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using UI.Controls.Controls;
using UI.Controls.Controls.MS;
using Utilities.Extensions;

using Utilities.TWeb;
using Utilities.UI.UI;
using Utilities.Win32;

using VidHacker_Common.Utilities;
using VidHacker_Common.View;
using VidHacker_Common.ViewModel;

namespace AllaZo.View.Windows
{
    /// <summary>
    /// Interaction logic for PrivacyGuideWindow.xaml
    /// </summary>
    public partial class PrivacyGuideWindow : CustomWindow
    {
        private DeviceEnum openFailedType;
        /// <summary>
        /// Flags for the devices this window deals with. The Microphone flag takes priority in
        /// every text, link and settings choice, and Retry may replace the value.
        /// </summary>
        private DeviceEnum _deviceType = DeviceEnum.Microphone;
        /// <summary>
        /// Tracks which image Preview/Next last showed; it starts true to match the microphone
        /// image that InitUI puts up first.
        /// </summary>
        private bool IsMic = true;

        private RecorderTools recorderTools;

        private IGA4Service _gA4;
        public PrivacyGuideWindow(DeviceEnum deviceType, RecorderTools recorderTools)
        {
            _deviceType = deviceType;
            this.recorderTools = recorderTools;
            VisibilityTopSystemButton = Visibility.Collapsed;
            _gA4 = SPrism.ServiceLocator.GetInstance<IGA4Service>();
            InitializeComponent();
            LanguageSwitchTool.Instance.LanguageChangedEvent += Instance_LanguageChangedEvent;
        }

        /// <summary>
        /// Rebuilds only BottomTip, using the current _deviceType, so a type changed by Retry is
        /// respected. The title, steps and image were set as dynamic resource references and update
        /// with the resources on their own.
        /// </summary>
        private void Instance_LanguageChangedEvent()
        {
            // Same three cases as InitUI: microphone plus camera, microphone only, camera only;
            // all of them share one button caption.
            if (_deviceType.HasFlag(DeviceEnum.Microphone))
            {
                if (_deviceType.HasFlag(DeviceEnum.Camera))
                {
                    BottomTip.Content = UITool.CreateClickTextBlock(Resource.Utilities.ResourceManager.GetResourceValue("Guide_Access_Cam_Mic_Bottom"), Resource.Utilities.ResourceManager.GetBrushValue("Brush_Foreground_cc"), "{0}", Resource.Utilities.ResourceManager.GetResourceValue("Guide_Access_Mic_Bottom_ButtonText"), new DelegateCommand(OnConnactUS), "StyleFontButton");
                }
                else
                {
                    BottomTip.Content = UITool.CreateClickTextBlock(Resource.Utilities.ResourceManager.GetResourceValue("Guide_Access_Mic_Bottom"), Resource.Utilities.ResourceManager.GetBrushValue("Brush_Foreground_cc"), "{0}", Resource.Utilities.ResourceManager.GetResourceValue("Guide_Access_Mic_Bottom_ButtonText"), new DelegateCommand(OnConnactUS), "StyleFontButton");
                }
            }
            else
            {
                BottomTip.Content = UITool.CreateClickTextBlock(Resource.Utilities.ResourceManager.GetResourceValue("Guide_Access_Cam_Bottom"), Resource.Utilities.ResourceManager.GetBrushValue("Brush_Foreground_cc"), "{0}", Resource.Utilities.ResourceManager.GetResourceValue("Guide_Access_Mic_Bottom_ButtonText"), new DelegateCommand(OnConnactUS), "StyleFontButton");
            }
        }

        /// <summary>
        /// The Microphone flag wins: the mic tutorial opens whenever it is set, and the camera one
        /// opens otherwise.
        /// </summary>
        private void Button_ViewDetail_Click(object sender, RoutedEventArgs e)
        {
            if (_deviceType.HasFlag(DeviceEnum.Microphone))
            {
                WebTool.OpenWebPage(Resource.Utilities.ResourceManager.GetResourceValue("Gudie_Access_Mic_Turorial_Url"));
            }
            else
            {
                WebTool.OpenWebPage(Resource.Utilities.ResourceManager.GetResourceValue("Gudie_Access_Cam_Turorial_Url"));
            }
        }

        private void ContinueBtn_Click(object sender, RoutedEventArgs e)
        {
            // On a window shown with ShowDialog, this closes it and makes ShowDialog return true.
            DialogResult = true;
            _gA4.Tracing("CV_REC", "CV_Enable_Win_Click", "Click:{0}".Format("Continue"));
        }

        /// <summary>
        /// Declared async void so the UI thread stays free while the devices are retried; the
        /// loading indicator covers the wait and is hidden again after the call returns.
        /// </summary>
        private async void RetryBtn_Click(object sender, RoutedEventArgs e)
        {
            _gA4.Tracing("CV_REC", "CV_Enable_Win_Click", "Click:{0}".Format("Retry"));
            RetryLoading.Visibility = Visibility.Visible;
            DeviceEnum dType = await recorderTools.RetryDevice();
            // A nonzero result is treated as devices still needing access; zero leaves nothing to
            // fix, so the dialog closes with true.
            if (dType != 0)
            {
                // Getting the same value as before means the retry changed nothing, so the extra
                // notice is shown; for example, Microphone before and Microphone again.
                if (_deviceType == dType)
                {
                    Notice_G.Visibility = Visibility.Visible;
                }
                _deviceType = dType;

                // Rebuilds the title, steps, image and link for the new value, for example when
                // Camera|Microphone narrows to Camera.
                InitUI(dType);
            }
            else
            {
                DialogResult = true;
            }

            RetryLoading.Visibility = Visibility.Collapsed;
        }

        private void PreviewBtn_Click(object sender, RoutedEventArgs e)
        {
            // Acts only while the camera image is up: it goes back to the mic image and makes Next
            // the enabled button.
            if (!IsMic)
            {
                var mic = new DynamicResourceExtension("IMG_Reminder_Mic").ProvideValue(null);
                Guide_IMG.SetValue(DpiAwareImage.ThemeImageSourceProperty, mic);
                NextBtn.IsEnabled = true;
                PreviewBtn.IsEnabled = false;

                IsMic = true;
            }
        }

        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            // Acts only while the mic image is up: it shows the camera image and makes Preview the
            // enabled button.
            if (IsMic)
            {
                var img = new DynamicResourceExtension("IMG_Reminder_Camera").ProvideValue(null);
                Guide_IMG.SetValue(DpiAwareImage.ThemeImageSourceProperty, img);
                NextBtn.IsEnabled = false;
                PreviewBtn.IsEnabled = true;
                IsMic = false;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A set flag is logged as NO, so a value holding only Camera logs
            // Camera:NO;Microphone:Yes;.
            _gA4.Tracing("CV_REC", "CV_Enable_Win", "Camera:{0}".Format(_deviceType.HasFlag(DeviceEnum.Camera) ? "NO" : "Yes") + ";" + "Microphone:{0}".Format(_deviceType.HasFlag(DeviceEnum.Microphone) ? "NO" : "Yes") + ";", false, "");

            InitUI(_deviceType);
        }

        /// <summary>
        /// Fills the title, the three step runs, the image and the bottom link from resource keys
        /// picked by the flags. The Microphone branch is checked first, so a value with both flags
        /// gets the combined texts.
        /// </summary>
        private void InitUI(DeviceEnum type)
        {
            if (type.HasFlag(DeviceEnum.Microphone))
            {
                // ProvideValue(null) returns a dynamic resource reference, so each SetValue below
                // keeps tracking its resource key.
                var img = new DynamicResourceExtension("IMG_Reminder_Mic").ProvideValue(null);
                Guide_IMG.SetValue(Image.SourceProperty, img);

                if (type.HasFlag(DeviceEnum.Camera))
                {
                    // Preview/Next are made visible only here, when both devices are involved and
                    // there are two images to page through.
                    PreviewBtn.Visibility = Visibility.Visible;
                    NextBtn.Visibility = Visibility.Visible;
                    var titleText = new DynamicResourceExtension("Alert_Title_Access_Cam_Mic").ProvideValue(null);
                    Title.SetValue(TextBlock.TextProperty, titleText);

                    var step1Text = new DynamicResourceExtension("Guide_Access_Cam_Mic_Step1").ProvideValue(null);
                    Step1_Run1.SetValue(Run.TextProperty, step1Text);

                    var step2Text = new DynamicResourceExtension("Guide_Access_Cam_Mic_Step2").ProvideValue(null);
                    Step1_Run2.SetValue(Run.TextProperty, step2Text);


                    var step3Text = new DynamicResourceExtension("Guide_Access_Cam_Mic_Step3").ProvideValue(null);
                    Step1_Run3.SetValue(Run.TextProperty, step3Text);
                    // Unlike the language handler, this builds the link with the hyperlink helper
                    // and the HyperLinkRun style.
                    BottomTip.Content = UITool.CreateClickTextBlockHyperlink(Resource.Utilities.ResourceManager.GetResourceValue("Guide_Access_Cam_Mic_Bottom"), Resource.Utilities.ResourceManager.GetBrushValue("Brush_Foreground_cc"), "{0}", Resource.Utilities.ResourceManager.GetResourceValue("Guide_Access_Mic_Bottom_ButtonText"), new DelegateCommand(OnConnactUS), "HyperLinkRun");
                }
                else
                {
                    var titleText = new DynamicResourceExtension("Alert_Title_Access_Mic").ProvideValue(null);
                    Title.SetValue(TextBlock.TextProperty, titleText);

                    var step1Text = new DynamicResourceExtension("Guide_Access_Mic_Step1").ProvideValue(null);
                    Step1_Run1.SetValue(Run.TextProperty, step1Text);

                    var step2Text = new DynamicResourceExtension("Guide_Access_Mic_Step2").ProvideValue(null);
                    Step1_Run2.SetValue(Run.TextProperty, step2Text);


                    var step3Text = new DynamicResourceExtension("Guide_Access_Mic_Step3").ProvideValue(null);
                    Step1_Run3.SetValue(Run.TextProperty, step3Text);
                    BottomTip.Content = UITool.CreateClickTextBlockHyperlink(Resource.Utilities.ResourceManager.GetResourceValue("Guide_Access_Mic_Bottom"), Resource.Utilities.ResourceManager.GetBrushValue("Brush_Foreground_cc"), "{0}", Resource.Utilities.ResourceManager.GetResourceValue("Guide_Access_Mic_Bottom_ButtonText"), new DelegateCommand(OnConnactUS), "HyperLinkRun");
                }
            }
            else
            {
                // No Microphone flag: camera texts are set, without touching the image or the
                // paging buttons.
                var titleText = new DynamicResourceExtension("Alert_Title_Access_Cam").ProvideValue(null);
                Title.SetValue(TextBlock.TextProperty, titleText);

                var step1Text = new DynamicResourceExtension("Guide_Access_Cam_Step1").ProvideValue(null);
                Step1_Run1.SetValue(Run.TextProperty, step1Text);

                var step2Text = new DynamicResourceExtension("Guide_Access_Cam_Step2").ProvideValue(null);
                Step1_Run2.SetValue(Run.TextProperty, step2Text);

                var step3Text = new DynamicResourceExtension("Guide_Access_Cam_Step3").ProvideValue(null);
                Step1_Run3.SetValue(Run.TextProperty, step3Text);
                BottomTip.Content = UITool.CreateClickTextBlockHyperlink(Resource.Utilities.ResourceManager.GetResourceValue("Guide_Access_Cam_Bottom"), Resource.Utilities.ResourceManager.GetBrushValue("Brush_Foreground_cc"), "{0}", Resource.Utilities.ResourceManager.GetResourceValue("Guide_Access_Mic_Bottom_ButtonText"), new DelegateCommand(OnConnactUS), "HyperLinkRun");
            }
        }

        /// <summary>
        /// Opens the feedback dialog modally, owned by and centered on this window.
        /// </summary>
        private void OnConnactUS()
        {
            var feedbackView = new FeedBackView();
            var feedbackViewModel = new FeedBackViewModel(feedbackView, true);
            feedbackView.DataContext = feedbackViewModel;

            feedbackView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            feedbackView.Owner = this;
            ShowDialogHelper.ShowDialogEX(feedbackView);
        }

        private void OpenPermission_Click(object sender, RoutedEventArgs e)
        {
            // Opens the Windows Settings privacy page through explorer.exe; the microphone takes
            // priority, and with neither flag set nothing opens.
            if (_deviceType.HasFlag(DeviceEnum.Microphone))
            {
                System.Diagnostics.Process.Start("explorer.exe", "ms-settings:privacy-microphone");
            }
            else if (_deviceType.HasFlag(DeviceEnum.Camera))
            {
                System.Diagnostics.Process.Start("explorer.exe", "ms-settings:privacy-webcam");
            }
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Pressing colours the clicked Run red, and releasing turns it orange.
        /// </summary>
        private void Hyperlink_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (sender as Run).Foreground = Brushes.Red;
        }

        private void Hyperlink_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (sender as Run).Foreground = Brushes.Orange;
        }

        private void OnCloseWindowExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _gA4.Tracing("CV_REC", "CV_Enable_Win_Click", "Click:{0}".Format("Close"));
            // Close is called explicitly after clearing the result, so the caller gets a result
            // other than true.
            DialogResult = null;
            Close();
        }

        /// <summary>
        /// Same close path as the command handler.
        /// </summary>
        private void close_Click(object sender, RoutedEventArgs e)
        {
            _gA4.Tracing("CV_REC", "CV_Enable_Win_Click", "Click:{0}".Format("Close"));
            DialogResult = null;
            Close();
        }

        private void IButtonBase_Click(object sender, RoutedEventArgs e)
        {
            _gA4.Tracing("CV_REC", "CV_Enable_Win_Click", "Click:{0}".Format("Close"));
            DialogResult = null;
            Close();
        }
    }
}
