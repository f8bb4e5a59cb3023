/*
 * Implements the title-bar control of the main and edit windows. It switches between the
 * logged-out look (login and buy buttons) and the account menu, hosts the settings menu, and keeps
 * account state in step with other processes of the same install. SetService wires analytics,
 * starts auto-login through InitiMobieCloud and begins watching a status file in the config
 * folder. Account changes arrive from UMSCenter events, from that file when another process logs
 * in or out, and from network reconnects, which rerun AutoLoginAsync. The flags IsLoging,
 * _isExpired and _userInfoChecked are shared between these handlers and the analytics callback,
 * and _gA4 and _window must be set (by SetService and the Loaded event) before the click handlers
 * run.
 */
using Core.GA4Tracing;
using Core.GA4Tracing.Model;
using Core.Http;
using Core.UMS;
using Core.UMS.Model;
using Core.UMS.Utilities;
using Microsoft.Win32;
using Project.Structure.SEnum;
using Project.Structure.SPrism;
using Resource.Utilities;
using Service.Background;
using Service.FontService;
using Service.GPUImage;
using Service.HotKeyRegister;
using Service.ProjectManager;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using UI.Controls.Controls.CommonUserControl;
using UI.Controls.Controls.CommonUserControl.PopUpWindow;
using Utilities;
using Utilities.EncryptAndDecrypt;
using Utilities.AppTool;
using Utilities.Config;
using Utilities.Extensions;
using Utilities.TWeb;
using Utilities.UI;
using VidHacker_Common.Utilities;
using VidHacker_Common.Utilities.Events;
using VidHacker_Common.View.Buy;
using VidHacker_Common.ViewModel;
using VidHacker_Common.ViewModel.Buy;
using AppTool = Utilities.AppTool;
using FileOperation = Utilities.FileOperation;
using ThreadInvoke = Utilities.ThreadInvoke;

namespace VidHacker_Common.View
{
    /// <summary>
    /// AllazoWinBar.xaml 的交互逻辑
    /// </summary>
    public partial class AllazoWinBar : UserControl
    {
        /// <summary>
        /// Set once in the constructor by comparing the current process name with the
        /// "Software_Name_Main" resource; perfermance_Click reads it to decide whether hotkeys must
        /// be reloaded after settings close.
        /// </summary>
        public bool IsMainProcess { get; private set; }
        /// <summary>
        /// Read only by the buy flow: after a confirmed refresh, the group-buy window opens only
        /// while this is true.
        /// </summary>
        public bool IsHome { get; set; } = true;
        /// <summary>
        /// 获取试看状态
        /// </summary>
        public event Action<bool> ShowActive = (c) => { };
        /// <summary>
        /// 窗口加载基础数据完成
        /// </summary>
        public event Action<bool> AutoLoginComplete = (c) => { };

        /// <summary>
        /// Stays null until SetService runs; every click handler that traces an event dereferences
        /// it, so SetService has to be called before the user can interact with the bar.
        /// </summary>
        protected IGA4Service _gA4;
        /// <summary>
        /// Watches the shared status file; created in ListenUserStatus, which SetService calls.
        /// </summary>
        private FileOperation.FileWatcher _statusFileWatcher;
        /// <summary>
        /// Re-entry guard: file-change notifications that arrive while one is still being handled
        /// are dropped instead of queued.
        /// </summary>
        private bool isHandlingUserStatusChanging = false;
       
        /// <summary>
        /// Replaced by each buy or upgrade click; its token is passed to the two-second delay and
        /// to Task.Run of that click's follow-up prompt.
        /// </summary>
        CancellationTokenSource cancellationTokenSource;
        private bool IsShowActive = true;
        /// <summary>
        /// Lets only one user-info failure dialog exist at a time; SuggestRequestUserinfoError
        /// clears it while the dialog is open, and SetShowInterError lets callers switch the dialog
        /// off or on.
        /// </summary>
        private bool isShowError = true;
        private Point _scale;
        HwndSource hwndSource;
        HwndSourceHook messageHook;
        /// <summary>
        /// Host window, captured in UserControl_Loaded and used as the owner of the dialogs opened
        /// here; it is null before the control has loaded.
        /// </summary>
        private Window _window;
        private static AllazoWinBar Self;
        /// <summary>
        /// Seeded in CheckUserLocalInter and updated only on real network transitions; when false,
        /// usercenterMenu_Click shows the no-network notice instead of rechecking the account.
        /// </summary>
        public bool _isNetworkOnline = true;
        /// <summary>
        /// True from the first user-info update until LogOut. The token-expired and order-state
        /// handlers do nothing while it is false, and the status-file handler uses it to decide
        /// whether a token from another process may replace this one.
        /// </summary>
        private bool IsLoging = false;
        /// <summary>
        /// Handed to the file-history window as its current project when the history button is
        /// clicked.
        /// </summary>
        public string porjectDir;

        /// <summary>
        /// 设置服务
        /// </summary>
        public void SetService()
        {
            // Everything below uses the located service or depends on it, so the lookup comes
            // first.
            _gA4 = ServiceLocator.GetInstance<IGA4Service>();
            // After this, every analytics event is enriched with the user-state label built by
            // _gA4_AdditionalParameterCallBack.
            _gA4.AdditionalParameterCallBack += _gA4_AdditionalParameterCallBack;
            Utilities.EventClass.EventTool.GetEvent<EventQuestionStateChange>().Subscribe(OnStateChange);
            // Starts the background view refresh and auto-login; it returns without waiting for
            // them.
            InitiMobieCloud();
            ListenUserStatus();
            InitionQuesnarie();

        }
        /// <summary>
        /// Runs the four synchronisations one after another on a single worker task. The caller
        /// does not wait, and an exception in one skips the ones after it.
        /// </summary>
        public void InitionBackgroundData()
        {
            Task.Factory.StartNew(() =>
            {
                ServiceLocator.GetInstance<IBackgroundService>().SynchronousBKData();
                ServiceLocator.GetInstance<IBGMService>().SynchronousBKData();
                ServiceLocator.GetInstance<IDeviceService>().SynchronousDeviceData();
                ServiceLocator.GetInstance<IFontService>().SynchronousFontData();
            });
        }
        private void SetMenuShowDelay()
        {
            // Only raises the delay: a system value already at 400 ms or more is left unchanged,
            // and for example a value of 0 is raised to 400. A failing native call is only written
            // to the console.
            if (SystemParameters.MenuShowDelay < 400)
            {
                try
                {
                    global::Utilities.Win32.Native.NativeSharedMethods1.SystemParametersInfo(0x6b, 400, (IntPtr)0, 0x2);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }
        /// <summary>
        /// Supplies the user-state field attached to every analytics event. "Out" means not logged
        /// in, "Exp" means free and expired, and "Log" means free and not expired. VIP accounts get
        /// "Type:" plus a plan label taken from the saved plan, then from a startup argument when
        /// running outside AllaZo.exe before the first user check, else "Unknown".
        /// </summary>
        private GA4AdditionalParameter _gA4_AdditionalParameterCallBack()
        {
            GA4AdditionalParameter gA4Additional = new GA4AdditionalParameter();
            // The server language is attached to every event together with the user state.
            gA4Additional.Language = LanguageSwitchTool.Instance.GetServerAcceptLanguage();
            // Starts as "Out", so a user type not listed below also reports "Out".
            string userType = "Out";
            switch (UMSCenter.UserType)
            {
                case UserType.NotLoged:
                    userType = "Out";
                    break;
                case UserType.Free:
                    // _isExpired is set by order-state code 1002 and cleared again by LogOut.
                    if (_isExpired) userType = "Exp";
                    else userType = "Log";//未购买：Log
                    break;
                case UserType.Vip:
                    if (!string.IsNullOrEmpty(UMSCenter.User.Uplan))
                        userType = "Type:" + GetUserType(UMSCenter.User.Uplan);//拿昨天保存的值
                    else if (UMSCenter.User.IsNotify)
                        userType = "Type:" + GetUserType(UMSCenter.User.Uplan);//拿通知过来的值
                    else if (!_userInfoChecked && AppDomain.CurrentDomain.FriendlyName != "AllaZo.exe")
                    {
                        // The startup value is appended as-is, without going through GetUserType's
                        // mapping.
                        var up = StartupParameterManager.GetCustomStartupArgs("Uplan:up");
                        userType = "Type:" + up;//用昨天保存的值，或者开启时获取值
                    }
                    else
                        userType = "Type:Unknown";//上面的值都没有拿到：Unknown
                    break;
                default:
                    break;
            }
            gA4Additional.UserState = userType;
            return gA4Additional;
        }

        /// <summary>
        /// Maps the four known plan names to short analytics labels. Any other name passes through
        /// unchanged, and null becomes "". Example: "AllaZo Yearly Premium" becomes "Pro-1year".
        /// </summary>
        private string GetUserType(string plan)
        {
            // Null is turned into "" here; the switch on plan then matches no case for it, so null
            // returns "".
            string GA4_plan = plan ?? ""; 
            switch (plan)
            {
                case "AllaZo Lifetime Premium":
                    GA4_plan = "Pro-lifetime";
                    break;
                case "AllaZo Yearly Premium":
                    GA4_plan = "Pro-1year";
                    break;
                case "AllaZo Monthly Premium":
                    GA4_plan = "Pro-1month";
                    break;
                case "AllaZo Timed Premium":
                    GA4_plan = "Pro-limited";
                    break;
                default:
                    break;
            }
            return GA4_plan;
        }

        public AllazoWinBar()
        {
            InitializeComponent();
            // The same check on this track source value also appears in InitiMobieCloud and in
            // SetInvitedText; with that source the referral button stays collapsed.
            if (Utilities.GoogleSubmitManager.trackSource == "Gotd-202608")
            {
                ReferralBtn.Visibility = Visibility.Collapsed;
            }

            // Two-factor requests from the account service open the two-step window, which is
            // passed the e-mail and password from the event.
            UMSCenter.Instance.TwoFactorEvent += Instance_TwoFactorEvent;//两步验证
            // The web time fetch runs on a worker thread, so constructing the control does not
            // wait on the network.
            ThreadInvoke.FunctionInvoke.InvokeByThread(() =>
            {
               WebTool.GetWebDateTime();
            });
            // Re-syncs the language menu checks and the invite configuration whenever the language
            // changes elsewhere.
            LanguageSwitchTool.Instance.LanguageChangedEvent += Instance_LanguageChangedEvent;
            SetMenuShowDelay();
            // Compares the bare process name (no extension) with the configured main name.
            IsMainProcess = Process.GetCurrentProcess().ProcessName == ResourceManager.GetResourceValue("Software_Name_Main");
        }
        private void Instance_TwoFactorEvent(string email, string psw)
        {
            CommonWindowTool.OpenTwoAuthWindow(email, psw, null, "");
        }
        private void OnStateChange()
        {
            // Raised through the question-state event; once it fires, the questionnaire button
            // stays hidden for this control.
            question.Visibility = Visibility.Collapsed;
        }
        public void InitionQuesnarie()
        {
            // The presence of the "question1" marker file in the config folder is what hides the
            // questionnaire button on start.
            if (File.Exists(Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), "question1")))
            {
                question.Visibility = Visibility.Collapsed;
            }
            else
            {
                question.Visibility = Visibility.Visible;
            }
        }
        private void ListenUserStatus()
        {
            _statusFileWatcher = new FileOperation.FileWatcher();
            _statusFileWatcher.EventChanged += FileWatcher_EventChanged;
            // Only last-write changes to this one file name in the config folder raise
            // EventChanged.
            _statusFileWatcher.WatchStart(ApplicationTool.GetAppConfigSaveFolderPath(), "{10D2AEE8-22D1-4332-87AD-A11B549F78E3}.dat", true, true, NotifyFilters.LastWrite);
        }
        
        private void FileWatcher_EventChanged(object? arg1, EventArgs arg2, FileOperation.WatchChangeType arg3)
        {
            // Deletions are ignored; that is also the case when LogOut deletes the file before
            // rewriting it, so only the rewrite is handled.
            if (isHandlingUserStatusChanging || arg3 == FileOperation.WatchChangeType.Deleted) return;
            var e = (FileSystemEventArgs)arg2;
            // The content is read from a copy under a unique temporary name, not from the watched
            // file itself.
            var tempPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            FileOperation.FileTool.CopyFile(e.FullPath, tempPath);

            isHandlingUserStatusChanging = true;
            try
            {
                // The handler runs synchronously up to its first await, and only the "StateOut"
                // branch awaits. For a token update, the whole handling therefore finishes before
                // the finally clears the guard.
                HandlleUserStatuChanged(tempPath).GetAwaiter();
            }
            catch (Exception)
            {
            }
            finally
            {
                isHandlingUserStatusChanging = false;
            }
        }

        /// <summary>
        /// Two file shapes are understood: three lines (encrypted tick count, process id, token)
        /// carry a login from another process, and a single "StateOut" line carries a logout. Any
        /// other line count is ignored.
        /// </summary>
        private async Task HandlleUserStatuChanged(string path)
        {
            Trace.TraceInformation($"{Process.GetCurrentProcess().Id}: update infomation.");

            string[] all = File.ReadLines(path).ToArray();
            if (all.Length == 3)
            {
                // The first line must decrypt to a tick count that lies in the past; a line that
                // fails to decrypt or parse stops the handling.
                if (long.TryParse(AESManage.AESDecrypt(all[0], false), out long dateTickets))
                {
                    if (DateTime.Now.Ticks > dateTickets)
                    {
                        if (int.TryParse(all[1], out int pid))
                        {
                            //其他进程处于登录状态，当前进程不在处理变更信息以及需要自动切换到其他进程的状态
                            if (!IsLoging || (Process.GetProcessById(pid) != null && pid != Process.GetCurrentProcess().Id))
                            {
                                var token = all[2];
                                // An empty token line is ignored, so no reload happens.
                                if (!string.IsNullOrEmpty(token))
                                {
                                    // The language is set before the reload so the server replies
                                    // in the current UI language. IsNotify is set last, and both
                                    // the analytics callback and Instance_UpdateUserInfoEvent then
                                    // reuse the stored plan instead of looking it up.
                                    UMSCenter.ServerAcceptLanguage(LanguageSwitchTool.Instance.LanguageFullNameOfService);
                                    UMSCenter.Instance.ReLoadData(token);
                                    UMSCenter.Instance.isLoginOut = false;
                                    ConfigTool.Instance.LoadConfig();
                                    UMSCenter.User.IsNotify = true;
                                }
                            }

                        }
                    }
                }
            }
            else if (all.Length == 1)
            {
                if (all[0] == "StateOut")
                {
                    // Passing false makes LogOut skip rewriting the status file, so a logout
                    // received from another process is not broadcast again.
                    await LogOut(false);
                }
            }
            isHandlingUserStatusChanging = false;
            Trace.TraceInformation($"{Process.GetCurrentProcess().Id}: update infomation finished");
        }

        private void ITB_Buy_Click(object sender, RoutedEventArgs e)
        {
            // Tag "main" means the bar sits in the main window; the swid value is formatted with
            // "d2", so an enum value of 3 is sent as "Swid:03;Pid:allazo".
            if (Tag?.ToString() == "main")
            {
                URLManager.SetSwid(SwidType.Main);
                _gA4.Tracing("Store", "Click_Buy_Now", "Swid:" + ((int)SwidType.Main).ToString("d2") + ";Pid:allazo", check_more: false);
            }
            else
            {
                URLManager.SetSwid(SwidType.Edit);
                _gA4.Tracing("Store", "Click_Buy_Now", "Swid:" + ((int)SwidType.Edit).ToString("d2") + ";Pid:allazo", check_more: false);
            }
            // Version-1 VIP users get the upgrade page with their token appended; everyone else
            // gets the plain store page.
            if (UMSCenter.Instance.IsVerion1VipUser())
            {
                WebTool.OpenWebPage(URLManager.GetBuy1To2URL() + UMSCenter.GetUserToken2());
            }
            else
            {
                WebTool.OpenWebPage(URLManager.GetBuyURL());
            }

            // Follow-up prompt: wait two seconds, then poll every 200 ms on the UI thread until
            // the main window is active again, which happens when the user comes back from the
            // browser.
            cancellationTokenSource = new CancellationTokenSource();
            Task.Run(async () =>
            {
                await Task.Delay(2 * 1000, cancellationTokenSource.Token);
                bool isfinish;
                do
                {
                    Thread.Sleep(200);
                    isfinish = false;
                    ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
                    {
                        if (System.Windows.Application.Current.MainWindow.IsActive)
                        {
                            isfinish = true;
                        }
                    });
                } while (!isfinish);
                string Label = "";
                // Without a token the prompt offers login; with one it offers a refresh. The
                // dialog result is mapped to a label: true is the confirm button, null means the
                // dialog was closed, and false means Cancel.
                if (string.IsNullOrEmpty(UMSCenter.User.Token))
                {
                    var isr = ModuleBase.OpenConfirm(ResourceManager.GetResourceValue("Purchase_Remind"), ResourceManager.GetResourceValue("Purchase_Remind_Desc_Login"), DialogWindowButtonType.ConfirmAndCancel, ResourceManager.GetResourceValue("Purchase_Remind_Login"), ResourceManager.GetResourceValue("Purchase_Remind_Cancel"), null, false, false);
                    if (isr == true)
                    {
                        Label = "Login";
                        CommonWindowTool.OpenLoginWindow();
                    }
                    else
                        Label = isr == null ? "Close" : "Cancel";
                    _gA4.Tracing("Prompt", "Prompt_Buy_Not_Login", "Action:" + Label);
                }
                else
                {
                    var isr = ModuleBase.OpenConfirm(ResourceManager.GetResourceValue("Purchase_Remind"), ResourceManager.GetResourceValue("Purchase_Remind_Desc"), DialogWindowButtonType.ConfirmAndCancel, ResourceManager.GetResourceValue("Purchase_Remind_Refresh"), ResourceManager.GetResourceValue("Purchase_Remind_Cancel"), null, false, false);
                    if (isr == true)
                    {
                        Label = "Refresh";
                        UMSCenter.ServerAcceptLanguage(LanguageSwitchTool.Instance.LanguageFullNameOfService);
                        // The refresh is awaited here so that IsGroupBuy reflects the refreshed
                        // account before the group-buy window is considered.
                        await UMSCenter.Instance.RefreshUserInfo();
                        if (UMSCenter.IsGroupBuy && IsHome)
                        {
                            ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
                            {
                                var win = new BuyGroupActive();
                                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                win.Owner = _window;
                                win.ShowDialog();
                            });
                           
                        }
                    }
                    else
                        Label = isr == null ? "Close" : "Cancel";
                    _gA4.Tracing("Prompt", "Prompt_Buy_Logged_In", "Action:" + Label);
                }
            }, cancellationTokenSource.Token);
        }

        private void ITB_Login_Click(object sender, RoutedEventArgs e)
        {
            _gA4.Tracing("Login", "Login_Button", "Way:User");
            // The "user" argument is passed as the login window's source value, as "expired" is by
            // the token-expiry paths.
            CommonWindowTool.OpenLoginWindow(_window, "user");
        }
        /// <summary>
        /// Downloads the avatar (timeout argument 30000), keeps a copy in the config folder under a
        /// new GUID name with ".data", deletes the previous copy and stores the new path. An empty
        /// URL clears the stored path and returns null. Any exception is swallowed, so the result
        /// is null or an image whose copy may not have been saved.
        /// </summary>
        private ImageSource GetHttpData(string _avavtarImgUrl)
        {
            ImageSource userImg = null;
            if (string.IsNullOrEmpty(_avavtarImgUrl))
            {
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.UserInfo, CSecondNodeKey.UserImgFilePath, "", true);
                return userImg;
            }
            try
            {
                HttpReqNetClientExtend httpReqNetClientExtend = new HttpReqNetClientExtend("");
                var result = httpReqNetClientExtend.RequestHttpByteData(_avavtarImgUrl, 30000, "", "");
                if (result != null)
                {
                    userImg = global::Utilities.UI.Photo.ImageHelper.ConvertBytesToBitmapSource(result);
                    string filename = Guid.NewGuid().ToString();
                    string path = Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), filename + ".data");
                    // The old file is deleted and the path replaced only after the new bytes were
                    // written, so a failed save keeps the previous avatar file.
                    if (global::Utilities.UI.Photo.ImageHelper.SaveByteToFile(result, path))
                    {
                        string oldfilePath = ConfigTool.Instance.GetValueOfNode<string>(CRootKey.UserInfo, CSecondNodeKey.UserImgFilePath);
                        if (File.Exists(oldfilePath))
                        {
                            File.Delete(oldfilePath);
                        }
                        ConfigTool.Instance.SetValueOfSecondNode(CRootKey.UserInfo, CSecondNodeKey.UserImgFilePath, path, true);
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return userImg;
        }

        public void B_History_Click(object sender, RoutedEventArgs e)
        {
            if (Tag?.ToString() == "main")
            {
                _gA4.Tracing("File_History", "FH_Click", "Way:Home");
            }
            else
            {
                _gA4.Tracing("File_History", "FH_Click", "Way:Edit");
            }

            var fileHis_win = new FileHistoryWindow();
            fileHis_win.CurrenUserProject = porjectDir;
            // The window becomes the owner only when it is loaded and not placed at Left = -10000;
            // otherwise the history window centres on the screen.
            if (_window != null && _window.IsLoaded && _window.Left != -10000)
            {
                fileHis_win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                fileHis_win.Owner = _window;
            }
            else
            {
                fileHis_win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            fileHis_win.DataContext = new ShareHistoryViewModel(fileHis_win);
            fileHis_win.ShowDialogEX();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This is where _window is first set; dialogs opened earlier get a null owner.
            _window = Window.GetWindow(this);
            if (_window != null)
            {
                // The suggestion button stays hidden once UserSugguestKey has been stored as true
                // by ITB_Sur_Click.
                B_sur.Visibility = ConfigTool.Instance.GetValveOfNode<bool>(CRootKey.UserSugguestKey) ? Visibility.Collapsed : Visibility.Visible;
            }

            CheckUserLocalInter();
            Core.GA4Tracing.Utilities.QueryCountry.QueryCountryCode();
            // The menu is placed relative to the settings toggle, and ITB_Setting_Checked and
            // ITB_Setting_UnChecked open and close it.
            MainMenu.PlacementTarget = ITB_Setting;
            MainMenu.Opened += MainMenu_Opened;
            SetLang();
        }
        private void MainMenu_Opened(object sender, RoutedEventArgs e)
        {
            AdjustContextMenuDPI(sender as ContextMenu);
        }
        /// <summary>
        /// Scale = monitor effective DPI / (96 × the window's current device transform). Example: a
        /// 144-DPI monitor with a transform of 1.0 gives 144 / 96 = 1.5; if WPF already renders at
        /// 1.5, the base is 144 and the scale is 1.0. The nearest monitor to the host CustomWindow
        /// is used, and nothing changes when there is no presentation source.
        /// </summary>
        private void AdjustContextMenuDPI(ContextMenu? contextMenu)
        {
            const uint MONITOR_DEFAULTTONEAREST = 2;
            uint monitorDpiX, monitorDpiY;
            var outputWnd = global::Utilities.UI.UI.UITool.FindVisualParent<UI.Controls.Controls.CustomWindow>(this);
            var monitor = global::Utilities.Win32.NativeSharedMethods.MonitorFromWindow(outputWnd.Handle, MONITOR_DEFAULTTONEAREST);
            global::Utilities.Win32.NativeSharedMethods.GetDpiForMonitor(monitor, global::Utilities.Win32.Enums.MonitorDpiType.MDT_EFFECTIVE_DPI, out monitorDpiX, out monitorDpiY);
            var source = PresentationSource.FromVisual(this);
            if (source != null)
            {
                double baseDpiX = 96 * source.CompositionTarget.TransformToDevice.M11;
                double maxDpi = monitorDpiX / baseDpiX;
                var scaleTransform = new ScaleTransform(maxDpi, maxDpi, 0, 0);
                contextMenu.LayoutTransform = scaleTransform;
            }
        }
        /// <summary>
        /// All the work runs on a worker thread: show the cached account, subscribe to user-info
        /// updates, load the invite configuration, hide the referral button when that configuration
        /// is missing or switched off, then auto-login.
        /// </summary>
        public void InitiMobieCloud(bool isSetUserAuth = true)
        {
           
            ThreadInvoke.FunctionInvoke.InvokeByThread(async () =>
            {
                InitionView();
                UMSCenter.Instance.UpdateUserInfoEvent += Instance_UpdateUserInfoEvent;
                // The invite configuration is fetched before the Dispatcher block below reads
                // InviteModel, and that block then touches controls on the UI thread.
                InviteActivityManager.Instance.GetInviteConfig(LanguageSwitchTool.Instance.GetServerAcceptLanguage());
                Dispatcher.Invoke(() =>
                {
                    if (InviteActivityManager.Instance.InviteModel?.InviteInfo == null || (!InviteActivityManager.Instance.InviteModel.InviteInfo.InviteToggle))
                    {
                        ReferralBtn.Visibility = Visibility.Collapsed;
                    }
                    if (Utilities.GoogleSubmitManager.trackSource == "Gotd-202608")
                    {
                        ReferralBtn.Visibility = Visibility.Collapsed;
                    }
                });
                // Auto-login runs last, after the view has been filled from the cached token.
                await AutoLoginAsync();
            });
            
            
        }
        private void InitionView()
        {
            // With a cached token the logged-in look is drawn at once from stored data, before the
            // server login in AutoLoginAsync completes.
            if (!string.IsNullOrEmpty(UMSCenter.User.Token))
            {
                Instance_UpdateUserInfoEvent(UMSCenter.User);
            }
        }
      
        /// <summary>
        /// Sets the analytics plan in priority order: the activation's plan version, then a plan
        /// received from another instance, then the startup argument before the first check in
        /// non-AllaZo hosts, "Out" without a token, and "Log" when no plan is known. It then
        /// switches the bar to the logged-in look on the UI thread.
        /// </summary>
        private void Instance_UpdateUserInfoEvent(User obj)
        {
            // Marks the process as logged in, which enables the order-state and token-expiry
            // handlers.
            IsLoging = true;
            if (UMSCenter.ActivityInfo.Activation != null)
            {
                _gA4.SetPlan(UMSCenter.ActivityInfo.Activation.PlanVersion);
                UMSCenter.User.Uplan = UMSCenter.ActivityInfo.Activation.PlanVersion;
            }
            else if (obj.IsNotify)
            {
                _gA4.SetPlan(UMSCenter.User.Uplan);
            }
            else if (!_userInfoChecked && AppDomain.CurrentDomain.FriendlyName != "AllaZo.exe" && AppDomain.CurrentDomain.FriendlyName != "AllaZo")
            {
                var up = StartupParameterManager.GetCustomStartupArgs("Uplan:up");
                _gA4.SetPlan(up);
            }
            else if(string.IsNullOrEmpty(UMSCenter.User.Token))
            {
                _gA4.SetPlan("Out");
                UMSCenter.User.Uplan = "Out";
            }
            else if (string.IsNullOrEmpty(UMSCenter.User.Uplan))
            {
                UMSCenter.User.Uplan = "Log";
                _gA4.SetPlan("Log");
            }
            // Privilege data is fetched only for paid plans; the null-conditional chain leaves
            // expiration null when any step is missing, and the expiry line is then blank.
            string expiration = UMSCenter.PlanType != PlanType.Free ? UMSCenter.GetPrivilegeData(obj.Token)?.UserPrivilege?.ExpirationAt : null;
            ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
            {
                ITB_Buy.Visibility = Visibility.Collapsed;
                ITB_Login.Visibility = Visibility.Collapsed;
                usercenterMenu.Visibility = Visibility.Visible;
                Border_bg.Visibility = Visibility.Collapsed;
                // The avatar letter is the upper-cased first character of uname, so a non-empty
                // user name is required here.
                TB_AvgChar.Text = obj.UserInfo.uname[0].ToString().ToUpper();
                TB_AvgChar1.Text = TB_AvgChar.Text;
                TB_Account.Text = string.IsNullOrEmpty(obj.UserInfo.email) ? obj.UserInfo.uname : obj.UserInfo.email;
                // Only the text before the first space of the expiration string is shown; for "X
                // Y" the label is built from "X".
                TxtExpiration.Text = string.IsNullOrEmpty(expiration) ? "" : string.Format(ResourceManager.GetResourceValue("Account_ExpiredTime"), expiration.Split(' ')[0]);
                SetCloudText();
                // The download runs inside this UI-thread block, so the UI waits for it; on null
                // the letter badges stay visible.
                ImageSource img = GetHttpData(obj.UserInfo.avatar);
                if(img != null)
                {
                    B_Avg.Visibility = Visibility.Collapsed;
                    B_Avg1.Visibility = Visibility.Collapsed;
                    IMG_Avg.Source = img;
                    IMG_Avg1.Source = img;
                    IMG_Avg.Visibility = Visibility.Visible;
                    IMG_Avg1.Visibility = Visibility.Visible;    
                }
            });
        }
        /// <summary>
        /// Guard for usercenterMenu_Click, so a second click during a recheck does nothing.
        /// </summary>
        private bool ischeck = false;
        /// <summary>
        /// Notice-only dialog with a single OK button, owned by the host window.
        /// </summary>
        private void OpenNoInterNet()
        {
            ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
            {
                ConfirmView bw = new ConfirmView()
                {
                    Owner = Window.GetWindow(this),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                var vm = new ConfirmViewModel(bw);
                vm.TipImage = ResourceManager.GetResourceImageValue("fs_general_tipspage_remindDrawingImage");
                vm.descrip = ResourceManager.GetResourceValue("Network_Error_Notice");
                vm.bt = DialogWindowButtonType.OK;
                bw.DataContext = vm;
                bw.ShowDialogEX();
            });
        }
        /// <summary>
        /// Ignored when not logged in. Otherwise the process logs out without broadcasting, shows
        /// the expiry notice, and opens the login window with "expired" when the notice is
        /// confirmed.
        /// </summary>
        private void OnTokenExpired(object sender, EventArgs e)
        {
            if (!IsLoging) return;
            ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
            {
                LogOut(false);
                ConfirmView bw = new ConfirmView() { Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner };
                var vm = new ConfirmViewModel(bw);
                vm.TipImage = ResourceManager.GetResourceImageValue("fs_general_tipspage_remindDrawingImage");
                vm.descrip = ResourceManager.GetResourceValue("Alert_Token_Expired");
                vm.bt = DialogWindowButtonType.OK;
                bw.DataContext = vm;
                // The expiry prompt is traced before the modal dialog opens, so it is recorded
                // even if the user only closes it.
                _gA4.Tracing("Prompt", "Prompt_Session_Expired", "1");
                if (bw.ShowDialogEX() == true)
                {
                    CommonWindowTool.OpenLoginWindow(_window, "expired");
                }

            });

        }

    

        /// <summary>
        /// Removing the handler before adding it keeps exactly one subscription, even though this
        /// method runs again on retry and on network reconnect.
        /// </summary>
        public async Task AutoLoginAsync()
        {
            UMSCenter.Instance.UserOrderStateEvent -= Instance_UserOrderStateEvent;
            UMSCenter.Instance.UserOrderStateEvent += Instance_UserOrderStateEvent;
            if (!string.IsNullOrEmpty(UMSCenter.User.Token))
            {
                await Task.Run(() =>
                {
                    // The server login runs on a worker thread; only after it returns are the
                    // completion events raised with true.
                    UMSCenter.Instance.LoginIn(UMSCenter.User.Token);
                    ShowActive(true);
                    AutoLoginComplete?.Invoke(true);
                    // Once set, the startup-argument plan is no longer used by the analytics
                    // callback or by Instance_UpdateUserInfoEvent.
                    _userInfoChecked = true;
                });

            }
            else
            {
                ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
                {
                    // With no token the invite text is prepared on the UI thread and the
                    // completion events report false.
                    SetInvitedText();
                });
                ShowActive(true);
                AutoLoginComplete?.Invoke(false);
            }
        }
        /// <summary>
        /// Handles server order-state codes while logged in. The record file holds a single marker
        /// of the last prompt shown ("exp", "OutOfDeviceLimitCount" or "MultipleErrors"), so a
        /// prompt is not repeated. Because each write replaces the file, getting 1002, then 1005,
        /// then 1002 again shows the expiry prompt twice.
        /// </summary>
        private void Instance_UserOrderStateEvent(int obj)
        {
            if (!IsLoging) return;
            ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
            {
                string recordPath = Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), "{8DF67EAC-4341-4D07-87F3-605ASDASD123}.dat");
                string recordContent = "";
                if (recordPath.IsExistsFile())
                {
                    recordContent = File.ReadAllText(recordPath);
                }
                switch (obj)
                {
                    case 401:
                        // Code 401 ends the session locally without broadcasting, then offers the
                        // login window.
                        LogOut(false);
                        ConfirmView bw = new ConfirmView() { Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner };
                        var vm = new ConfirmViewModel(bw);
                        vm.TipImage = ResourceManager.GetResourceImageValue("fs_general_tipspage_remindDrawingImage");
                        vm.descrip = ResourceManager.GetResourceValue("Alert_Token_Expired");
                        vm.bt = DialogWindowButtonType.OK;
                        bw.DataContext = vm;
                        if (bw.ShowDialogEX() == true)
                        {
                            CommonWindowTool.OpenLoginWindow(_window, "expired");
                        }
                        break;
                    case 1002:
                        // The expired state is recorded for URLs, analytics and _isExpired before
                        // the marker check, so it is applied on every 1002 even when the prompt is
                        // skipped.
                        URLManager.SetSwid(SwidType.Expired);
                        URLManager.SetUserid("Exp");
                        UMSCenter.User.Uplan = "Exp";
                        _gA4.SetPlan("Exp");
                        _isExpired = true;
                        if (recordContent.Contains("exp")) break;
                        File.WriteAllText(recordPath, "exp");
                        // The retention window is considered only when the buy window call returns
                        // false and the retention activity is active.
                        if (!CommonWindowTool.OpenBuyWindow(BuyWindonType.LimitTime, SwidType.Expired, LimitedType.ExpiredTime, System.Windows.Application.Current.MainWindow, false))
                        {
                            if (InviteActivityManager.Instance.RetentionModel != null && InviteActivityManager.Instance.CheckActivityState(InviteActivityManager.Instance.RetentionModel))
                            {
                                ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
                                {
                                    var win = new RetentionWindow(InviteActivityManager.Instance.RetentionModel.RetentionInfo);
                                    win.Owner = _window;
                                    win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                    win.ShowDialog();
                                });
                            }
                        }
                        break;
                    case 1005:
                        // Device-limit prompt, shown once until another marker replaces it.
                        if (!recordContent.Contains("OutOfDeviceLimitCount"))
                        {
                            File.WriteAllText(recordPath, "OutOfDeviceLimitCount");
                            CommonWindowTool.OpenBindDeviceErrorWindow(OrderStatusType.OutOfDeviceLimitCount);
                        }
                        break;
                    case 1000:
                    case 1004:
                    case 1006:
                        {
                            // Codes 1000, 1004 and 1006 share one marker and one prompt.
                            if (!recordContent.Contains("MultipleErrors"))
                            {
                                File.WriteAllText(recordPath, "MultipleErrors");
                                _gA4.Tracing("Prompt", "Prompt_No_order", "1");
                                CommonWindowTool.OpenBindDeviceErrorWindow(OrderStatusType.MultipleErrors);
                            }
                        }
                        break;
                    // Codes 1001 and 1003 need no action.
                    case 1001:
                    case 1003:
                    default:
                        break;
                }
            });
        }
        private bool _isExpired = false;
        private bool _userInfoChecked = false;
        /// <summary>
        /// Returns true when there is no token, that is when the user is logged out.
        /// </summary>
        public bool CheckUserToken()
        {
           return string.IsNullOrEmpty(UMSCenter.User.Token);
        }
        /// <summary>
        /// While the dialog is open, isShowError is false, so repeated failures do not stack
        /// dialogs; it is set back to true once the dialog closes. Retry reruns AutoLoginAsync on a
        /// worker thread.
        /// </summary>
        public void SuggestRequestUserinfoError()
        {
            ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
            {
                if (isShowError)
                {
                    isShowError = false;
                    ConfirmView bw = new ConfirmView() { Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner };
                    var vm = new ConfirmViewModel(bw);
                    vm.TipImage = ResourceManager.GetResourceImageValue("fs_general_tipspage_remindDrawingImage");
                    vm.descrip = ResourceManager.GetResourceValue("UserInfo_Failed_Desc");
                    vm.leftcontent = ResourceManager.GetResourceValue("UserInfo_Failed_Retry");
                    vm.rightcontent = ResourceManager.GetResourceValue("UserInfo_Failed_Cancel");
                    vm.bt = DialogWindowButtonType.ConfirmAndCancel;
                    bw.DataContext = vm;
                    _gA4.Tracing("Prompt", "Prompt_No_Network", "1");
                    if (bw.ShowDialogEX() == true)
                    {
                        ThreadInvoke.FunctionInvoke.InvokeByThread(async () =>
                        {
                            await AutoLoginAsync();
                        });
                    }
                    isShowError = true;
                }
            });
        }
        /// <summary>
        /// Writing false here suppresses SuggestRequestUserinfoError until something sets it true
        /// again.
        /// </summary>
        public void SetShowInterError(bool isShowError)
        {
            this.isShowError = isShowError;
        }
        #region 菜单
        private void about_Click(object sender, RoutedEventArgs e)
        {
            // About, update and feedback dialogs are all owned by the host window and centred on
            // it.
            AboutWindow win = new AboutWindow();
            win.DataContext = new AboutWindowModel();
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.Owner = _window;
            win.ShowDialogEX();
        }

        private void checkupdate_Click(object sender, RoutedEventArgs e)
        {
            CheckUpdateView win = new CheckUpdateView();
            var vm = new CheckUpdateViewModel(win);
            // IsManual marks this check as started by the user from the menu.
            vm.IsManual = true;
            win.DataContext = vm;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.Owner = _window;
            win.ShowDialogEX();
        }

        private void feedback_Click(object sender, RoutedEventArgs e)
        {
            FeedBackView win = new FeedBackView();
            // The feedback view model is told whether the bar sits in the main window.
            var vm = new FeedBackViewModel(win, "main".Equals(Tag?.ToString()));
            win.DataContext = vm;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.Owner = _window;
            win.ShowDialogEX();
        }

        private void guide_Click(object sender, RoutedEventArgs e)
        {
            // Guide, FAQ and tutorial clicks report "Home" for the main window and "Edit"
            // otherwise.
            if (Tag?.ToString() == "main")
            {
                _gA4.Tracing("Action", "AT_Guide_Click", "Way:Home");
            }
            else
            {
                _gA4.Tracing("Action", "AT_Guide_Click", "Way:Edit");
            }
            WebTool.OpenWebPage(ResourceManager.GetResourceValue("Link_Guide"));
        }

        private void Faq_Click(object sender, RoutedEventArgs e)
        {
            if (Tag?.ToString() == "main")
            {
                _gA4.Tracing("Action", "AT_FAQ", "Way:Home");
            }
            else
            {
                _gA4.Tracing("Action", "AT_FAQ", "Way:Edit");
            }
            WebTool.OpenWebPage(ResourceManager.GetResourceValue("Link_FAQ"));
        }
        private void IButtonBase_Click(object sender, RoutedEventArgs e)
        {
            // A user-initiated logout, so true: the logout is broadcast to other processes through
            // the status file.
            LogOut(true);
        }
        /// <summary>
        /// IsLoging is cleared first, so order-state and expiry events that arrive during logout
        /// are ignored. With auto true, the prompt-record file is deleted (so prompts may show
        /// again after the next login) and "StateOut" is written to the status file for the other
        /// processes. The analytics identity and the bar are then reset on the UI thread, and the
        /// account-service logout runs last with its errors swallowed.
        /// </summary>
        public async Task LogOut(bool auto)
        {
            IsLoging = false;
            ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
            {
                if (auto)
                {
                    FileOperation.FileTool.DeleteFile(Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), "{8DF67EAC-4341-4D07-87F3-605ASDASD123}.dat"));
                    string content = Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), "{10D2AEE8-22D1-4332-87AD-A11B549F78E3}.dat");

                    var sb = new StringBuilder();
                    sb.AppendLine("StateOut");
                    // Deleting before writing means the watchers in other processes see the
                    // delete, which they ignore, and then a write holding only "StateOut".
                    FileOperation.FileTool.DeleteFile(content);
                    try
                    {
                        System.IO.File.WriteAllText(content, sb.ToString());
                        Trace.TraceInformation($"{Process.GetCurrentProcess().Id}: write update infomation end,");
                    }
                    catch (Exception)
                    {

                    }
                }
               
                _gA4.SetPlan("");
                _isExpired = false;
                _gA4.SetUserID(null);
                _gA4.SetUserType(null);
                
                ITB_Login.Visibility = Visibility.Visible;
                usercenterMenu.Visibility = Visibility.Collapsed;
                B_Avg.Background = null;
                B_Avg1.Background = null;
                // Clears every account text in one chained assignment, cloud and points included.
                TB_AvgChar.Text = TB_AvgChar1.Text = TB_Account.Text = TxtExpiration.Text = TxtCloud.Text = TxtPoint.Text = "";
                var imm=ResourceManager.GetResourceImageValue("allazo_user_barDrawingImage");
                IMG_Avg.Source = imm;
                IMG_Avg1.Source = imm;
                IMG_AvgVip.Visibility = Visibility.Collapsed;
                ITB_Buy.Visibility = Visibility.Visible;
                usercenterMenu.IsChecked = false;
                // Both stored avatar entries are cleared, so the next login downloads the picture
                // again.
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.UserInfo, CSecondNodeKey.UserImgFilePath, "", true);
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.UserInfo, CSecondNodeKey.UserAvarUrlPath, "", true);
            });
            try
            {
                UMSCenter.Instance.LoginOut();
            }
            catch (Exception)
            {

            }
        }
        #endregion
        private void ViewDetail_Click(object sender, RoutedEventArgs e)
        {
            // The order window is still built on the UI thread; the Task.Run only makes the click
            // return before the window is shown.
            Task.Run(() =>
            {
                ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
                {
                    OrderInfoWindow win = new OrderInfoWindow();
                    var vm = new OrderInfoWindowViewModel();
                    win.DataContext = vm;
                    win.Owner = _window;
                    win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    win.ShowDialogEX();
                });
            });
        }
        private void usercenterMenu_Click(object sender, RoutedEventArgs e)
        {
            
            // The recheck runs on a worker thread; offline clicks show the notice, and the ischeck
            // guard turns a concurrent second click into a no-op.
            Task.Run(() =>
            {
                
                if (!_isNetworkOnline)
                {
                    OpenNoInterNet();
                    return;
                }
                if (ischeck) return;
                ischeck = true;
                try
                {
                    UMSCenter.ServerAcceptLanguage(LanguageSwitchTool.Instance.LanguageFullNameOfService);
                    // Recheck errors are swallowed, and ischeck is reset below either way.
                    UMSCenter.Instance.ReCheckAccount(UMSCenter.User.Token);
                }
                catch (Exception)
                {

                }
                ischeck = false;
               
            });
        }


        private void Active_Click(object sender, RoutedEventArgs e)
        {
            ActivationWindow win = new ActivationWindow();
            var vm = new ActivationWindowViewModel(win);
            win.DataContext = vm;
            win.Owner = _window;
            win.ShowDialogEX();
        }

        private void ITB_Sur_Click(object sender, RoutedEventArgs e)
        {
            // Hiding the button and storing the key together keep it hidden on later loads too
            // (see UserControl_Loaded).
            B_sur.Visibility = Visibility.Collapsed;
            ConfigTool.Instance.SetValueOfRootNode(CRootKey.UserSugguestKey, true, true);
            WebTool.OpenWebPage("https://suggestions.example/");
            string where = "Home";
            // The location is taken from the host window's Name; "edit" reports Edit, any other
            // name reports Home.
            if (_window.Name == "edit")
            {
                where = "Edit";
            }
            _gA4.Tracing("Sugges", "Sugges_Click", "Way:" + where);
        }

        private void CheckUserLocalInter()
        {
            // Subscribes for address changes before reading the current availability, which seeds
            // _isNetworkOnline.
            NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
            _isNetworkOnline = NetworkInterface.GetIsNetworkAvailable();
        }

        private void NetworkChange_NetworkAddressChanged(object? sender, EventArgs e)
        {
            Console.WriteLine("Win32API.VerifyInternetConnected(): " + NetworkInterface.GetIsNetworkAvailable().ToString());
            // Acts only when availability actually changes. On reconnect it waits two seconds on a
            // worker thread and then starts AutoLoginAsync without waiting for it.
            if (NetworkInterface.GetIsNetworkAvailable() != this._isNetworkOnline)
            {
                _isNetworkOnline = NetworkInterface.GetIsNetworkAvailable();
                if (_isNetworkOnline)
                {
                    Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(2000);
                        AutoLoginAsync();
                    });
                }
            }
        }
        /// <summary>
        /// If a window titled "AllaZo Setting" already exists, it is brought forward instead of
        /// opening a second copy. That is why the title is set on the new window. Non-main
        /// processes reload hotkeys after the settings close, because the dialog may have changed
        /// them.
        /// </summary>
        private void perfermance_Click(object sender, RoutedEventArgs e)
        {
            // The open is traced even when an existing settings window is only brought forward.
            _gA4.Tracing("Setting", "Setting_Show", "1");

            try
            {
                var handle = global::Utilities.Win32.NativeSharedMethods.FindWindow(null, "AllaZo Setting");
                if (handle != IntPtr.Zero)
                {
                    global::Utilities.Win32.Win32API.SetForegroundWindow(handle);
                    return;
                }
            }
            catch (Exception)
            {

            }
            // The config is reloaded before the window is created, so the window reads the values
            // currently stored.
            ConfigTool.Instance.LoadConfig();
            SettingWindow win = new SettingWindow();
            win.Owner = _window;
            win.Title = "AllaZo Setting";
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.ShowDialogEX();
            // After the modal window closes, non-main processes reload hotkey bindings and notify
            // the hotkey service.
            if (!IsMainProcess)
            {
                HKConfig.Instance.ReLoadKey();
                HKService.Instance.NotifyChange();
            }
        }

        private void question_Click(object sender, RoutedEventArgs e)
        {
            // Opens the survey; hiding the button afterwards is done by OnStateChange through the
            // question-state event.
            CommonWindowTool.OpenSurveyWindow();
        }
        #region 切换语言
        private void language_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void language_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void MainMenu_Closed(object sender, RoutedEventArgs e)
        {
            // Keeps the settings toggle unchecked once the menu closes by any means, so the next
            // click reopens it.
            ITB_Setting.IsChecked = false;
        }
        private void Language_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem noTab)
            {
                // Clicking the already-checked language, or an item without a Tag, changes
                // nothing.
                if (noTab.IsChecked) return;
                if (noTab.Tag != null)
                {
                    // All nine items are cleared before the clicked one is checked, so exactly one
                    // stays checked.
                    MI_En.IsChecked = false;
                    MI_Ja.IsChecked = false;
                    MI_Cn.IsChecked = false;
                    MI_Tw.IsChecked = false;
                    MI_De.IsChecked = false;
                    MI_Es.IsChecked = false;
                    MI_Fr.IsChecked = false;
                    MI_Kr.IsChecked = false;
                    MI_Pt.IsChecked = false;
                    global::Utilities.UI.UI.UITool.FindVisualParent<Window>(this);
                    // The Tag holds the culture name passed to the language switcher; setting it
                    // also raises LanguageChangedEvent, handled by Instance_LanguageChangedEvent.
                    LanguageSwitchTool.Instance.SetLanguage(noTab.Tag.ToString());
                    this._gA4.Tracing("Action", "AT_Choose_Language", "La:" + GetLangLabe(noTab.Tag.ToString()));
                    noTab.IsChecked = true;
                }
            }
        }
        /// <summary>
        /// Maps a culture tag to a short analytics label; English and any unlisted tag give "EN".
        /// Example: "es-MX" gives "ES" and "pt-BR" gives "BR".
        /// </summary>
        private string GetLangLabe(string tag)
        {
            string Langs = "EN";
            switch (tag)
            {
                case "fr-FR":
                    Langs = "FR";
                    break;
                case "de-DE":
                    Langs = "DE";
                    break;
                case "ja-JP":
                    Langs = "JP";
                    break;
                case "es-MX":
                    Langs = "ES";
                    break;
                case "zh-CN":
                    Langs = "CN";
                    break;
                case "zh-TW":
                    Langs = "TW";
                    break;
                case "ko-KR":
                    Langs = "KR";
                    break;
                case "pt-BR":
                    Langs = "BR";
                    break;
            }
            return Langs;
        }
        #endregion
        /// <summary>
        /// The checks are redrawn from the current culture on the UI thread, and the invite
        /// configuration is fetched again on a worker thread for the new server language.
        /// </summary>
        private void Instance_LanguageChangedEvent()
        {
            ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
            {
                MI_En.IsChecked = false;
                MI_Ja.IsChecked = false;
                MI_De.IsChecked = false;
                MI_Es.IsChecked = false;
                MI_Fr.IsChecked = false;
                MI_Cn.IsChecked = false;
                MI_Tw.IsChecked = false;
                MI_Kr.IsChecked = false;
                MI_Pt.IsChecked = false;
                SetLang();
            });
            ThreadInvoke.FunctionInvoke.InvokeByThread(() =>
            {
                InviteActivityManager.Instance.GetInviteConfig(LanguageSwitchTool.Instance.GetServerAcceptLanguage());
            });
        }
        /// <summary>
        /// Any culture starting with "en-" checks English; the others must match exactly, and an
        /// unlisted or empty culture leaves no item checked.
        /// </summary>
        private void SetLang()
        {
            if (!string.IsNullOrEmpty(LanguageSwitchTool.Instance.CultureName))
            {
               
                switch (LanguageSwitchTool.Instance.CultureName)
                {
                    case var value when value.StartsWith("en-"):
                        MI_En.IsChecked = true;
                        break;
                    case "de-DE":
                        MI_De.IsChecked = true;
                        break;
                    case "es-MX":
                        MI_Es.IsChecked = true;
                        break;
                    case "fr-FR":
                        MI_Fr.IsChecked = true;
                        break;
                    case "ja-JP":
                        MI_Ja.IsChecked = true;
                        break;
                    case "zh-CN":
                        MI_Cn.IsChecked = true;
                        break;
                    case "zh-TW":
                        MI_Tw.IsChecked = true;
                        break;
                    case "ko-KR":
                        MI_Kr.IsChecked = true;
                        break;
                    case "pt-BR":
                        MI_Pt.IsChecked = true;
                        break;
                }
            }
        }

        private void ITB_Setting_Checked(object sender, RoutedEventArgs e)
        {
            // The toggle state drives the menu: checking opens it and unchecking closes it.
            MainMenu.IsOpen = true;
        }

        private void ITB_Setting_UnChecked(object sender, RoutedEventArgs e)
        {
            MainMenu.IsOpen = false;
        }

        public void SetHistoryVisibility(Visibility visibility)
        {
           
        }

        private void MyOrder_Click(object sender, RoutedEventArgs e)
        {
            // Order, tutorial and partner links come from resource strings, so they follow the
            // current language resources.
            WebTool.OpenWebPage(ResourceManager.GetResourceValue("My_Order_Url"));
        }

        private void Video_Tutorial(object sender, RoutedEventArgs e)
        {
            WebTool.OpenWebPage(ResourceManager.GetResourceValue("URL_Video_Tutorial"));
            string where = Tag?.ToString() == "main" ? "Home" : "Edit";
            _gA4.Tracing("Action", "AT_Tutorial_Click", "Way:" + where+";");
        }
        /// <summary>
        /// Without cloud info the label reads "0G/0G"; without points info it reads "0/0" and
        /// isHavePoints is false. Cloud sizes are formatted by CalculateSize.
        /// </summary>
        private void SetCloudText()
        {
            string cloudUsed = "0G";
            string cloudTotol = "0G";
            if (UMSCenter.CloudInfo != null)
            {

                cloudUsed = CalculateSize(UMSCenter.CloudInfo.used);
                cloudTotol = CalculateSize(UMSCenter.CloudInfo.total);
            }
            TxtCloud.Text = string.Format("{0}/{1}", cloudUsed, cloudTotol);
            long pUsed = 0;
            long pTotol = 0;
            if (UMSCenter.PointsInfo != null)
            {
                isHavePoints = UMSCenter.PointsInfo.remain > 0;
                pUsed = UMSCenter.PointsInfo.used;
                pTotol = UMSCenter.PointsInfo.total;
            }
            else
            {

                isHavePoints = false;
            }
            TxtPoint.Text = string.Format("{0}/{1}", pUsed, pTotol);

        }

        private bool isHavePoints = false;
       

        /// <summary>
        /// Returns early for the special track source, when invite config is missing or off, and in
        /// the main module. In other modules a non-VIP user gets the free-membership text, shown
        /// once in the referral popup (the config flag is then stored true); a VIP user only gets
        /// the points text formatted.
        /// </summary>
        private void SetInvitedText()
        {
            if (Utilities.GoogleSubmitManager.trackSource == "Gotd-202608")
            {
                return;
            }
            string invitedText = "";
            if (InviteActivityManager.Instance.InviteModel?.InviteInfo == null || (!InviteActivityManager.Instance.InviteModel.InviteInfo.InviteToggle)) return;
            bool isFree = true;
            if (AppTool.SoftwareInfo.getInstence().IsMainModule)
            {
                return;
            }
            else
            {
                if (UMSCenter.UserType != UserType.Vip)
                {
                    isFree = true;
                }
                else
                {
                    isFree= false;
                }
            }
            if (isFree)
            {
                invitedText = string.Format(ResourceManager.GetResourceValue("Activity_Free_Membership"), InviteActivityManager.Instance.InviteModel.InviteInfo.InviteDays);
                if (!ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.UserInviteActivityKey, CSecondNodeKey.UserInviteActivityKey))
                {
                    ReferrPopupView.Desc_TB.Content = invitedText;
                    ReferralPopup.IsOpen = true;
                    ConfigTool.Instance.SetValueOfSecondNode(CRootKey.UserInviteActivityKey, CSecondNodeKey.UserInviteActivityKey, true, true);
                }
            }
            else
            {
                invitedText = string.Format(ResourceManager.GetResourceValue("Activity_Free_Integral"), InviteActivityManager.Instance.InviteModel.InviteInfo.InvitePoints);
            }


        }
        /// <summary>
        /// The input is taken as megabytes. From 1024 up it shows gigabytes: 2048 gives "2G" and
        /// 1536 gives "1.50G". Below that it shows the number with "MB", so 500 gives "500MB" and 0
        /// gives "0MB".
        /// </summary>
        private string CalculateSize( long size)
        {
            string result = string.Empty;
            if (size >= 1024)
            {
                double useUpG = size / 1024.0;
                if (size % 1024 == 0)
                {
                    result = string.Format("{0}G", useUpG.ToString("0"));
                }
                else
                {
                    result = string.Format("{0}G", useUpG.ToString("0.00"));
                }
            }
            else if (size < 1 && size > 0)
            {
                double sizeKb = size * 1024;
                result = string.Format("{0}KB", sizeKb.ToString("0"));
            }
            else
            {
                result = string.Format("{0}MB", size.ToString());
            }
            return result;
        }

        private void TxtCloud_Click(object sender, RoutedEventArgs e)
        {
            URLManager.SetSwid(SwidType.Cloud);
            // The store URL has the user token appended, and two store events (top-up and buy) are
            // traced for the same click.
            WebTool.OpenWebPage(URLManager.GetBuyCloudURL()+ UMSCenter.GetUserToken2());
            _gA4.Tracing("Store", "Click_Topup_Now", "Swid:" + ((int)SwidType.Cloud).ToString("d2") + ";Pid:allazo");
            _gA4.Tracing("Store", "Click_Buy_Now", "Swid:" + ((int)SwidType.Cloud).ToString("d2") + ";Pid:allazo", check_more: false);

        }

        private void Btn_Upgrade_Txt_Click(object sender, RoutedEventArgs e)
        {
            // Group-buy accounts only get the group window; the store page and the follow-up
            // prompt are skipped.
            if(UMSCenter.IsGroupBuy)
            {
                var win = new BuyGroupActive();
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                win.Owner = _window;
                win.ShowDialog();
                return;
            }
            URLManager.SetSwid(SwidType.VipCenter);
            if (UMSCenter.Instance.IsVerion1VipUser())
            {
                WebTool.OpenWebPage(URLManager.GetBuy1To2URL() + UMSCenter.GetUserToken2());
            }
            else
            {
                WebTool.OpenWebPage(URLManager.GetBuyURL());
            }


            // Same follow-up as the buy button: two-second delay, then poll every 200 ms until the
            // main window is active, then a login or refresh prompt.
            cancellationTokenSource = new CancellationTokenSource();
            Task.Run(async () =>
            {
                await Task.Delay(2 * 1000, cancellationTokenSource.Token);
                bool isfinish;
                do
                {
                    Thread.Sleep(200);
                    isfinish = false;
                    ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
                    {
                        if (System.Windows.Application.Current.MainWindow.IsActive)
                        {
                            isfinish = true;
                        }
                    });
                } while (!isfinish);
                string Label = "";
                if (string.IsNullOrEmpty(UMSCenter.User.Token))
                {
                    var isr = ModuleBase.OpenConfirm(ResourceManager.GetResourceValue("Purchase_Remind"), ResourceManager.GetResourceValue("Purchase_Remind_Desc_Login"), DialogWindowButtonType.ConfirmAndCancel, ResourceManager.GetResourceValue("Purchase_Remind_Login"), ResourceManager.GetResourceValue("Purchase_Remind_Cancel"), null, false, false);
                    if (isr == true)
                    {
                        Label = "Login";
                        CommonWindowTool.OpenLoginWindow();
                    }
                    else
                        Label = isr == null ? "Close" : "Cancel";
                    _gA4.Tracing("Prompt", "Prompt_Buy_Not_Login", "Action:" + Label);
                }
                else
                {
                    var isr = ModuleBase.OpenConfirm(ResourceManager.GetResourceValue("Purchase_Remind"), ResourceManager.GetResourceValue("Purchase_Remind_Desc"), DialogWindowButtonType.ConfirmAndCancel, ResourceManager.GetResourceValue("Purchase_Remind_Refresh"), ResourceManager.GetResourceValue("Purchase_Remind_Cancel"), null, false, false);
                    if (isr == true)
                    {
                        Label = "Refresh";
                        UMSCenter.ServerAcceptLanguage(LanguageSwitchTool.Instance.LanguageFullNameOfService);
                        // The refresh task is discarded rather than awaited, so the prompt is
                        // traced at once and no group-buy check follows, unlike the buy button.
                        _ = UMSCenter.Instance.RefreshUserInfo();
                    }
                    else
                        Label = isr == null ? "Close" : "Cancel";
                    _gA4.Tracing("Prompt", "Prompt_Buy_Logged_In", "Action:" + Label);

                }
            }, cancellationTokenSource.Token);
        }

        private void BtnAiPoint_Click(object sender, RoutedEventArgs e)
        {
            URLManager.SetSwid(SwidType.AIPoint);
            // Opens the AI-point store with the token appended, then traces the top-up and buy
            // events with the AI-point swid.
            WebTool.OpenWebPage(URLManager.GetBuyAIURL()+ UMSCenter.GetUserToken2());
            _gA4.Tracing("Store", "Click_Topup_Now", "Swid:" + ((int)SwidType.AIPoint).ToString("d2") + ";Pid:allazo");
            _gA4.Tracing("Store", "Click_Buy_Now", "Swid:" + ((int)SwidType.AIPoint).ToString("d2") + ";Pid:allazo", check_more: false);
        }

        private void cooperation_Click(object sender, RoutedEventArgs e)
        {
            WebTool.OpenWebPage(ResourceManager.GetResourceValue("Link_Partners"));
        }

        public void IButtonBase_Click_1(object sender, RoutedEventArgs e)
        {
            // The label records the module ("Main" or "Edit-Top") and whether the user is VIP.
            _gA4.Tracing("Invite_Compaign","Invite_Compaign_Click_Icon", $"Location:{(AppTool.SoftwareInfo.getInstence().IsMainModule ? "Main" : "Edit-Top")};User:{(UMSCenter.UserType == UserType.Vip ? "Vip":"Free")};");
           
            // The callback receives the invite web window, opens the login window over it, and
            // then refreshes the invite information.
            NewUserManager.Instance.CheckInvitedInfo(_window, (WebViewWindow window) =>
            {
                CommonWindowTool.OpenLoginWindow(window, "user");
                NewUserManager.Instance.RefreshInvitedInfo();
            });
        }
    }
}
