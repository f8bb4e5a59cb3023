/*
 * View model for the final sign-up step, where the user enters a name and password for the email
 * carried over from the previous step and accepts the terms. OnContinue checks the fields in order
 * and then registers through UMSCenter on a background thread, reporting server errors under the
 * password field. Commands move back to the sign-up step through the login window's LoginViewModel
 * or open help, privacy and terms pages. The agreement text is rebuilt on language changes.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using Project.Structure.SModel;
using Resource.Utilities;
using UI.Controls.Controls;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using Utilities.TWeb;
using Utilities.UI.UI;
using VidHacker_Common.View;

namespace VidHacker_Common.ViewModel.Account
{
    internal class SignUpSuccessControlViewModel : ModuleBase
    {
        private LoginWndow loginWndow;
        private string _email;
        private string name;
        private string passward;
        private bool _loading;
        /// <summary>
        /// The agreement box starts checked, so registration proceeds unless the user unticks it.
        /// </summary>
        private bool isArgee = true;
        private string _emailErrorTip;
        private string nameErrorTip;
        private string passwardErrorTip;
        public object AgreeContent { get; set; }

        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }

        /// <summary>
        /// Editing the name or password clears that field's error tip so a corrected value is not
        /// shown as wrong.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                NameErrorTip = "";
                SetProperty(ref name, value);
            }
        }

        public string Passward
        {
            get { return passward; }
            set {
                PasswardErrorTip = "";
                SetProperty(ref passward, value); }
        }

        public bool IsArgee
        {
            get { return isArgee; }
            set { SetProperty(ref isArgee, value); }
        }

        public bool Loading
        {
            get { return _loading; }
            set
            {
                SetProperty(ref _loading, value);
            }
        }

        public string EmailErrorTip
        {
            get { return _emailErrorTip; }
            set { SetProperty(ref _emailErrorTip, value); }
        }

        public string NameErrorTip
        {
            get { return nameErrorTip; }
            set { SetProperty(ref nameErrorTip, value); }
        }

        public string PasswardErrorTip
        {
            get { return passwardErrorTip; }
            set { SetProperty(ref passwardErrorTip, value); }
        }

        public ICommand CommandContinue { get; set; }
        public ICommand LearnMoreFsCommand { get; set; }
        public ICommand CommandBack { get; set; }
        public SignUpSuccessControlViewModel(LoginWndow loginWndow, string email)
        {
            this.loginWndow = loginWndow;
            Email = email;
            InitContent();
            LanguageSwitchTool.Instance.LanguageChangedEvent += Instance_LanguageChangedEvent;
            CommandContinue = new RelayCommand(OnContinue);
            LearnMoreFsCommand = new RelayCommand(OnLearnMoreFs);
            CommandBack = new RelayCommand(OnBack);
        }

        private void OnBack()
        {
            (loginWndow.DataContext as LoginViewModel).GoToSignUp();
        }

        private void OnLearnMoreFs()
        {
            WebTool.OpenWebPage(GetResourceStringValue("Account_LearnMore_URL"));
        }

        private void Instance_LanguageChangedEvent()
        {
            InitContent();
        }

        /// <summary>
        /// Checks the email, then the name, then the password, and shows only the first failure.
        /// When the agreement is unticked it does nothing at all, with no tip.
        /// </summary>
        private void OnContinue()
        {
            NameErrorTip = "";
            PasswardErrorTip = "";
            if (!string.IsNullOrEmpty(Email))
            {
                if (!string.IsNullOrEmpty(name))
                {
                    // The password needs at least 8 characters, one ASCII letter and one digit:
                    // "abcdefg1" passes, while "abcdefgh" (no digit) and "abc1" (too short) get
                    // the invalid-password tip.
                    if (!string.IsNullOrEmpty(Passward) && passward.Length >= 8 && Regex.IsMatch(Passward, "[a-zA-Z]{1,}") && Regex.IsMatch(Passward, "[0-9]{1,}"))
                    {
                        if (IsArgee)
                        {
                            Loading = true;
                            // Registration runs off the UI thread; Loading stays true until the
                            // final callback clears it, whether the call succeeded, failed or
                            // threw.
                            FunctionInvoke.InvokeByThread(() =>
                            {
                                // The service language is set before the register call so any
                                // server error text comes back in the current UI language.
                                Core.UMS.UMSCenter.ServerAcceptLanguage(LanguageSwitchTool.Instance.LanguageFullNameOfService);
                                if (!Core.UMS.UMSCenter.Instance.UMSRegister(Email, passward, passward, name, true))
                                {
									FunctionInvoke.InvokeByMainThread(() =>
									{
										// Server errors are shown under the password field and
										// traced with the failed label; UI-bound properties are
										// updated through the main thread.
										PasswardErrorTip = Core.UMS.UMSCenter.LastErrors;
										string sendlabel = Project.Structure.SEnum.TracingLabelForGA4.result_failed + ":Error:" + Core.UMS.UMSCenter.LastErrors;
										_gA4.Tracing("Sign_Up", "Sign_Up_Account_Create", sendlabel);
									});
                                }
                                else
                                {
									 _gA4.Tracing("Sign_Up", "Sign_Up_Account_Create", "Result:Successfully");
									 // After a successful registration, the new-user check runs
									 // only when an invite code is present and UMSCenter reports
									 // IsNewUser_2606.
									 if (!string.IsNullOrEmpty(global::Utilities.AppTool.SoftwareInfo.InviteCode) && Core.UMS.UMSCenter.IsNewUser_2606)
                                    {
                                        FunctionInvoke.InvokeByMainThread(() =>
                                        {
                                            VidHacker_Common.Utilities.NewUserManager.Instance.CheckBeEnd(Application.Current.MainWindow);
                                        });
									}
                                }
                            }, "register", error =>
                            {
                                // Exceptions from the registration thread are only traced; the
                                // user sees no tip for them.
                                System.Diagnostics.Trace.TraceError($"Register failed:{error}");
                            }, final =>
                            {
                                Loading = false;
                            });
                        }

                    }
                    else
                    {
                        PasswardErrorTip = GetResourceStringValue("Password_PasswordInvalid");
                    }
                }
                else
                {
                    NameErrorTip = GetResourceStringValue("Password_NameInvalid");
                }
            }
            else
            {
                EmailErrorTip = GetResourceStringValue("");
            }

        }

        /// <summary>
        /// Builds the clickable agreement TextBlock with privacy, terms and an empty hover-tip
        /// segment; "{2}" is appended so the third placeholder exists.
        /// </summary>
        private void InitContent()
        {
            ICommand privacyCommand = new RelayCommand(OnOpenPrivacy);
            ICommand termsCommand = new RelayCommand(OnOpenTerms);
            ICommand voidCommand = new RelayCommand(OnVoid);
            TextBlock textBlock = UITool.CreateClickTextBlock($"{GetResourceStringValue("Password_Agree")}" + "{2}", GetResourceBrushValue("Brush_Explain_Text"), new string[] { "{0}", "{1}", "{2}" }, new[] { GetResourceStringValue("Password_Agree_Privacy"), GetResourceStringValue("Password_Agree_Terms"), "" }, new ICommand[] { privacyCommand, termsCommand, voidCommand}, new string[] { "StyleFontButton", "StyleFontButton", "HoverImageTip" }, new Thickness(0, 0, 0, 0));
            AgreeContent = textBlock;
        }

        private void OnVoid()
        {
        }

        private void OnOpenTerms()
        {
            WebTool.OpenWebPage(GetResourceStringValue("Link_Terms"));
        }

        private void OnOpenPrivacy()
        {
            WebTool.OpenWebPage(GetResourceStringValue("Link_Privacy"));
        }
    }
}
