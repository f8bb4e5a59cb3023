/*
 * Drives the software-update dialog. StartCheck either uses the UpdateData handed in or queries
 * AutoUpdate on a background thread. QuerySoftWareUpate then fills in the tip text, the release
 * log, the new version, the two links and which buttons are visible. Skip records the version in
 * config, and Remind just closes the dialog. Update Now chooses between an in-app update window
 * and the download web page, based on the user type and a comparison of major versions. If the
 * dialog closes while a mandatory update is pending, by any path other than the update window, a
 * quit event is published.
 */
using Core.GA4Tracing;
using Core.UMS;
using Microsoft.Win32;
using Project.Structure.SModel;
using Resource.Utilities;
using System;
using System.Windows;
using System.Windows.Input;
using Utilities.Config;
using Utilities.Extensions;
using Utilities.TWeb;
using Utilities.ThreadInvoke;
using VidHacker_Common.Model;
using VidHacker_Common.UpdateConfig;
using VidHacker_Common.Utilities;
using VidHacker_Common.Utilities.Events;
using VidHacker_Common.Utilities.EventClass;
using VidHacker_Common.View;

namespace VidHacker_Common.ViewModel
{
    public class CheckUpdateViewModel : ModuleBase
    {
        /// <summary>
        /// Set from the chosen release log's NewExeDownloadUrl and opened in the browser by
        /// DownloadCommand, and by Update Now whenever the in-app update window is not used.
        /// </summary>
        public string URL_DownloadFromWeb { get; set; }
        /// <summary>
        /// True only while OnUpdateNowCommand closes the dialog, so the Closed handler does not
        /// treat that close as the user dismissing a mandatory update.
        /// </summary>
        private bool _isOpenUpdateWindow = false;
        /// <summary>
        /// When set before StartCheck it is used as is and no query is made; otherwise
        /// QuerySoftWareUpate fills it from AutoUpdate.
        /// </summary>
        public UpdateInfo UpdateData { get; set; }

        private CheckUpdateView checkUpdateView;

        /// <summary>
        /// Text form of the new version, or empty after ClearUpdateInfo; an empty or unparsable
        /// value sends Update Now straight to the download page.
        /// </summary>
        public string NewVersion { get; set; }

        private bool _IsCrossVersion;
        public bool IsCrossVersion
        {
            get => _IsCrossVersion;
            set
            {
                SetProperty(ref _IsCrossVersion, value);
            }
        }
        /// <summary>
        /// Release log Url of the chosen language, handed to UpdateViewModel when the in-app update
        /// window opens.
        /// </summary>
        private string linkwebhttp = "";
        private string _updateInfo;
        public string UpdateInfo
        {
            get
            {
                return _updateInfo;
            }
            set
            {
                _updateInfo = value;
                RaisePropertyChanged("UpdateInfo");
            }
        }

        private string _updateTip;
        public string UpdateTip
        {
            get
            {
                return _updateTip;
            }
            set
            {
                _updateTip = value;
                RaisePropertyChanged("UpdateTip");
            }

        }

        Visibility _updateNowBtnVisibility = Visibility.Collapsed;
        public Visibility UpdateNowBtnVisibility
        {
            get
            {
                return _updateNowBtnVisibility;
            }
            set
            {
                _updateNowBtnVisibility = value;
                RaisePropertyChanged("UpdateNowBtnVisibility");
            }
        }

        Visibility _updateSkipBtnVisibility = Visibility.Collapsed;
        public Visibility UpdateSkipBtnVisibility
        {
            get
            {
                return _updateSkipBtnVisibility;
            }
            set
            {
                _updateSkipBtnVisibility = value;
                RaisePropertyChanged("UpdateSkipBtnVisibility");
            }
        }

        Visibility _updateRemindBtnVisibility = Visibility.Collapsed;
        public Visibility UpdateRemindBtnVisibility
        {
            get
            {
                return _updateRemindBtnVisibility;
            }
            set
            {
                _updateRemindBtnVisibility = value;
                RaisePropertyChanged("UpdateRemindBtnVisibility");
            }
        }

        private Visibility _OkVisibility;
        public Visibility OkVisibility
        {
            get => _OkVisibility;
            set
            {
                SetProperty(ref _OkVisibility, value);
            }
        }

        /// <summary>
        /// Backing field for IsCheckUpdating, which is true only while the background query in
        /// StartCheck runs.
        /// </summary>
        private bool isCheckUpdating = false;

        public bool IsCheckUpdating
        {
            get
            {
                return isCheckUpdating;
            }
            set
            {
                isCheckUpdating = value;
                RaisePropertyChanged("IsCheckUpdating");
            }
        }

        public ICommand SkipCommand { get; }
        public ICommand DownloadCommand { get; }
        public ICommand RemindCommand { get; }
        public ICommand UpdateNowCommand { get; }

        public ICommand OKCommand { get; }

        public CheckUpdateViewModel(CheckUpdateView checkUpdateView)
        {
            this.checkUpdateView = checkUpdateView;
            // Subscribed before any command can run, so every way of closing the dialog passes
            // through the mandatory-update check.
            this.checkUpdateView.Closed += CheckUpdateView_Closed;
            this.UpdateTip = ResourceManager.GetResourceValue("Update_Checking");
            this.SkipCommand = new RelayCommand(()=> {
                this.OnSkipCommand();
            },null);
            this.RemindCommand = new RelayCommand(() => {
                this.OnRemindCommand();
            }, null);
            this.UpdateNowCommand = new RelayCommand(() => {
                this.OnUpdateNowCommand();
            }, null);
            this.OKCommand = new RelayCommand(() => {
                this.OnOKCommand();
            }, null);
            this.DownloadCommand = new RelayCommand(() =>
            {
                this.OnDonloadNewVersion();
            });
        }

        private void CheckUpdateView_Closed(object sender, EventArgs e)
        {
            // Example: MustUpdate is true and the user closes the window with the title bar, so
            // _isOpenUpdateWindow is false and the application is told to quit; with UpdateData
            // null nothing is published.
            if (!this._isOpenUpdateWindow && (this.UpdateData != null && this.UpdateData.MustUpdate) == true)
            {
                EventTool.GetEvent<EventQuitSoftware>().Publish();
            }
            this.checkUpdateView.Close();
        }

        private void OnDonloadNewVersion()
        {
            WebTool.OpenWebPage(URL_DownloadFromWeb);
        }

        private void OnOKCommand()
        {
            this.checkUpdateView.Close();
        }


        /// <summary>
        /// Ends in one of three ways: it opens the in-app update window, opens the download page,
        /// or returns after the bind-device error window.
        /// </summary>
        private void OnUpdateNowCommand()
        {
            _gA4.Tracing("Update_Show", "US_Update_Now", "1");

            bool openUpdateWindow = false;
            // If NewVersion does not parse, openUpdateWindow stays false and the download page is
            // opened.
            if (System.Version.TryParse(this.NewVersion, out Version newVersion))
            {
                if (!UMSCenter.User.Token.IsNullOrEmpty())
                {
                    // Logged-in users: trial and unactivated users always get the update window;
                    // other types not listed fall through to the download page.
                    switch (UMSCenter.UserType)
                    {
                        case UserType.Trial:
                        case UserType.UnActivated:
                            {
                                openUpdateWindow = true;
                                break;
                            }

                        case UserType.Activated:
                            {
                                // Example: activated version 3.2 and new version 3.5 give the
                                // update window; new version 4.0 shows the error window, which
                                // either stops here when it returns false or leaves
                                // openUpdateWindow false, so the download page opens.
                                if (!System.Version.TryParse(UMSCenter.ActivityInfo.Version, out Version activityversion) || newVersion.Major <= activityversion.Major)
                                {
                                    openUpdateWindow = true;
                                }
                                else if (!CommonWindowTool.OpenBindDeviceErrorWindow(OrderStatusType.NotSupportVersion, UMSCenter.ActivityInfo.Version, NewVersion))
                                {
                                    return;
                                }
                                break;
                            }

                        // Any other user type goes to the download page.
                        default:
                            break;
                    }
                }
                else
                {
                    // Not logged in: the update window is used when the new major is not above the
                    // Product_Version major, or when AutoUpdate.IsConverInstall is false. Example:
                    // current 2.1, new 3.0 with IsConverInstall true opens the download page
                    // instead.
                    bool isCurVersionParsed = System.Version.TryParse(this.GetResourceStringValue("Product_Version"), out Version curVersion);
                    if ((isCurVersionParsed && newVersion.Major <= curVersion.Major) || !AutoUpdate.Instance.IsConverInstall)
                    {
                        openUpdateWindow = true;
                    }
                }
            }

            if (!openUpdateWindow)
            {
                WebTool.OpenWebPage(URL_DownloadFromWeb);
                return;
            }

            // Must be set before Close so CheckUpdateView_Closed skips the quit event; it is reset
            // right after because the close has already been handled.
            _isOpenUpdateWindow = true;

            // Clears the skip flag that OnSkipCommand sets, so later manual checks show the Skip
            // button again.
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.IsNotAccepetUpdate, false, true);
            checkUpdateView.Close();
            this._isOpenUpdateWindow = false;
            var isMustUpdate = this.UpdateData?.MustUpdate ?? false;
            UpdateView updateView = new UpdateView();
            updateView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Only a visible main window is used as owner.
            updateView.Owner = Application.Current.MainWindow?.IsVisible == true ? Application.Current.MainWindow : null;
            // Without a visible main window, CenterOwner has nothing to centre on, so the screen is used.
            if (updateView.Owner != null)
                updateView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            else
                updateView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // isMustUpdate and linkwebhttp are read after the dialog closed; closing does not
            // clear them.
            UpdateViewModel updateViewModel = new UpdateViewModel(updateView, isMustUpdate, linkwebhttp);
            updateView.DataContext = updateViewModel;
            updateView.ShowDialogEX();
        }

        private void OnRemindCommand()
        {
            _gA4.Tracing("Update_Show", "US_Remind_Me_Later", "1");
            this.checkUpdateView.Close();
        }

        private void OnSkipCommand()
        {
            _gA4.Tracing("Update_Show", "US_Skip_Version", "1");
            // The flag hides the Skip button on later manual checks, and the version is stored
            // alongside it.
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.IsNotAccepetUpdate, true, true);
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.NotAccepetUpdateVersion, this.NewVersion, true);
            this.checkUpdateView.Close();
        }

        public bool IsManual { get; internal set; }
        /// <summary>
        /// Callers set UpdateData, IsManual and IsCrossVersion before this, because
        /// QuerySoftWareUpate reads them.
        /// </summary>
        public void StartCheck()
        {
            _gA4.Tracing("Update_Show", "US_Show", "1");
            ClearUpdateInfo();
            // With preloaded data the display is built synchronously on the caller's thread, and
            // true tells QuerySoftWareUpate not to query.
            if (this.UpdateData != null)
                QuerySoftWareUpate(true);
            else
            {
                IsCheckUpdating = true;
                // The query runs off the caller's thread; IsCheckUpdating is cleared only after
                // QuerySoftWareUpate returns.
                FunctionInvoke.InvokeByThread(() =>
                {
                    QuerySoftWareUpate(false);
                    IsCheckUpdating = false;
                });
            }
        }

        private void ClearUpdateInfo()
        {
            // Resets the values shown, so nothing from an earlier check stays visible while the
            // new one runs.
            UpdateTip = ResourceManager.GetResourceValue("Update_Checking");
            linkwebhttp = "";
            UpdateInfo = "";
            NewVersion = "";
        }



        /// <summary>
        /// 检查升级信息
        /// </summary>
        private bool QuerySoftWareUpate(bool isAtuoUpdate)
        {
            bool isCheckUpdating = false;
            // Only queries when StartCheck found no preloaded UpdateData; otherwise the existing
            // object is displayed.
            if (!isAtuoUpdate)
                UpdateData = AutoUpdate.Instance.QuerySoftwareUpate(false);
            if (this.UpdateData.IsHasUpdate)
            {
                // The detail object picks the release log that matches the current UI culture and
                // supplies the log text, version and both links.
                var detail = new UpdateDetailViewModel(this.UpdateData, LanguageSwitchTool.Instance.CultureName);
                this.UpdateInfo = detail.Releaselog;
                this.NewVersion = detail.Version.ToString();
                this.linkwebhttp = detail.UpdateUri;
                this.URL_DownloadFromWeb=detail.NewExeDownloadUrl;
                Version newVersion = new Version();
                Version.TryParse(this.NewVersion, out newVersion);

                string cur = GetResourceStringValue("Product_Version");
                Version curVersion = new Version();
                Version.TryParse(cur, out curVersion);

                //界面展示：
                if (this.IsCrossVersion)
                {
                    this.UpdateTip = string.Format(ResourceManager.GetResourceValue("Update_NewVersion_Lead"), ResourceManager.GetResourceValue("Software_Name"));
                }
                else if (this.UpdateData.MustUpdate)
                {
                    // Mandatory update: only Update Now is offered.
                    this.UpdateTip = string.Format(ResourceManager.GetResourceValue("Update_Force_Warning"), ResourceManager.GetResourceValue("Software_Name"));
                    this.UpdateNowBtnVisibility = Visibility.Visible;
                    this.UpdateSkipBtnVisibility = Visibility.Collapsed;
                    this.UpdateRemindBtnVisibility = Visibility.Collapsed;
                    this.OkVisibility = Visibility.Collapsed;
                }
                else
                {
                    this.UpdateTip = string.Format(ResourceManager.GetResourceValue("Update_NewVersion_Lead"), ResourceManager.GetResourceValue("Software_Name"));
                    if (this.UpdateData.IsNotify)
                    {
                        // A manual check never sets the Remind button here, and hides Skip once a
                        // version has already been skipped; an automatic check shows Update Now,
                        // Skip and Remind.
                        if (IsManual)
                        {
                            bool isNotAccecpetUpdate = ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.Setting, CSecondNodeKey.IsNotAccepetUpdate);
                            this.UpdateNowBtnVisibility = Visibility.Visible;
                            this.UpdateSkipBtnVisibility = isNotAccecpetUpdate ? Visibility.Collapsed : Visibility.Visible;
                            this.OkVisibility = Visibility.Collapsed;
                        }
                        else
                        {
                            this.UpdateNowBtnVisibility = Visibility.Visible;
                            this.UpdateSkipBtnVisibility = Visibility.Visible;
                            this.UpdateRemindBtnVisibility = Visibility.Visible;
                            this.OkVisibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        // Update available but not marked for notification: only Update Now is
                        // shown.
                        this.UpdateNowBtnVisibility = Visibility.Visible;
                        this.UpdateSkipBtnVisibility = Visibility.Collapsed;
                        this.UpdateRemindBtnVisibility = Visibility.Collapsed;
                        this.OkVisibility = Visibility.Collapsed;
                    }
                }
            }
            else
            {
                // No update: the tip tells a failed check apart from being current, all three
                // update buttons are hidden, and OkVisibility is left unchanged.
                this.UpdateInfo = "";
                switch (this.UpdateData.UpdateState)
                {
                    case UpdateStatueEnum.Failed:
                        this.UpdateTip = string.Format(ResourceManager.GetResourceValue("Update_Checking_Failed"), ResourceManager.GetResourceValue("Software_Name"));
                        break;
                    default:
                        this.UpdateTip = string.Format(ResourceManager.GetResourceValue("Update_Latest"), ResourceManager.GetResourceValue("Software_Name"));
                        break;
                }
                this.UpdateNowBtnVisibility = Visibility.Collapsed;
                this.UpdateSkipBtnVisibility = Visibility.Collapsed;
                this.UpdateRemindBtnVisibility = Visibility.Collapsed;
            }
            return isCheckUpdating;
        }


    }
}
