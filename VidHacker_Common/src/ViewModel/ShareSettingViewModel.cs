/*
 * A view model for the settings of one shared item. It holds a share_item record and mirrors its
 * share flag, password flag and password into bindable properties. Each of its three commands
 * awaits a UMSCenter request keyed by the record's share_id. On a response with Code 200, the
 * command replaces the held record with response.data and updates the matching properties.
 * Otherwise it puts the response message or UMSCenter.LastErrors into Tip and shows the top tip
 * when that text is non-empty. Busy flags disable the toggles, or block a repeat reset, while a
 * request runs, and GetShareitem returns the latest record.
 */
using System;
using System.Windows.Input;
using System.Windows;
using Project.Structure.SModel;
using Utilities.Extensions;
using Core.UMS;
using Core.UMS.Model.ShareModels;

namespace VidHacker_Common.ViewModel
{
    public class ShareSettingViewModel:ModuleBase
    {
        /// <summary>
        /// Starts as the constructor argument and is replaced by response.data after each
        /// successful request, so later requests and GetShareitem use the newest record.
        /// </summary>
        private share_item _orginData;
        #region 属性
        private bool _isAllowShare;
        /// <summary>
        /// 是否允许共享
        /// </summary>
        public bool IsAllowShare
        {
            get
            {
                return _isAllowShare;
            }

            set
            {
                SetProperty(ref _isAllowShare, value, "IsAllowShare");
            }
        }

        private bool _isAccessPw;
        public bool IsAccessPw
        {
            get
            {
                return _isAccessPw;
            }

            set
            {
                SetProperty(ref _isAccessPw, value, "IsAccessPw");
            }
        }

        private string _fileName;
        public string FileName
        {
            get { return _fileName; }
            set
            {
                SetProperty(ref _fileName, value, "FileName");
            }
        }

        private string _password;
        public string Password
        {
            get
            {
                return _password;
            }

            set
            {
                SetProperty(ref _password, value, "Password");
            }
        }

        private bool _isRestting;
        public bool IsRestting
        {
            get
            {
                return _isRestting;
            }

            set
            {
                SetProperty(ref _isRestting, value, "IsRestting");
            }
        }

        private string _tip;
        /// <summary>
        /// 提示文字
        /// </summary>
        public string Tip
        {
            get
            {
                return _tip;
            }

            set
            {
                SetProperty(ref _tip, value, "Tip");
            }
        }

        /// <summary>
        /// Starts collapsed. The handlers switch it to Visible only when Tip holds text after a
        /// request.
        /// </summary>
        private Visibility _isShowTopTip=Visibility.Collapsed;
        public Visibility IsShowTopTip
        {
            get
            {
                return _isShowTopTip;
            }

            set
            {
                SetProperty(ref _isShowTopTip, value, "IsShowTopTip");
            }
        }

        private bool _isSettingShareStatus;
        public bool IsSettingShareStatus
        {
            get
            {
                return _isSettingShareStatus;
            }

            // Each set recomputes IsToggleBtnEnable, so both toggles stay disabled while either
            // the share request or the password request is pending.
            set
            {
                SetProperty(ref _isSettingShareStatus, value, "IsSettingShareStatus");
                SetToggleBtnEable();
            }
        }
        private bool _isSettingPwStatus;
        public bool IsSettingPwStatus
        {
            get
            {
                return _isSettingPwStatus;
            }

            set
            {
                SetProperty(ref _isSettingPwStatus, value, "IsSettingPwStatus");
                SetToggleBtnEable();
            }
        }

        /// <summary>
        /// True by default, so the toggles are usable until a request starts.
        /// </summary>
        private bool _isToggleBtnEnable=true;
        public bool IsToggleBtnEnable
        {
            get
            {
                return _isToggleBtnEnable;
            }

            set
            {
                SetProperty(ref _isToggleBtnEnable, value, "IsToggleBtnEnable");
            }
        }

        #endregion
        public ICommand ResetPasswordCommand { get; set; }
        public ICommand AllowShareCommand { get; set; }
        public ICommand AccessPwCommand { get; set; }
        /// <summary>
        /// originData must not be null, because Init reads its fields straight away. Init runs last
        /// and loads the flags and password from the record.
        /// </summary>
        public ShareSettingViewModel(share_item originData,string fileName)
        {
            _orginData = originData;
            FileName = fileName;
            ResetPasswordCommand = new RelayCommand(OnReset);
            AllowShareCommand = new RelayCommand(OnSetShareStatus);
            AccessPwCommand = new RelayCommand(OnSetPasswordStatus);
            Init();
        }

        /// <summary>
        /// Sends password status 2 to turn protection on when it is off, and 1 to turn it off when
        /// it is on. This matches Init, which reads password_status 2 as on. IsAccessPw flips only
        /// after a Code 200 reply, so a failed call leaves the toggle where it was.
        /// IsSettingPwStatus brackets the await in both branches.
        /// </summary>
        private async void OnSetPasswordStatus()
        {
            IsSettingPwStatus = true;
            // Ends as "Off" when turning protection on succeeds or turning it off fails. It stays
            // "On" in the other two cases and is passed to Tracing after either branch.
            string passwordLabel = "On";
            if (IsAccessPw==false)
            {
                ShareItemResponse response = await UMSCenter.SetShareItemPassowrdAsync(_orginData.share_id, 2);
                if (response != null && response.Code == 200)
                {
                    passwordLabel = "Off";
                    _orginData = response.data;
                    IsAccessPw = true;
                    // The password is taken from the returned record, not from anything typed
                    // locally.
                    Password = _orginData.share_password;
                }
                else
                {
                    //无法获取网络
                    if (response != null)
                    {
                        Tip = response.Message;
                    }
                    else
                    {
                        Tip = UMSCenter.LastErrors;
                    }
                    // An empty Tip, such as a null or empty LastErrors, keeps the top tip hidden.
                    if (!string.IsNullOrEmpty(Tip))
                    {
                        IsShowTopTip = Visibility.Visible;
                    }
                }
                IsSettingPwStatus = false;
            }
            else
            {
                ShareItemResponse response = await UMSCenter.SetShareItemPassowrdAsync(_orginData.share_id, 1);
                if (response != null && response.Code == 200)
                {
                    _orginData = response.data;
                    IsAccessPw = false;
                    Password = _orginData.share_password;
                }
                else
                {
                    passwordLabel = "Off";
                    //无法获取网络
                    if (response != null)
                    {
                        Tip = response.Message;
                    }
                    else
                    {
                        Tip = UMSCenter.LastErrors;
                    }
                    if (!string.IsNullOrEmpty(Tip))
                    {
                        IsShowTopTip = Visibility.Visible;
                    }
                }
                IsSettingPwStatus = false;
            }
            _gA4.Tracing("File_History", "FH_Share_Setting_Password", "Switch:{0}".FormatEx(passwordLabel));
        }

        /// <summary>
        /// Sends status 0 to stop sharing when IsAllowShare is true, and 1 to allow sharing
        /// otherwise. Only the enabling path refreshes Password from the returned record.
        /// IsSettingShareStatus is true during the await, which disables both toggles.
        /// </summary>
        private async void OnSetShareStatus()
        {
            IsSettingShareStatus = true;
            // Ends as "Off" after a successful disable or a failed enable. It stays "On" after a
            // successful enable or a failed disable.
            string stateLabel = "On";

            if (IsAllowShare==true)
            {
                ShareItemResponse response = await UMSCenter.SetShareItemStatusAsync(_orginData.share_id, 0);
                if (response != null && response.Code == 200)
                {
                    _orginData = response.data;
                    IsAllowShare = false;
                    stateLabel = "Off";
                }
                else
                {
                    //无法获取网络
                    if (response != null)
                    {
                        Tip = response.Message;
                    }
                    else
                    {
                        Tip = UMSCenter.LastErrors;
                    }
                    if (!string.IsNullOrEmpty(Tip))
                    {
                        IsShowTopTip = Visibility.Visible;
                    }
                }
                IsSettingShareStatus = false;
            }
            else
            {
                ShareItemResponse response = await UMSCenter.SetShareItemStatusAsync(_orginData.share_id, 1);
                if (response != null && response.Code == 200)
                {
                    _orginData = response.data;
                    IsAllowShare = true;
                    Password = _orginData.share_password;
                }
                else
                {
                    stateLabel = "Off";
                    //无法获取网络
                    if (response != null)
                    {
                        Tip = response.Message;
                    }
                    else
                    {
                        Tip = UMSCenter.LastErrors;
                    }
                    if (!string.IsNullOrEmpty(Tip))
                    {
                        IsShowTopTip = Visibility.Visible;
                    }
                }
                IsSettingShareStatus = false;
            }
            _gA4.Tracing("File_History", "FH_Share_Setting_Visible", "Switch:{0}".FormatEx(stateLabel));
        }

        /// <summary>
        /// An access_status of 0 means not shared, and any other value means shared. A
        /// password_status of 2 means a password is required, so a value of 1 reads as not
        /// required.
        /// </summary>
        private void Init()
        {
            IsAllowShare = _orginData.access_status != 0L;
            IsAccessPw = _orginData.password_status == 2;
            Password = _orginData.share_password;
        }

        /// <summary>
        /// IsRestting acts as a guard: a second click while a reset is in flight returns at once.
        /// On Code 200 the new password replaces the old one and Tip gets a resource message about
        /// the change, so the top tip appears on success as well as on failure.
        /// </summary>
        private async void OnReset()
        {
            if (IsRestting==true)
            {
                return;
            }
            IsRestting = true;
            // Becomes "1" only when the reset returns Code 200, and stays "0" otherwise.
            string resetLabel = "0";
            ShareItemResponse response = await UMSCenter.ResetShareItemPassowrdAsync(_orginData.share_id);
            if (response != null && response.Code == 200)
            {
                resetLabel = "1";
                _orginData = response.data;
                Password = response.data.share_password;
                Tip = GetResourceStringValue("Cloud_Share_Access_ChangeTip");
            }
            else
            {
                //无法获取网络
                if (response != null)
                {
                    Tip = response.Message;
                }
                else
                {
                    Tip = UMSCenter.LastErrors;
                }
            }
            
            _gA4.Tracing("File_History", "FH_Share_Setting_Password_Reset", "R:{0}".FormatEx(resetLabel));

            if (!string.IsNullOrEmpty(Tip))
            {
                    IsShowTopTip = Visibility.Visible;
            }
                // Cleared only after Tip has been handled, which allows another reset.
                IsRestting = false;
        }
        /// <summary>
        /// True only when neither the share request nor the password request is running. Both busy
        /// setters call this after storing their value.
        /// </summary>
        private void SetToggleBtnEable()
        {
            IsToggleBtnEnable = !IsSettingShareStatus && !IsSettingPwStatus;
        }

        /// <summary>
        /// Returns the held record, which after any successful request is the latest response.data
        /// rather than the constructor argument.
        /// </summary>
        internal share_item GetShareitem()
        {
            return _orginData;
        }
    }
}
