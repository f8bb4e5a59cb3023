/*
 * Handles email and password sign-in on the login window, extending the third-party login view
 * model. The constructor either restores the saved email and password from configuration or takes
 * an email handed in, and for non-CN stations it starts fetching the Google authorization URL in
 * the background. OnSignIn checks the fields, saves the email, then logs in on a worker thread. On
 * success it stores or clears the saved password, tracks analytics, loads user info and may open a
 * discount or new-user dialog. Sign-up and forgot-password commands hand navigation to the
 * window's LoginViewModel.
 */
using Core.GA4Tracing;
using Core.UMS;
using Project.Structure.SEnum;
using Project.Structure.SModel;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Utilities.Config;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using Utilities.UI.UI;
using Utilities.TWeb;
using VidHacker_Common.Utilities;
using VidHacker_Common.View;
using VidHacker_Common.ViewModel.Buy;
using Resource.Utilities;

namespace VidHacker_Common.ViewModel.Account
{
    internal class SignInControlViewModel : ThirdParyLoginControlViewModel
    {
        public static string DeviceName => "Win(AllaZo)";

        private string email;
        public string Email
        {
            get { return email; }

            // SetProperty is given TypeIn as a callback, so editing either field clears the error
            // text and both field error flags.
            set { SetProperty(ref email, value, typein: TypeIn); }
        }
        private string password;
        public string Password
        {
            get { return password; }

            set { SetProperty(ref password, value, typein: TypeIn); }
        }
        private void TypeIn()
        {
            ErrorTip = "";
            BErrorTip = null;
            EmailError = false;
            PasswordError = false;
        }
        private bool _rememberPasswored;
        public bool RememberPasswored
        {
            get { return _rememberPasswored; }

            set { SetProperty(ref _rememberPasswored, value); }
        }

        /// <summary>
        /// Called after a successful login. It writes the typed password to configuration when
        /// RememberPasswored is set and otherwise stores an empty string, so an unticked box also
        /// removes a previously saved password.
        /// </summary>
        private void OnRememberPasswordChanged()
        {
            if (_rememberPasswored)
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.CoreConfig, CSecondNodeKey.CoreConfig_UMSUserInfo_Password, this.Password, true);
            else
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.CoreConfig, CSecondNodeKey.CoreConfig_UMSUserInfo_Password, "", true);

        }
        private bool _emailError;
        public bool EmailError
        {
            get { return _emailError; }
            set { SetProperty(ref _emailError, value); }
        }

        private bool _passwordError;
        public bool PasswordError
        {
            get { return _passwordError; }
            set { SetProperty(ref _passwordError, value); }
        }
        private TextBlock _PrivacyContent;
        public TextBlock PrivacyContent
        {
            get { return _PrivacyContent; }
            set { SetProperty(ref _PrivacyContent, value); }
        }

        public ICommand CreateAccountCommand { get; }

        public ICommand SignInCommand { get; }

        public ICommand ForgetPassWordCommand { get; }

        public SignInControlViewModel(LoginWndow loginWndow, string email)
        {
            this.loginWndow = loginWndow;
            SignInCommand = new RelayCommand(OnSignIn);
            ForgetPassWordCommand = new RelayCommand(OnForgetPassWord);
            CreateAccountCommand = new RelayCommand(OnCreateAcocunt);

            // The Google redirect URL is prefetched in the background only outside the CN station.
            if (!IsCNStation)
            {
                PreGetRdirectThread();
            }


            // With no email passed in, both saved credentials are loaded. With an email passed in,
            // the password stays empty.
            if (string.IsNullOrEmpty(email))
            {
                Email = ConfigTool.Instance.GetValueOfNode<string>(CRootKey.CoreConfig, CSecondNodeKey.CoreConfig_UMSUserInfo_Email);
                Password = ConfigTool.Instance.GetValueOfNode<string>(CRootKey.CoreConfig, CSecondNodeKey.CoreConfig_UMSUserInfo_Password);
            }
            else
            {
                this.Email = email;
            }

            // This reads the backing field, so the box starts ticked only when a saved password
            // was restored. An email passed in leaves it unticked.
            RememberPasswored = !string.IsNullOrEmpty(password);
            LanguageSwitchTool.Instance.LanguageChangedEvent += Instance_LanguageChangedEvent;
            CreatePrivacy();
        }

        private void Instance_LanguageChangedEvent()
        {
            CreatePrivacy();
        }

        private void CreatePrivacy()
        {
            ICommand[] commands = new ICommand[] { new RelayCommand(OnPrivacy), new RelayCommand(OnTerm), new RelayCommand(OnVoid) };
            // An extra {2} placeholder is appended so the third replacement, an empty string bound
            // to OnVoid, lands at the end of the sentence. The text, command and style arrays line
            // up by index with {0}, {1} and {2}.
            string privacy = GetResourceStringValue("Login_Privacy_Desc") + "{2}";
            PrivacyContent = UITool.CreateClickTextBlock(privacy, GetResourceBrushValue("Brush_Explain_Text"), new string[] { "{0}", "{1}", "{2}" }, new string[]
{
                GetResourceStringValue("SignUp_Privacy"),GetResourceStringValue("SignUp_Terms"),""
}, commands, new string[] { "StyleFontButton12", "StyleFontButton12", "HoverImageTip" }, new Thickness(0, 0, 0, 0));
            PrivacyContent.TextAlignment = TextAlignment.Center;
            PrivacyContent.FontSize = 12;
        }
        private void OnVoid()
        {

        }
        private void OnTerm()
        {
            WebTool.OpenWebPage(GetResourceStringValue("Link_Terms"));
        }

        private void OnPrivacy()
        {
            WebTool.OpenWebPage(GetResourceStringValue("Link_Privacy"));
        }

        /// <summary>
        /// Sets the service language and then stores the Google authorization URL in
        /// GoogleDirectUrl from a worker thread.
        /// </summary>
        private void PreGetRdirectThread()
        {
            FunctionInvoke.InvokeByThread(() =>
            {
                UMSCenter.ServerAcceptLanguage(LanguageSwitchTool.Instance.LanguageFullNameOfService);
                GoogleDirectUrl = UMSCenter.googleAuth();
            }, "PreGetRdirectThread");
        }

        private void OnSignIn()
        {
            // Loading is turned on before validation and turned off again if CanSignIn fails, so
            // the button does not stay busy on an empty field.
            Loading = true;
            ErrorTip = "";
            BErrorTip = null;
            if (!CanSignIn())
            {
                Loading = false;
                return;
            }

            // Sign-ins started from the guide page record an extra invite-campaign event.
            if (loginWndow.pagesource == "Guide")
            {
                _gA4.Tracing("Invite_Compaign", "Invite_Compaign_Login_guide_Click", "1");
            }
            // The email is saved before the request, so it is remembered even when login fails.
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.CoreConfig, CSecondNodeKey.CoreConfig_UMSUserInfo_Email, this.Email, true);
            FunctionInvoke.InvokeByThread(() =>
            {
                Thread.Sleep(1000);
                UMSCenter.ServerAcceptLanguage(LanguageSwitchTool.Instance.LanguageFullNameOfService);
                // Uses the backing fields, which hold the same values as Email and Password.
                if (UMSCenter.Instance.Login(email, password, this.RememberPasswored))
                {
                    this.OnRememberPasswordChanged();
                    
                    this.loginway = "Method:email;";
                    _gA4.Tracing("Login", "Login_Contiue", loginway + "result=successfully;Type:" + _gA4.Plan);
                    GetUserInfo();
                    // After user info is fetched, a Version1 VIP user gets the discount dialog,
                    // centered on the main window or on the screen if there is none. Otherwise a
                    // user with an invite code who counts as new goes through the new-user check.
                    if (UMSCenter.Instance.IsVerion1VipUser())
                    {
                        FunctionInvoke.InvokeByMainThread(() =>
                        {
                            var get = new Get2DiscountWindow();
                            if (Application.Current.MainWindow != null)
                            {
                                get.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                get.Owner = Application.Current.MainWindow;
                            }
                            else
                            {
                                get.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            }
                            ShowDialogHelper.ShowDialogEX(get);
                        });
                    }
                    else if (!string.IsNullOrEmpty(global::Utilities.AppTool.SoftwareInfo.InviteCode) && Core.UMS.UMSCenter.IsNewUser_2606)
                    {
                        FunctionInvoke.InvokeByMainThread(() =>
                        {
                            NewUserManager.Instance.CheckBeEnd(Application.Current.MainWindow);
                        });
                    }
                }
                else
                {
                    // On failure this shows the server message or the generic unknown-error text,
                    // tracks a failed login, and writes the error code and message to trace
                    // output.
                    string error = UMSCenter.LastErrors;
                    if (!string.IsNullOrEmpty(error))
                    {
                        ErrorTip = error;
                    }
                    else
                    {
                        ErrorTip = GetResourceStringValue("Login_Error_Unknow");
                    }
                    _gA4.Tracing("Login", "Login_Contiue", "Method:email;" + TracingLabelForGA4.result_failed + ";Type:" + this._gA4.Plan);
                    System.Diagnostics.Trace.TraceWarning($"User Login Error:Code-<{UMSCenter.LastErrorCode}>;Message:<{error}>");
                }

                // Loading is cleared at the end of the worker body on both the success and failure
                // paths.
                Loading = false;
            }, "SignInThread");
        }

        /// <summary>
        /// Checks the email before the password and stops at the first empty one, so one error flag
        /// is raised per attempt. The format is not checked here.
        /// </summary>
        private bool CanSignIn()
        {
            if (string.IsNullOrEmpty(email))
            {
                EmailError = true;
                return false;
            }

            if (string.IsNullOrEmpty(password))
            {
                PasswordError = true;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Expects the window's DataContext to be a LoginViewModel. The page source is tracked only
        /// when it is set.
        /// </summary>
        private void OnCreateAcocunt()
        {
            if (!string.IsNullOrEmpty(loginWndow.pagesource))
            {
                _gA4.Tracing("Sign_Up", "Sign_Up_Button", "Way:" + loginWndow.pagesource);
            }

            (loginWndow.DataContext as LoginViewModel).GoToSignUp();
        }

        private void OnForgetPassWord()
        {
            (loginWndow.DataContext as LoginViewModel).GoToForgetPassword();
        }

        protected override void OnThirdPartLoginSuccess(string email)
        {

        }
    }
}
