/*
 * Shows a purchase prompt in one of two modes fixed at construction: point top-up
 * (`PointPurchase`) or a pro purchase for every other `BuyWindonType`. The constructor picks the
 * content control and logs a "show" analytics event, and `Loaded` sets button visibility and the
 * buy-button label. A buy click logs a click event, opens the matching web page in the browser and
 * starts `CreateTip`. `CreateTip` is a background task that, after two seconds, ends the dialog
 * and asks the user to log in or refresh their account. `cancellationTokenSource` is shared
 * between `CreateTip` and the `Closed` handler, so closing the window early stops that pending
 * task.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Core.GA4Tracing;
using SEnum = Project.Structure.SEnum;
using SPrism = Project.Structure.SPrism;
using Resource.Utilities;
using UI.Controls.Controls.IElement;
using VidHacker_Common.Utilities;
using VidHacker_Common.View.Buy;
using VidHacker_Common.ViewModel;

namespace VidHacker_Common.View
{
    /// <summary>
    /// BuyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BuyWindow
    {
        /// <summary>
        /// Analytics service taken from the service locator in the constructor; every tracing call
        /// in this class goes through it.
        /// </summary>
        internal IGA4Service _gA4;
        private readonly SEnum.BuyWindonType type;
        private readonly SwidType swidType;
        private SEnum.LimitedType limitedType;
        private bool _isShowFree;
        private bool _isShowReadMore;
        private string _filePath;

        /// <summary>
        /// Stays null until the first buy click, which is why the `Closed` handler uses `?.`:
        /// closing before any click cancels nothing.
        /// </summary>
        private System.Threading.CancellationTokenSource cancellationTokenSource = null;

        public BuyWindow(SEnum.BuyWindonType type, SwidType swidType, SEnum.LimitedType limitedType, bool isShowFree)
        {
            InitializeComponent();
            _gA4 = SPrism.ServiceLocator.GetInstance<IGA4Service>();
            this.type = type;
            this.swidType = swidType;
            this.limitedType = limitedType;
            _isShowFree = isShowFree;
            // Point purchase shows the read-more link and the points control; every other type
            // hides it and passes `type` on to `BuyProControl`.
            if (type == SEnum.BuyWindonType.PointPurchase)
            {
                _isShowReadMore = true;
                this.BuyContent.Content = new BuyPointsControl();
            }
            else
            {
                _isShowReadMore = false;
                this.BuyContent.Content = new BuyProControl(type);
            }
            this.Closed += BuyWindow_Closed;
            this.Loaded += BuyWindow_Loaded;
            // The show event is logged here, at construction, before the window is loaded or
            // shown.
            SubmitGA(true);
        }

        private void BuyWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isShowFree)
                this.BtnFree.Visibility = Visibility.Visible;
            else
                this.BtnFree.Visibility = Visibility.Collapsed;
            if (_isShowReadMore)
                this.BtnReadMore.Visibility = Visibility.Visible;
            else
                this.BtnReadMore.Visibility = Visibility.Collapsed;
            // Point purchase returns early, so the version-1 VIP check below only affects pro
            // purchases.
            if (type == SEnum.BuyWindonType.PointPurchase)
            {
                this.BuyBtn.Content = ResourceManager.GetResourceValue("Purchase_Points_NotEnough_Buy");
                return;
            }
            // Version-1 VIP users get an upgrade label; `IButtonBase_Click` makes the same test to
            // choose the upgrade URL.
            if (Core.UMS.UMSCenter.Instance.IsVerion1VipUser())
            {
                this.BuyBtn.Content = ResourceManager.GetResourceValue("Upgrade_2_BuyNow");
            }
            else
            {
                this.BuyBtn.Content = ResourceManager.GetResourceValue("Purchase_Buy_Now");
            }
        }

        /// <summary>
        /// GA埋点
        /// </summary>
        /// <param name="show">是否是弹窗展示埋点，false是点击按钮埋点</param>
        private void SubmitGA(bool show)
        {
            if (show)
            {
                // `:d2` pads the numeric swid to two digits, e.g. swid 3 gives "Swid:03".
                if (type == SEnum.BuyWindonType.PointPurchase)
                    _gA4.Tracing($"Topup", $"Topup_AD_Show", $"Swid:{(int)swidType:d2}", false, "");
                else
                {
                    // Listed swid values get a fixed "From" label. Any other value uses the enum
                    // name via `ToString()`, so an unlisted member named X with value 7 logs
                    // "From:X;Way:Click;Swid:07". Only case 10 reports Way:Pop.
                    switch ((int)swidType)
                    {
                        case 3:
                            _gA4.Tracing($"Banner", $"AD_Show", $"From:Export;Way:Click;Swid:{3:d2}", false, "");
                            break;
                        case 10:
                            _gA4.Tracing($"Banner", $"AD_Show", $"From:Plan_expired;Way:Pop;Swid:{10:d2}", false, "");
                            break;
                        case 16:
                            _gA4.Tracing($"Banner", $"AD_Show", $"From:Share;Way:Click;Swid:{16:d2}", false, "");
                            break;
                        case 24:
                            _gA4.Tracing($"Banner", $"AD_Show", $"From:Caption;Way:Click;Swid:{24:d2}", false, "");
                            break;
                        case 23:
                            _gA4.Tracing($"Banner", $"AD_Show", $"From:AI_Avatar;Way:Click;Swid:{23:d2}", false, "");
                            break;
                        case 26:
                            _gA4.Tracing($"Banner", $"AD_Show", $"From:Smartcut;Way:Click;Swid:{26:d2}", false, "");
                            break;
                        case 25:
                            _gA4.Tracing($"Banner", $"AD_Show", $"From:Audio_enhancer;Way:Click;Swid:{25:d2}", false, "");
                            break;
                        default:
                            _gA4.Tracing($"Banner", $"AD_Show", $"From:{swidType.ToString()};Way:Click;Swid:{(int)swidType:d2}", false, "");
                            break;
                    }
                }
            }
            else
            {
                // Point purchase logs one Store event. Other types log a Banner AD_Click_Buy event
                // and then a Store Click_Buy_Now event, so each click yields two events.
                if (type == SEnum.BuyWindonType.PointPurchase)
                    _gA4.Tracing($"Store", $"Click_Topup_Now", $"Swid:{(int)swidType:d2};Pid:allazo", false, "");
                else
                {
                    switch ((int)swidType)
                    {
                        case 3:
                            _gA4.Tracing($"Banner", $"AD_Click_Buy", $"Swid:{3:d2};Way:Click", false, "");
                            break;
                        case 10:
                            _gA4.Tracing($"Banner", $"AD_Click_Buy", $"Swid:{10:d2};Way:Pop", false, "");
                            break;
                        case 16:
                            _gA4.Tracing($"Banner", $"AD_Click_Buy", $"Swid:{16:d2};Way:Click", false, "");
                            break;
                        default:
                            _gA4.Tracing($"Banner", $"AD_Click_Buy", $"Swid:{(int)swidType:d2};Way:Click", false, "");
                            break;
                    }
                    _gA4.Tracing($"Store", $"Click_Buy_Now", $"Swid:{(int)swidType:d2};Pid:allazo", false, "");
                }
            }
        }

        /// <summary>
        /// Cancelling throws inside the pending `Task.Delay`, so the rest of the `CreateTip` task
        /// never runs after the window has closed.
        /// </summary>
        void BuyWindow_Closed(object sender, EventArgs e)
        {
            cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// The click is logged before the page opens. Point purchase and version-1 VIP upgrade URLs
        /// get the user token appended; the plain buy URL is opened without it.
        /// </summary>
        private void IButtonBase_Click(object sender, RoutedEventArgs e)
        {
            SubmitGA(false);
            if (type == SEnum.BuyWindonType.PointPurchase)
            {
                global::Utilities.TWeb.WebTool.OpenWebPage(URLManager.GetBuyAIURL() + Core.UMS.UMSCenter.GetUserToken2());
            }
            else
            {
                if (Core.UMS.UMSCenter.Instance.IsVerion1VipUser())
                    global::Utilities.TWeb.WebTool.OpenWebPage((URLManager.GetBuy1To2URL() + Core.UMS.UMSCenter.GetUserToken2()));
                else
                    global::Utilities.TWeb.WebTool.OpenWebPage(URLManager.GetBuyURL());
            }

            // Started after the browser is opened, so the follow-up prompt appears two seconds
            // after the purchase page was requested.
            CreateTip();
        }

        void CreateTip()
        {
            // Each call replaces the field, so the `Closed` handler cancels only the most recent
            // task.
            cancellationTokenSource = new System.Threading.CancellationTokenSource();
            System.Threading.Tasks.Task.Run(async () =>
            {
                await Task.Delay(2000, cancellationTokenSource.Token);
                // The task runs on a thread-pool thread, so `DialogResult` must be set through the
                // UI `Dispatcher`. For a window shown with `ShowDialog`, setting it also closes
                // the window.
                Dispatcher.Invoke(() =>
                {
                    DialogResult = true;
                });
                Core.UMS.UMSCenter.ServerAcceptLanguage(LanguageSwitchTool.Instance.LanguageFullNameOfService);
                // Lets a later user-info update close the window once the user is AllazoProVip.
                Core.UMS.UMSCenter.Instance.UpdateUserInfoEvent += Instance_UpdateUserInfoEvent;
                // Shadows the `type` field; it holds the analytics action label. `true` gives
                // "Login", `false` gives "Cancel" and `null` gives "Close".
                var type = "";
                // An empty token is treated as not logged in, so the user is asked to log in
                // instead of refreshing.
                if (string.IsNullOrEmpty(Core.UMS.UMSCenter.User.Token))
                {
                    bool? confirmResult = ModuleBase.OpenConfirm(GetResourceStringValue("Purchase_Remind"), GetResourceStringValue("Purchase_Remind_Desc_Login"),
                        SEnum.DialogWindowButtonType.YesNo, GetResourceStringValue("Purchase_Remind_Login"), GetResourceStringValue("Purchase_Remind_Cancel"),Troubleshooting:true);
                    if (confirmResult == true)
                    {
                        type = "Login";
                        // Accepting closes this window on the UI thread, then opens the login
                        // window on a separate task.
                        Dispatcher.Invoke(() =>
                        {
                            this.Close();
                        });
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            CommonWindowTool.OpenLoginWindow();
                        });
                    }
                    else
                        type = confirmResult == null ? "Close" : "Cancel";
                    _gA4.Tracing("Prompt", "Prompt_Buy_Not_Login", $"Action:{type}");
                }
                else
                {
                    bool? confirmResult = ModuleBase.OpenConfirm(GetResourceStringValue("Purchase_Remind"), GetResourceStringValue("Purchase_Remind_Desc"),
                        Project.Structure.SEnum.DialogWindowButtonType.YesNo, GetResourceStringValue("Purchase_Remind_Refresh"), GetResourceStringValue("Purchase_Remind_Cancel"),Troubleshooting:true);
                    // In the logged-in branch acceptance is still labelled "Login". The user-info
                    // refresh runs on its own task so this task is not blocked.
                    if (confirmResult == true)
                    {
                        type = "Login";
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            Core.UMS.UMSCenter.Instance.RefreshUserInfo();
                        });
                    }
                    else
                        type = confirmResult == null ? "Close" : "Cancel";
                    _gA4.Tracing("Prompt", "Prompt_Buy_Logged_In", $"Action:{type}");
                }
            }, cancellationTokenSource.Token);
        }

        private void Instance_UpdateUserInfoEvent(Core.UMS.Model.User obj)
        {
            // Closes only for that one user type; any other user-info update leaves the window
            // open. `Dispatcher.Invoke` moves the close onto the UI thread.
            if (Core.UMS.UMSCenter.UserType == Core.UMS.UserType.AllazoProVip)
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.Close();
                });
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void StackPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Window height follows the content panel, so the window resizes whenever the panel's
            // content changes size.
            this.Height = e.NewSize.Height;
        }

        private void FontBtn_Click(object sender, RoutedEventArgs e)
        {
            // The invite code is requested before `InviteUrl` is read and opened.
            Core.UMS.Utilities.InviteActivityManager.Instance.RequestInviteCode();
            _gA4.Tracing("Invite_new_user", "Invite_new_user_adshow_click", "");
            global::Utilities.TWeb.WebTool.OpenWebPage(Core.UMS.Utilities.InviteActivityManager.Instance.InviteUrl);
        }

        private void IButtonBase_ViewFile(object sender, RoutedEventArgs e)
        {
            // Does nothing while `_filePath` is null or empty.
            if (!string.IsNullOrEmpty(_filePath))
                global::Utilities.FileOperation.DirectoryTool.OpenFolder(_filePath);
        }

        private void BtnFree_Click(object sender, RoutedEventArgs e)
        {
            // `DialogResult` is set to true before closing, so the caller sees the free choice as
            // an accepted dialog. The analytics event is sent after the close.
            DialogResult = true;
            Close();
            _gA4.Tracing("Banner", "AD_Show_Export_Watermark", "1");
        }

        private void BtnReadMore_Click(object sender, RoutedEventArgs e)
        {
            global::Utilities.TWeb.WebTool.OpenWebPage(ResourceManager.GetResourceValue("Buy_Points_Url_Readme"));
        }
    }
}
