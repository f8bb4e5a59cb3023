/*
 * Shows invite-campaign web pages in modal WebViewWindows and reacts to the messages those pages
 * send back. Three entry points open a popup with the current language and, when the user is
 * logged in, the user token: a one-time invited-user prompt, an end-of-campaign offer, and an
 * invite info page that RefreshInvitedInfo can reload after login. All windows share one message
 * handler. It records analytics events, calls the most recently supplied login callback, or opens
 * a purchase page built from a link the page sends. _surveyWindow holds the open window while
 * ShowDialog blocks and is cleared afterwards.
 */
using System;
using Core.GA4Tracing;
using System.Windows;
using Project.Structure.SPrism;
using VidHacker_Common.View;
using static Resource.Utilities.URLManager;
using System.Text.Json;
using Resource.Utilities;
using Core.UMS;
using Utilities.Config;
using Utilities.Extensions;
using Utilities.AppTool;
using Utilities.TWeb;

namespace VidHacker_Common.Utilities
{
    /// <summary>
    /// 新用户两步弹窗管理工具 (例如新用户欢迎弹窗)
    /// </summary>
    public class NewUserManager
    {
        private static readonly string Host = "http://app.example/";

        public static readonly string URL_InviteConfig = string.Format("{0}/invite-campaign.htm?", Host);

        /// <summary>
        /// Set only while a CheckBeInvited or CheckInvitedInfo dialog is open; RefreshInvitedInfo
        /// and the login callback use it.
        /// </summary>
        private WebViewWindow _surveyWindow;
        /// <summary>
        /// Each Check method replaces this, so the message handler calls the callback from the
        /// latest caller.
        /// </summary>
        private Action<WebViewWindow> _NeedLogin;
        private IGA4Service _gA4;

        #region Singleton
        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        public static NewUserManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new NewUserManager();
                }

                return _instance;
            }
        }

        private static NewUserManager _instance = null;

        public NewUserManager()
        {
            _gA4 = ServiceLocator.GetInstance<IGA4Service>();
        }

        #endregion

        /// <summary>
        /// 弹框邀请码
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="NeedLogin"></param>
        public void CheckBeInvited(Window parent, Action<WebViewWindow> NeedLogin)
        {
            _NeedLogin = NeedLogin;

            // Shows only when an invite code exists and the IsShowBeInvitedPop config flag is
            // still false; the flag is set after the dialog closes, so the prompt appears once.
            if ((!SoftwareInfo.InviteCode.IsNullOrEmpty()) && !ConfigTool.Instance.GetValueOfNode<bool>(CRootKey.MainView, CSecondNodeKey.IsShowBeInvitedPop))
            {
                _gA4.Tracing("Invite_Compaign", "Invite_Compaign_Login_Guide_View", "1");

                string token = UMSCenter.User.Token;
                var result = parent.IsLoaded;
                var url = GetUrlBeInvited();
                _surveyWindow = new WebViewWindow(url);
                _surveyWindow.Width = 610;
                _surveyWindow.Height = 554;
                _surveyWindow.Owner = parent;
                _surveyWindow.OnWebMessageReceived += SurveyWindow_OnWebMessageReceived;
                // Blocks until the window closes; page messages reach
                // SurveyWindow_OnWebMessageReceived in the meantime.
                _surveyWindow.ShowDialog();
                // Cleared so RefreshInvitedInfo leaves the closed window alone.
                _surveyWindow = null;
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.MainView, CSecondNodeKey.IsShowBeInvitedPop, true);
            }
        }

        /// <summary>
        /// 前端 h5 返回
        /// </summary>
        /// <param name="actionName"></param>
        /// <param name="doc"></param>
        private void SurveyWindow_OnWebMessageReceived(string actionName, JsonDocument doc)
        {
            // Action names not matched below are ignored.
            if (actionName == "Invite_Compaign_Click_Login_Get")
            {
                _gA4.Tracing("Invite_Compaign", "Invite_Compaign_Click_Login_Get", "1");
                // Passes the stored window rather than the sender; CheckBeEnd never stores its
                // window there.
                _NeedLogin?.Invoke(_surveyWindow);
            }
            else if (actionName == "Invite_Compaign_Click_Copy")
            {
                _gA4.Tracing("Invite_Compaign", "Invite_Compaign_Click_Copy", "1");
            }
            else if (actionName == "Invite_Compaign_Login_guide_Click")
            {
                _gA4.Tracing("Invite_Compaign", "Invite_Compaign_Login_guide_Click", "1");
                _NeedLogin?.Invoke(_surveyWindow);
            }
            else if (actionName == "Invite_Compaign_Offer_View_Claim")
            {
                string ab_action = "";
                // Expects a message shaped like {"params":{"link":"..."}}; a missing field leaves
                // ab_action empty, and nothing happens.
                if (doc.RootElement.TryGetProperty("params", out var paramsElement) && paramsElement.TryGetProperty("link", out var linkElement))
                {
                    ab_action = linkElement.GetString();
                }
                if (!string.IsNullOrEmpty(ab_action))
                {
                    _gA4.Tracing("Invite_Compaign", "Invite_Compaign_Offer_View_Claim", "1");
                    URLManager.SetSwid(SwidType.send_thanks_to_invite);
                    string url = URLManager.GetBuyURLParam(ab_action); //原来地址是在buy的地址后面加上token 但是邀请活动不一样，是有挂载地址，挂载地址后面有个token
                    WebTool.OpenWebPage(url + UMSCenter.GetUserToken2());
                }
            }
        }

        /// <summary>
        /// 弹框邀请码结束活动弹框
        /// </summary>
        public void CheckBeEnd(Window parent, Action<WebViewWindow> NeedLogin = null)
        {
            _NeedLogin = NeedLogin;
            var url = GetUrlBeInvitedEnd();

            // Logged every time the end popup opens; unlike CheckBeInvited, no once-only flag
            // applies here.
            _gA4.Tracing("Invite_Compaign", "Invite_Compaign_Offer_View", "1");

            var testwin = new WebViewWindow(url);

            // Without an owner, the window is centered on the screen instead.
            if (parent != null)
            {
                testwin.Owner = parent;
            }
            else
            {
                testwin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            //窗口宽高要恒定 532 576 
            testwin.Height = 576;
            testwin.Width = 532;
            testwin.OnWebMessageReceived += SurveyWindow_OnWebMessageReceived;
            testwin.ShowDialog();
            // Cleared once the window closes, however it was closed.
            UMSCenter.IsNewUser_2606 = false;
            _surveyWindow = null;
        }
        /// <summary>
        /// 弹框邀请码
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="NeedLogin"></param>
        public void CheckInvitedInfo(Window parent, Action<WebViewWindow> NeedLogin)
        {
            var url = GetUrlInvited();
            _NeedLogin = NeedLogin;
            // Because ShowDialog blocks, this branch is taken only for a call made while such a
            // dialog is open; the page is reloaded instead of a second window being opened.
            if (_surveyWindow != null)
            {
                _surveyWindow.Reload(url);
            }
            else
            {
                // Failures while creating or showing the window are swallowed and the field is
                // reset, so a later call can try again.
                try
                {
                    _surveyWindow = new WebViewWindow(url);
                    _surveyWindow.Owner = parent; //Max缩放需要添加
                    _surveyWindow.OnWebMessageReceived += SurveyWindow_OnWebMessageReceived;
                    _surveyWindow.ShowDialog();
                    _surveyWindow = null;
                }
                catch (Exception ex)
                {
                    _surveyWindow = null;
                }
            }
        }

        /// <summary>
        /// 登录后刷新页面
        /// </summary>
        public void RefreshInvitedInfo()
        {
            // Does nothing when no stored dialog is open.
            if (_surveyWindow != null)
            {
                var url = GetUrlInvited();

                _surveyWindow.Reload(url);
            }
        }

        /// <summary>
        /// Example: language en and token abc give URL_InviteConfig +
        /// "lang=en&amp;pop=sign&amp;token=abc"; without a token that last part is left off. The
        /// three URL builders differ only in the pop value: sign, end or home.
        /// </summary>
        private string GetUrlBeInvited()
        {
            var LanguageStr = LanguageSwitchTool.Instance.LanguageFullNameOfService;

            string url = URL_InviteConfig + $"lang={LanguageStr}" + "&pop=sign";
            if (!string.IsNullOrEmpty(UMSCenter.User.Token))
            {
                url = url + $"&token={UMSCenter.User.Token}";
            }
            return url;
        }

        private string GetUrlBeInvitedEnd()
        {
            var LanguageStr = LanguageSwitchTool.Instance.LanguageFullNameOfService;

            string url = URL_InviteConfig + $"lang=" + LanguageStr + "&pop=end";
            if (!string.IsNullOrEmpty(UMSCenter.User.Token))
            {
                url = url + $"&token=" + UMSCenter.User.Token;
            }
            return url;
        }

        private string GetUrlInvited()
        {
            var LanguageStr = LanguageSwitchTool.Instance.LanguageFullNameOfService;

            string url = URL_InviteConfig + $"lang={LanguageStr}" + "&pop=home";
            if (!string.IsNullOrEmpty(UMSCenter.User.Token))
            {
                url = url + $"&token={UMSCenter.User.Token}";
            }
            return url;
        }
    }
}
