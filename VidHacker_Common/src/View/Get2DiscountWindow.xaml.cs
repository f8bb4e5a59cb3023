/*
 * Shows an upgrade prompt whose view model is set as the data context in the constructor. When the
 * window has loaded, it resolves the tracing service and records that the prompt was shown.
 * Confirming sets the purchase source id, opens the upgrade purchase page with the user token
 * appended, and closes the window. It then starts a background task that waits two seconds and
 * asks the user either to log in or to refresh their account, and records which choice they made.
 * If a refresh shows a group purchase, a group-buy dialog opens over the main window. The other
 * buttons only close the window.
 */
using Core.GA4Tracing;
using Core.UMS;
using Project.Structure.SPrism;
using Resource.Utilities;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Utilities.TWeb;
using VidHacker_Common.Utilities;
using VidHacker_Common.View.Buy;
using VidHacker_Common.ViewModel;

namespace VidHacker_Common.View
{
    /// <summary>
    /// Get2DiscountWindow.xaml 的交互逻辑
    /// </summary>
    public partial class Get2DiscountWindow
    {
        protected IGA4Service? _gA4;
        private Get2DiscountViewModel Data;
        public Get2DiscountWindow()
        {
            InitializeComponent();
            // Hides the top system buttons that the base window type provides.
            VisibilityTopSystemButton = Visibility.Collapsed;
            Data = new Get2DiscountViewModel();
            DataContext = Data;

            Loaded += (object s, RoutedEventArgs e) =>
            {
                // The service is resolved on Loaded, so the click handler below relies on the
                // window having loaded first.
                _gA4 = ServiceLocator.GetInstance<IGA4Service>();
                _gA4.Tracing("Prompt", "Prompt_upgrade2.0", "1");
            };
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // The swid is set before the URL is built, and the user token is appended to the end
            // of the upgrade purchase URL.
            URLManager.SetSwid(SwidType.Vidhacker2_Swid);
            WebTool.OpenWebPage(URLManager.GetBuy1To2URL() + UMSCenter.GetUserToken2());
            this.Close();
            var tookenSourceAfterPayment = new CancellationTokenSource();
            Task.Run(async () =>
            {
                // The two-second delay starts after the page is opened and the window has closed.
                // Nothing visible happens until the reminder dialog appears.
                await Task.Delay(2000, tookenSourceAfterPayment.Token);
                string lable = "";
                // An empty user token is treated as not logged in. That branch offers login
                // instead of refresh and records a different event name.
                if (string.IsNullOrEmpty(UMSCenter.User.Token))
                {
                    var openConfirm = ModuleBase.OpenConfirm(ResourceManager.GetResourceValue("Purchase_Remind"), ResourceManager.GetResourceValue("Purchase_Remind_Desc_Login"), Project.Structure.SEnum.DialogWindowButtonType.OKCancel, ResourceManager.GetResourceValue("Purchase_Remind_Login"), ResourceManager.GetResourceValue("Purchase_Remind_Cancel"), null, false, false, null, true, Project.Structure.SEnum.DialogTitleFlags.IsClearIcon, "fs_general_tipspage_remindDrawingImage");
                    if (openConfirm == true)
                    {
                        lable = "Login";

                        CommonWindowTool.OpenLoginWindow(null, "");
                    }
                    else
                    {
                        // A null dialog result is recorded as Close and false as Cancel, so all
                        // three outcomes stay distinct in tracing.
                        lable = openConfirm == null ? "Close" : "Cancel";
                    }

                    _gA4.Tracing("Prompt", "Prompt_Buy_Not_Login", $"Action:{lable}");
                }
                else
                {
                    var openConfirm = ModuleBase.OpenConfirm(ResourceManager.GetResourceValue("Purchase_Remind"), ResourceManager.GetResourceValue("Purchase_Remind_Desc"), Project.Structure.SEnum.DialogWindowButtonType.OKCancel, ResourceManager.GetResourceValue("Purchase_Remind_Refresh"), ResourceManager.GetResourceValue("Purchase_Remind_Cancel"), null, false, false, null, true, Project.Structure.SEnum.DialogTitleFlags.IsClearIcon, "fs_general_tipspage_remindDrawingImage");
                    if (openConfirm == true)
                    {
                        lable = "Refresh ";

                        // The server accept-language is set from the current UI language, then the
                        // user info refresh is awaited. IsGroupBuy is read only after that refresh
                        // finishes.
                        UMSCenter.ServerAcceptLanguage(LanguageSwitchTool.Instance.LanguageSortHandName);
                        await Core.UMS.UMSCenter.Instance.RefreshUserInfo();
                        if (Core.UMS.UMSCenter.IsGroupBuy)
                        {
                            // This runs inside Task.Run, so the dialog is created on the main
                            // thread, owned by the main window and centred on it.
                            global::Utilities.ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
                            {
                                Window win = new BuyGroupActive();
                                win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                                win.Owner = Application.Current.MainWindow;
                                win.ShowDialog();
                            });
                        }
                    }
                    else
                    {
                        lable = openConfirm == null ? "Close" : "Cancel";
                    }

                    _gA4.Tracing("Prompt", "Prompt_Buy_Logged_In", $"Action:{lable}");
                }
            }, tookenSourceAfterPayment.Token);



            // These calls run as soon as Task.Run returns, so they are recorded before any event
            // from the delayed reminder.
            _gA4.Tracing("Prompt", "Prompt_upgrade2.0_upgrade", "1");
            // The numeric swid is padded to two digits by "d2"; for example 7 becomes "07" in
            // "Swid:07;Pid:allazo".
            _gA4.Tracing("Store", "Click_Buy_Now", $"Swid:{((int)SwidType.Vidhacker2_Swid).ToString("d2")};Pid:allazo", false,"");
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left button is down, so the grid drags the window only
            // on an actual press.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
